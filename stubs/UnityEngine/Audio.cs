// Stand-in for the Unity engine: AudioSource and AudioClip. No sound is made; a source keeps its values
// and is playing for its clip's length (divided by pitch) as simulated time passes, or until stopped.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length = 1f;
		public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		bool playing;
		float playTime, oneShotLeft;

		public bool isPlaying => (playing && clip != null) || oneShotLeft > 0f;

		public void Play()
		{
			playing = clip != null;
			playTime = 0f;
		}
		public void Stop() { playing = false; playTime = 0f; oneShotLeft = 0f; }
		public void PlayOneShot(AudioClip c)
		{
			if (c != null) oneShotLeft = Mathf.Max(oneShotLeft, c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
		}

		internal override bool Ticks => true;
		internal override void EngineActive(bool active)
		{
			if (active && playOnAwake && enabled && clip != null) Play();
			else if (!active) Stop();
		}
		internal override void Tick(float dt)
		{
			if (oneShotLeft > 0f) oneShotLeft -= dt;
			if (!playing || !enabled) return;
			if (clip == null) { playing = false; return; }
			playTime += dt * Mathf.Abs(pitch);
			if (playTime >= clip.length)
			{
				if (loop) playTime = clip.length > 0f ? playTime % clip.length : 0f;
				else { playing = false; playTime = 0f; }
			}
		}
	}
}
