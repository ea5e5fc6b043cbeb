/*
 * Plays background music through the required AudioSource and drives its pitch and volume from
 * game events. Awake subscribes to game and road events, and OnDestroy removes them. The handlers
 * only set a target clip and the fade flags, plus a goal pitch. Update does the work each frame:
 * it fades the current clip out, swaps in _nextMusic, fades it back in, then eases the pitch
 * toward goalPitch. A second AudioSource, added in Awake, plays one-shot UI sounds at the
 * sound-effect volume rather than the music volume.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioController : MonoBehaviour
{
	public bool setPitchContinuously = false;
	public bool setPitchProgressively = false;
	public bool setPitchPerStage = false;
	
	public bool SetPitchContinuously{
		get{return setPitchContinuously;}
		set{setPitchContinuously = value;}
	}
	
	public bool SetPitchProgressively{
		get{return setPitchProgressively;}
		set{setPitchProgressively = value;}
	}
	
	public bool SetPitchPerStage{
		get{return setPitchPerStage;}
		set{setPitchPerStage = value;}
	}
	
	/// <summary>
	/// Upper bound on how far goalPitch may rise above the current pitch on one progressive step;
	/// used only by the setPitchProgressively branch in Update.
	/// </summary>
	public float maxPitchChangePerProgress = 0.2f;
	public float maxPitch = 1.5f;
	public float pitchLerp = 25f;
	
	public float MaxPitch{
		get{return maxPitch;}
		set{maxPitch = value;}
	}
	
	public float PitchLerp{
		get{return pitchLerp;}
		set{pitchLerp = value;}
	}
	
	/// <summary>
	/// Pitch that Update eases the music toward; 1 is normal pitch.
	/// </summary>
	private float goalPitch = 1f;
	
	/// <summary>
	/// Fraction of the current clip played since the last progressive pitch step; wraps at 1.
	/// </summary>
	private float progress;
	
	private bool _isFadingOutMusic;
	private bool _isFadingInMusic;

	private int _nextThemeMusicIndex;
	private string _nextMusic;
    public AudioSource uiAudio;
	
	/// <summary>
	/// Set in Awake, so GetInstance returns the controller that awoke most recently.
	/// </summary>
	private static AudioController _instance;
	
	public string titleMusic = string.Empty;
    public string charShopMusic;

  
   public float menuMusicLerp = 3f;
   public float gameMusicLerp = 1f;
   /// <summary>
   /// Fade speed used by fadeOutMusic and fadeInMusic; switched between menuMusicLerp and
   /// gameMusicLerp by the state handlers.
   /// </summary>
   private float _musicLerp = 1f;
	
	void Awake()
	{
		_instance = this;
		
		GameController.OnPrepareRun += onPrepareRun;
		RoadController.OnThemeChangeCompleted += onThemeChangeCompleted;
		GameController.OnGameFinishedDistance += onGameFinishedDistance;
		GameController.OnGameStateChanged += onGameStateChanged;
		
        uiAudio = gameObject.AddComponent<AudioSource>();
	}
	
	void OnDestroy()
	{
		GameController.OnPrepareRun -= onPrepareRun;
		RoadController.OnThemeChangeCompleted -= onThemeChangeCompleted;
		GameController.OnGameFinishedDistance -= onGameFinishedDistance;
		GameController.OnGameStateChanged -= onGameStateChanged;
	}
	
	// Use this for initialization
	void Start ()
	{
		audio.volume = PlayerData.settingsMusicVolume;
		audio.clip = AudioContainer.getMusic(titleMusic);
		audio.Play();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Fade-out runs before fade-in, so on the frame a new clip starts, its fade-in also
		// begins.
		fadeOutMusic();
		fadeInMusic();
		
		float speedMax = GameController.isCornerRun ? GlobalSettings.GetInstance().playerSpeedMax_corner: GlobalSettings.GetInstance().playerSpeedMax;
		float speedStart = GameController.isCornerRun ? GlobalSettings.GetInstance().playerSpeedStart_corner: GlobalSettings.GetInstance().playerSpeedStart;
		
		if (setPitchContinuously && GameController.GetInstance().currentGameState == GameController.gameState.playing)
		{
			// Maps player speed linearly onto pitch: speedStart gives 1 and speedMax gives
			// maxPitch. With start 10, max 20, speed 15 and maxPitch 1.5: 1 - 5/10 = 0.5, so the
			// result is 1 + 0.5 × 0.5 = 1.25.
			goalPitch = 1f + (maxPitch - 1f) *
							(1f - (speedMax - GameController.GetInstance().playerController.playerSpeed) / 
							(speedMax - speedStart));
		}
		else if (setPitchProgressively && audio.isPlaying)
		{
			// Playback at pitch p lasts clip.length / p seconds, so this adds the share of one
			// pass that elapsed this frame.
			progress += Time.deltaTime / (audio.clip.length / audio.pitch);
			
			if (progress > 1f)
			{
				progress -= 1f;
				
				if (GameController.GetInstance().currentGameState == GameController.gameState.playing)
				{
					goalPitch = 1f + (maxPitch - 1f) *
							(1f - (speedMax - GameController.GetInstance().playerController.playerSpeed) / 
							(speedMax - speedStart));
					
					// Limits each step to maxPitchChangePerProgress above the current pitch. From
					// pitch 1.0, a computed 1.3 becomes 1.2, and values below 1 become 1.
					goalPitch = Mathf.Clamp(goalPitch, 1f, audio.pitch + maxPitchChangePerProgress);
				}
			}
		}
		
		if (audio.pitch != goalPitch && audio.isPlaying)
		{
			// The rate is deltaTime × 0.001 × pitchLerp. At 60 fps with pitchLerp 25 that is about
			// 0.0004 of the gap per frame, so pitch changes slowly.
			audio.pitch = Mathf.Lerp(audio.pitch, goalPitch, (Time.deltaTime * 0.001f) * pitchLerp);
		}
	}
	
	void fadeOutMusic()
	{
		if (!_isFadingOutMusic)
			return;
		
		// Lerping toward 0 would only approach zero, so below 0.1 the else branch ends the fade.
		if (audio.volume > 0.1f)
		{
            audio.volume = Mathf.Lerp(audio.volume, 0f, Time.deltaTime * _musicLerp);
		}
		else
		{
			// When _nextMusic is empty, the old clip keeps playing at volume 0. _nextMusic is not
			// cleared after use.
			if (!string.IsNullOrEmpty(_nextMusic))
			{
				audio.clip = AudioContainer.getMusic(_nextMusic);
				audio.Play();
				
				_isFadingInMusic = true;
			}
			
			_isFadingOutMusic = false;
			audio.volume = 0f;
		}
	}
	
	void fadeInMusic()
	{
		if (!_isFadingInMusic)
			return;
		
		float goalVolume = PlayerData.settingsMusicVolume;
		
		// Stops lerping once within 0.01 of the music setting and snaps to it, because a lerp
		// never quite reaches its target.
		if (audio.volume <= goalVolume - 0.01f)
		{
            audio.volume = Mathf.Lerp(audio.volume, goalVolume, Time.deltaTime * _musicLerp);
		}
		else
		{
			audio.volume = goalVolume;
            _isFadingInMusic = false;
		}
	}

    /// <summary>
    /// Starts a run from a clean state. It cancels any fade, resets pitch and progress, and plays
    /// the first road theme's music at full setting volume with no fade.
    /// </summary>
    void onPrepareRun()
    {
        _isFadingInMusic = false;
        _isFadingOutMusic = false;

        audio.pitch = 1f;
        goalPitch = 1f;
        progress = 0f;

        _musicLerp = gameMusicLerp;
        
        audio.volume = PlayerData.settingsMusicVolume;
        audio.clip = AudioContainer.getMusic(RoadController.GetInstance().roadThemes[0].BGM);
        audio.Play();
    }
	
	void onGameStateChanged(GameController.gameState lastGameState, GameController.gameState currentGameState)
	{
		// Leaving the mission report and entering the start menu both fade to the title music.
		// Either check skips the fade when the playing clip's name already equals titleMusic. An
		// empty titleMusic leaves _nextMusic at its previous value.
		if (lastGameState == GameController.gameState.missionReport)
        {
            _musicLerp = menuMusicLerp;

			if (audio.clip != null && audio.clip.name != titleMusic)
			{
				_isFadingInMusic = false;
				_isFadingOutMusic = true;
				
				if (!string.IsNullOrEmpty(titleMusic))
				{
					_nextMusic = titleMusic;
				}
			}
        }
		if (currentGameState == GameController.gameState.startMenu)
        {
            _musicLerp = menuMusicLerp;

			if (audio.clip != null && audio.clip.name != titleMusic)
			{
				_isFadingInMusic = false;
				_isFadingOutMusic = true;
				
				if (!string.IsNullOrEmpty(titleMusic))
				{
					_nextMusic = titleMusic;
				}
			}
        }
		// The character store switches music, and the fade speed, only when charShopMusic is set
		// and is not already playing.
		if (currentGameState == GameController.gameState.characterStore)
        {
			if (!string.IsNullOrEmpty(charShopMusic))
			{
				if (audio.clip != null && audio.clip.name != charShopMusic)
				{
                    _musicLerp = menuMusicLerp;

					_isFadingInMusic = false;
					_isFadingOutMusic = true;
					_nextMusic = charShopMusic;
				}
			}
        }
		
	}
	
	void onThemeChangeCompleted(RoadTheme rt)
	{
        // The music is compared by clip name against the theme's BGM key, so a theme that shares
        // the current track keeps playing without a fade.
        if (audio.clip == null || rt.BGM != audio.clip.name)
        {
            _nextMusic = RoadController.GetInstance().roadThemes[rt.themeIndex].BGM;
            _isFadingOutMusic = true;
            _isFadingInMusic = false;
        }
		
		// Per-stage mode sets the pitch once per theme change, using the same speed-to-pitch
		// mapping as Update.
		if (setPitchPerStage)
		{
			float speedMax = GameController.isCornerRun ? GlobalSettings.GetInstance().playerSpeedMax_corner: GlobalSettings.GetInstance().playerSpeedMax;
			float speedStart = GameController.isCornerRun ? GlobalSettings.GetInstance().playerSpeedStart_corner: GlobalSettings.GetInstance().playerSpeedStart;
			
			goalPitch = 1f + (maxPitch - 1f) *
					   (1f - (speedMax - GameController.GetInstance().playerController.playerSpeed) / 
					   (speedMax - speedStart));
		}
	}

    void onGameFinishedDistance(int d)
	{
	}
	
	public static AudioController GetInstance()
	{
		return _instance;
	}

    /// <summary>
    /// Plays on uiAudio, so the sound neither cuts nor is pitched with the music.
    /// </summary>
    void play_ui_on_off_items()
    {
      uiAudio.volume = PlayerData.settingsSoundVolume;
      uiAudio.PlayOneShot(AudioContainer.getAudioClip("ui_on_off_items"));
    }
}
