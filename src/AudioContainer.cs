/*
 * Looks up audio clips by name from two arrays set in the inspector, one for sound effects and one
 * for music. Both static getters return null until an instance has woken, and otherwise share one
 * linear search that returns the first match.
 */
using UnityEngine;

/// <summary>
/// The game's sound effects and music tracks, looked up by clip name.
/// </summary>
public class AudioContainer : MonoBehaviour
{
	private static AudioContainer _instance;

	public AudioClip[] audioClips;
	public AudioClip[] musicClips;

	void Awake()
	{
		_instance = this;
	}

	public static AudioClip getAudioClip(string name)
	{
		return _instance == null ? null : find(_instance.audioClips, name);
	}

	public static AudioClip getMusic(string name)
	{
		return _instance == null ? null : find(_instance.musicClips, name);
	}

	static AudioClip find(AudioClip[] clips, string name)
	{
		if (clips != null)
		{
			foreach (AudioClip clip in clips)
			{
				if (clip != null && clip.name == name)
					return clip;
			}
		}
		return null;
	}
}
