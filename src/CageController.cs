/*
 * Drives the cage scene's idle and opening animation and sound from game state changes and player
 * animation events. The component's own AudioSource plays the cage loops and the opening clip.
 * audio_player plays a loop tied to whichever standby animation the player starts.
 * _globalAudioVolume holds the sound setting; the state handler uses it to restore volume when the
 * start menu returns, and turnOnAudio uses it as the fade-in target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CageController : MonoBehaviour {
	private static CageController _instance;
	private float _globalAudioVolume;
    public AudioSource audio_player;
	
	public Animation ani;
		
	/// <summary>
	/// Clip keys for the default standby and its alternates. Entries pair by index with
	/// ani_opening_standBy_alternate.
	/// </summary>
	public string ac_opening_standBy = "opening_idle";
	public string ac_opening_standBy_player;
	private AudioClip ac_opening_active;
	public string ani_opening_standby = "standby_0";
	public string[] ac_opening_standBy_alternate;
	public string[] ani_opening_standBy_alternate;
	
	public static CageController GetInstance()
	{
		return _instance;
	}
	// Use this for initialization
	void Awake ()
	{
		_instance = this;
		GameController.OnGameStateChanged += HandleGameControllerOnGameStateChanged;		
		
		PlayerController.OnStartAnimation += onPlayerStartedAnimation;
	}

	void OnDestroy()
	{
		GameController.OnGameStateChanged -= HandleGameControllerOnGameStateChanged;
		
		PlayerController.OnStartAnimation -= onPlayerStartedAnimation;
		// Subscribed in Start rather than Awake, so it is paired here with the other removals.
		PlayerData.OnSoundVolumeChanged -= onSoundVolumeChanged;
	}

	void HandleGameControllerOnGameStateChanged (GameController.gameState arg1, GameController.gameState arg2)
	{
		// Leaving the start menu for anything other than the opening mutes both sources. Entering
		// the start menu restores them to the stored setting.
		if(arg1 == GameController.gameState.startMenu && arg2 != GameController.gameState.opening)
		{
			audio.volume = 0;
			audio_player.volume = 0;
		}
		if(arg2 == GameController.gameState.startMenu)
		{
			audio.volume = _globalAudioVolume;		
			audio_player.volume = _globalAudioVolume;		
			playIdle();
		}else if (arg2 == GameController.gameState.opening)
		{
			playActive();
		}
	}
	
	void Start () {
		// When no player source is assigned, a looping one is created that does not play until a
		// clip is chosen.
		if (audio_player == null)
        {
            audio_player = gameObject.AddComponent<AudioSource>();
            audio_player.loop = true;
            audio_player.playOnAwake = false;
            audio_player.Stop();
        }		
		
		ac_opening_active = AudioContainer.getAudioClip("opening_active");
		
		float volume;
		audio_player.volume = volume = _globalAudioVolume = PlayerData.settingsSoundVolume;
		audio.volume = volume;
		
		PlayerData.OnSoundVolumeChanged += onSoundVolumeChanged;
		// Waits one frame before the first playIdle instead of calling it inside Start.
		StartCoroutine("startIdle");
	}

	private IEnumerator startIdle()
	{
		yield return null;
		playIdle();
	}

	void onSoundVolumeChanged(float v)
	{
		// Only the component's own source follows setting changes; audio_player keeps its volume
		// until the start menu handler resets it.
		_globalAudioVolume = audio.volume = v;
	}
	void onPlayerStartedAnimation(string ani)
	{
		audio_player.Stop();
		// Index -1 stands for the default standby and 0..n-1 for the alternates. A match plays the
		// audio clip with the same index on audio_player. That source is stopped first, so an
		// animation with no match or no clip leaves it silent.
		for(int i = -1; i < ani_opening_standBy_alternate.Length; i++)
		{			
			string aniClipName = string.Empty;
			if(i == -1)
			{
				aniClipName = ani_opening_standby;
			}
			else
			{
				aniClipName = ani_opening_standBy_alternate[i];
			}
			if(aniClipName == ani)
			{
				if(i == -1)
				{
					if(!string.IsNullOrEmpty(ac_opening_standBy_player))
					{
						audio_player.loop = true;
						audio_player.Stop();
						audio_player.clip = AudioContainer.getAudioClip(ac_opening_standBy_player);
						audio_player.Play();
					}
				}
				else
				{
					if(!string.IsNullOrEmpty(ac_opening_standBy_alternate[i]))
					{
						audio_player.loop = true;
						audio_player.Stop();
						audio_player.clip = AudioContainer.getAudioClip(ac_opening_standBy_alternate[i]);
						audio_player.Play();
					}
				}
			}
		}
	}
	
	int _lastAlternateIndex = -1;
	public void playIdle()
	{
		// Resets alternate selection, so the next playIdleAlternate can pick any index without the
		// decrement rule.
		_lastAlternateIndex = -1;	
		if(checkCanPlayAnimation())
		{
			if(!ani.gameObject.activeSelf)
			{
				ani.gameObject.SetActive(true);
			}
			ani.Stop();
			// Crossfades the literal clip name rather than ani_opening_standby.
			ani.CrossFade("standby_0");
		}
		else
		{
			ani.Stop();
			ani.gameObject.SetActive(false);
		}
		if(!string.IsNullOrEmpty(ac_opening_standBy))
		{
			audio.loop = true;
			audio.Stop();
			audio.clip = AudioContainer.getAudioClip(ac_opening_standBy);
			audio.Play();
		}
		GameController.GetInstance().playerController.animation.Stop();
		GameController.GetInstance().playerController.playAnimation(GameController.GetInstance().playerController.clipStandby.name, 1f);
	}
	public void playIdleAlternate()
	{		
		// The random range comes from the audio array's length, but the index also selects from
		// ani_opening_standBy_alternate.
		if(ac_opening_standBy_alternate.Length == 0)
			return;
		
		int alternateIndex = Random.Range(0, ac_opening_standBy_alternate.Length);
		// When the pick is not above the previous one, it is shifted down. With 3 entries and last
		// = 1, a pick of 1 becomes 0 and a pick of 2 stays 2. A pick of 0 with last = 0 becomes
		// -1, which falls back to playIdle.
		if(_lastAlternateIndex >= alternateIndex)
			alternateIndex -= 1;
		_lastAlternateIndex = alternateIndex;
		
		if(alternateIndex == -1)
		{				
			playIdle();
			return;
		}
		
		if(checkCanPlayAnimation())
		{			
			if(!ani.gameObject.activeSelf)
			{
				ani.gameObject.SetActive(true);
			}
			ani.Stop();
			ani.CrossFade(ani_opening_standBy_alternate[alternateIndex]);	
		}else
		{			
			ani.Stop();
			ani.gameObject.SetActive(false);
		}			
		GameController.GetInstance().playerController.playAnimation(GameController.GetInstance().playerController.clipStandby.name, 1f);
	}
	
	public void playActive()
	{
		if(checkCanPlayAnimation())
		{
			if(!ani.gameObject.activeSelf)
			{
				ani.gameObject.SetActive(true);
			}
			Debug.Log("play active");
			ani.CrossFade("active_0");
		}else
		{			
			ani.Stop();
			ani.gameObject.SetActive(false);
		}
		// The opening clip plays once instead of looping, replacing the idle loop.
		audio.loop = false;
		audio.Stop();
		audio.clip = ac_opening_active;
		audio.Play();		
	}
	
	public void stop()
	{
		ani.Stop();		
		audio.Stop();
	}
	
	public void turnOnAudio(bool b)
	{
		// Stopping by name first means only one fade runs, even when calls alternate quickly. Both
		// calls use the string form so the name-based stop can find the routine.
		StopCoroutine("turnOnAudioRoutine");
		StartCoroutine("turnOnAudioRoutine", b);
	}
	private IEnumerator turnOnAudioRoutine(bool b)
	{
		
		if (!b)
		{
			// Steps 0.02 per frame, so a fade from 1 to 0 takes about 50 frames no matter the
			// frame rate. The final assignment removes any overshoot.
			while (audio.volume > 0)
			{
				audio.volume -= 0.02f;
				yield return null;
			}
			audio.volume = 0f;
		}
		else
		{
			while (audio.volume < _globalAudioVolume)
			{
				audio.volume += 0.02f;
				yield return null;
			}
			audio.volume = _globalAudioVolume;
		}
	}
	/// <summary>
	/// Returns false when no scene setting exists. In one game series only three named characters
	/// may play cage animations; in the other series all characters may.
	/// </summary>
	private bool checkCanPlayAnimation()
	{
		bool canPlay = false;
		if(GameCharSceneSetting.GetGameCharSceneSetting() == null)
		{
			Debug.Log("Toby: GameCharSceneSetting.GetGameCharSceneSetting () == null");
		}
		else if (GameCharSceneSetting.GetGameCharSceneSetting().getGameSeriesType () == GameSeries.AstroBoy_Run)
		{
			if(PlayerData.currentCharacter == "AstroBoy" || PlayerData.currentCharacter == "Atom2" || PlayerData.currentCharacter == "Atom3")
			{
				canPlay = true;
				Debug.Log ("can play animation atom");
			}
		}	
		else if (GameCharSceneSetting.GetGameCharSceneSetting().getGameSeriesType () == GameSeries.DC_Run)
		{
			canPlay = true;
			Debug.Log ("can play animation dc");
		}
		
		return canPlay;
	}
}
