/*
 * Drives the in-game stamina bar from stamina, game-state and powerup events. It shows a pulsing
 * alert with a looping warning sound when stamina falls below a set percentage of the per-game
 * maximum. A stamina pickup sends the next pooled fly-off sprite from the pickup's screen position
 * toward the bar. The pickup also sets a flag that freezes the slider until startSliderAnimation
 * clears it and starts the eased fill and particle burst.
 */
using UnityEngine;
using System.Collections.Generic;

public class StaminaBar : MonoBehaviour
{
	public TweenScale alertScale;

	public float alertStartPercentage ;
	public float alertStartDuration ;
	public float alertEndDuration ;
	public string alertSound ;
	public string alertSound2 ;

	//-----
	public UISlider slider;
	public AnimationCurve curve;
	public float duration;

	float _currentDuration = 0;

	//----
	float _startSliderPos;
	bool _readySliderAnimation;
	public Camera ui_GAME_Camera;
	
	//----
	public List<TweenTransform> flyOff;
	public List<TweenColor> flyOffTweenColor;
	public List<UIButtonTween> flyOffButtonTween;
	public List<Transform> flyOffStart;
	public List<Transform> flyOffEnd;	
	public Transform flyOffDest;
	int _flyOffIndex;
	Vector3 _flyOffDestPos;


	public ParticleSystem ps_SliderBarStar;
	public ParticleSystem ps_SliderBarStarLayout;
	float staminaSliderBarEffTimeRemain = 0;

	public TweenScale addEff ;

	void Awake() {

		// The handlers are added in Awake and removed in OnDestroy, so the class-level events stop
		// calling this bar once it is destroyed.
		GameController.OnStaminaChanged += HandleGameControllerOnStaminaChanged;
		GameController.OnGameStateChanged += HandleGameControllerOnGameStateChanged;
		PowerupsController.PowerupEvent += powerupEvent;
	}

	void OnDestroy() {
		GameController.OnStaminaChanged -= HandleGameControllerOnStaminaChanged;
		GameController.OnGameStateChanged -= HandleGameControllerOnGameStateChanged;
		PowerupsController.PowerupEvent -= powerupEvent;
	}

	void HandleGameControllerOnGameStateChanged (GameController.gameState arg1, GameController.gameState arg2)
	{
		if(arg2 == GameController.gameState.playing)
		{
			// The alert is re-evaluated from the current stamina each time play starts.
			HandleGameControllerOnStaminaChanged(GameController.GetInstance()._CurrentStamina);
		}
	}

