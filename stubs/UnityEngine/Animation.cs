// Stand-in for the Unity engine: Animation, AnimationState, AnimationClip. Nothing is animated; the
// component keeps its clips, which one plays and its time, advanced by simulated time.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public sealed class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
		public AnimationClip(string name, float length = 1f, WrapMode wrapMode = WrapMode.Default)
		{ this.name = name; this.length = length; this.wrapMode = wrapMode; }
	}

	public sealed class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float time;
		public float speed = 1f;
		public bool enabled;
		public float length => clip.length;
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
		[SerializeField] List<string> clipNames = new List<string>();
		List<AnimationState> states;

		List<AnimationState> States
		{
			get
			{
				if (states != null) return states;
				states = new List<AnimationState>();
				for (int i = 0; i < clips.Count; i++)
					states.Add(new AnimationState { name = clipNames[i], clip = clips[i] });
				return states;
			}
		}

		public void AddClip(AnimationClip c, string newName)
		{
			int i = clipNames.IndexOf(newName);
			if (i >= 0) { clips.RemoveAt(i); clipNames.RemoveAt(i); States.RemoveAll(s => s.name == newName); }
			_ = States;
			clips.Add(c); clipNames.Add(newName);
			States.Add(new AnimationState { name = newName, clip = c });
		}
		public int GetClipCount() => clips.Count;
		public AnimationState this[string name] => States.Find(s => s.name == name);
		public IEnumerator GetEnumerator() => States.ToArray().GetEnumerator();

		public bool isPlaying => States.Exists(s => s.enabled);

		public bool Play() => clip != null && Play(StateOf(clip));
		public bool Play(string animation) => Play(this[animation] ?? Missing(animation));
		/// <summary>
		/// No blending happens here: the named state starts at once, exactly as Play does. Unity's
		/// CrossFade fades it in and the others out, over 0.3 seconds by default.
		/// </summary>
		public void CrossFade(string animation) => Play(animation);

		// Playing a state stops the others; a state already playing does not rewind.
		bool Play(AnimationState s)
		{
			if (s == null) return false;
			// Every other state is stopped and rewound. Unity's default Play stops only the states
			// in the same layer, and this stub has no layers.
			foreach (AnimationState o in States) if (o != s) { o.enabled = false; o.time = 0f; }
			s.enabled = true;
			return true;
		}
		AnimationState StateOf(AnimationClip c) => States.Find(s => s.clip == c) ?? Missing(c.name);
		AnimationState Missing(string animation)
		{
			Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
			return null;
		}

		public void Stop() { foreach (AnimationState s in States) { s.enabled = false; s.time = 0f; } }

		internal override bool Ticks => true;
		internal override void EngineActive(bool active)
		{
			if (active && enabled && clip != null) Play();
			else if (!active) Stop();
		}
		internal override void Tick(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in States)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if ((s.clip.wrapMode == WrapMode.Once || s.clip.wrapMode == WrapMode.Default) && s.time >= s.length)
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
		}
	}
}