	void HandleGameControllerOnStaminaChanged (float obj)
	{
		if(obj/GlobalSettings.GetInstance().staminaPerGame < alertStartPercentage / 100)
		{
			alertScale.gameObject.SetActive(true);
			// The pulse duration runs linearly from alertEndDuration at zero stamina to
			// alertStartDuration at the threshold. Example: staminaPerGame 100,
			// alertStartPercentage 30, start 1, end 0.2 and stamina 15 give 0.2 + 0.8 × 15 / 30 =
			// 0.6.
			alertScale.duration = alertEndDuration + ((alertStartDuration - alertEndDuration) * obj) / (((alertStartPercentage/100) * GlobalSettings.GetInstance().staminaPerGame));

			// Below a third of the threshold the second sound is used, which is under 10% of the
			// maximum with a 30% threshold.
			if(obj/GlobalSettings.GetInstance().staminaPerGame < ((alertStartPercentage/100) * 0.33f)) // too low
			{
				// The clip is restarted only when nothing plays or another clip is loaded, so
				// repeated changes within one band keep the same alert running.
				if(!audio.isPlaying || audio.clip.name != alertSound2)
				{
					audio.Stop();
					audio.volume = PlayerData.settingsSoundVolume;
					audio.clip = AudioContainer.getAudioClip(alertSound2);
					audio.Play();
				}
			}
			else // bigger
			{
				if(!audio.isPlaying || audio.clip.name != alertSound)
				{
					audio.Stop();
					audio.volume = PlayerData.settingsSoundVolume;
					audio.clip = AudioContainer.getAudioClip(alertSound);
					audio.Play();
				}
			}

		}
		else
		{
			alertScale.gameObject.SetActive(false);
			if(audio.isPlaying) audio.Stop();
		}

	}
	//----
	void powerupEvent(PowerupsController.PowerupType powerupType,  Vector3 worldPos, float val) {
		// Only stamina pickups animate; other powerups are ignored.
		if ((int)powerupType != (int)PowerupsController.PowerupType.Stamina) return;
		_readySliderAnimation = true;
		
		// Maps the pickup from world space to screen space, then into the UI camera's world with z
		// zeroed.
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(worldPos);
		screenPoint.z = 0;
		Vector3 screenPointWorld = ui_GAME_Camera.ScreenToWorldPoint(screenPoint);
		
		// Increments before use, so the first pickup takes index 1 and the index wraps to 0 after
		// the last; the parallel lists must be at least as long as flyOff.
		_flyOffIndex ++;
		if(_flyOffIndex == flyOff.Count)
			_flyOffIndex = 0;
		
		flyOff[_flyOffIndex].transform.position = screenPointWorld;
		
		flyOff[_flyOffIndex].transform.localScale = flyOffStart[_flyOffIndex].transform.localScale;
		
		flyOffStart[_flyOffIndex].position = screenPointWorld;
		
		flyOff[_flyOffIndex].Reset();
		flyOffTweenColor[_flyOffIndex].Reset();
		
		flyOff[_flyOffIndex].Play(true);
		flyOffTweenColor[_flyOffIndex].Play(true);
		
	}

	void sliderBarEffChecking()
	{
		// Particles emit at rate 5 while the countdown set by startSliderAnimation is running,
		// then stop.
		if(staminaSliderBarEffTimeRemain > 0)
		{
			staminaSliderBarEffTimeRemain -= Time.deltaTime;
			ps_SliderBarStarLayout.emissionRate = 5;
			ps_SliderBarStar.emissionRate = 5;
			
		}
		else
		{
			
			ps_SliderBarStarLayout.emissionRate = 0;
			ps_SliderBarStar.emissionRate = 0;
		}
	}


	void startSliderAnimation()
	{
		// The particle burst lasts as long as the fill animation.
		staminaSliderBarEffTimeRemain = duration;
		
		_readySliderAnimation = false;
		
		_startSliderPos = slider.sliderValue;
		_currentDuration = duration;
		// Each tweener is reset and played again so it restarts from the beginning even if it was
		// mid-run.
		foreach(UITweener tw in addEff.GetComponents<UITweener>())
		{
			tw.Play(true);
			tw.Reset();
			tw.Play(true);
		}
		
		
	}
	#region Monobehaviour Methods
	// Use this for initialization
	void Start () {

		for(int i =0; i< flyOff.Count; i++)
		{
			// End markers are moved to the destination once, so every pooled fly-off ends on the
			// bar.
			flyOffEnd[i].position = flyOffDest.position;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(GameController.GetInstance().currentGameState == GameController.gameState.playing)
		{
			sliderBarEffChecking();
			for(int i =0; i< flyOff.Count; i++)
			{
			}
				
			// While a fly-off is pending the slider stays where it is.
			if(!_readySliderAnimation) // no update on the stamina bar when the flyoff is not done
			{
				if(_currentDuration > 0)
				{
					_currentDuration -= Time.deltaTime;
					// Eases from the start value toward the current stamina ratio, which is
					// re-read every frame. With duration 1 and 0.25 s left, the curve is sampled
					// at 0.75.
					slider.sliderValue = _startSliderPos + curve.Evaluate((duration - _currentDuration) / duration) 
							* (GameController.GetInstance()._CurrentStamina/GlobalSettings.GetInstance().staminaPerGame - _startSliderPos);
				}
				else
				{
					// Once the animation ends the slider tracks the stamina ratio directly.
					slider.sliderValue = GameController.GetInstance()._CurrentStamina/GlobalSettings.GetInstance().staminaPerGame;
				}		
			}

		}
	}
	#endregion
}
