using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Muneris.AppEvent;
using Muneris.Customer;
using Random = UnityEngine.Random;

public class GameController : MonoBehaviour
{
    private static GameController _Instance;
	
	[HideInInspector]
	public PlayerController playerController;	
    private GameObject _playerObject;
    public ChaserController chaserController;
    public GameObject[] characters;
	public Camera ui_GAME_Camera;
	public GameObject floor;
	
	public enum gameState
    {
        startMenu,
        resumeCountDown,
        pauseMenu,
        playing,
        options,
        missions,
        store,
        missionReport,
        gameOver,
        stats,
        IAP,
        characterStore,
        leaderboard,
        facebookList,
        opening,
        dailyBonus,
        notEnoughCoins,
        askForContinue,
        notEnoughGems,
        featurePage,
        changeTheme
    };
	
	public gameState currentGameState;
	
	private List<gameState> _previousIAPRoutineState=new List<gameState>();
	
	public UILabel gameoverDeathReason;
	public UISprite gameOverDeathPic;
	
	private UILocalizeWithFont _UILocalizeWithFont_gameoverReason;
	
	public UISprite puMagnet;
    public UISprite puInvis;
    public UISprite puBoost;
	
	public TweenColor tc_Magnet;
	public TweenColor tc_Invis;
	public TweenColor tc_Boost;

	
	
	public List<UISprite> flyOffCoins;
 	public List<TweenColor> flyOffCoinsTweenColor;
 	public List<UIButtonTween> flyOffCoinsButtonTween;
	public Transform flyOffPos;
	
	public GameObject missionButton;
	
	public GameObject p_openingEffect;

    private bool _playerInitialised;
    private bool _isPreparingRun;
    private int _numGamesPlayed;

    private int _lastStarSegmentLevel = -1;
    private string _deathMessageKey = "gameover_generic_1";
    private bool _isShowingAD;

    public static int PowerupMagnet;
    public static int PowerupMagaCoin;
    public static int PowerupInvisibility;
    public static int PowerupBoost;
    public static int PowerupCoinsValue;
	
	private int _currentDistanceRun=0;
	private int _currentScore=0;
	
	private int _currentCoins=0;
	private int _currentGems=0;
	private float _currentStamina=0;

    private int _coinsToNextStarSegment = 0;
    private int _starSegmentLevel = 0;
	
	private int _starLevel1Count = 0;
    private int _starLevel2Count = 0;
    private int _starLevel3Count = 0;
	
	private MissionsController.MissionList _lastAchievedMission = MissionsController.MissionList.NONE;
	private int _normalCoinsCollected = 0;
	
	private int _numCoinsUsedInThisRound = 0;
	public int numCoinsUsedLastRound=0;

    private string _nextThemeName = string.Empty;
	
    public static event Action<int> OnGameFinishedDistance;

    public static event Action<gameState, gameState> OnGameStateChanged;

    public static event Action OnPrepareRun;

    public static event Action OnGameStarted;

    public static event Action<int> OnNewHighscore;

    public static event Action<float> OnComboBonusRequirementChanged;

    private int _CurrentCoins
    {
        get {
			return _currentCoins;
        }

        set {
			_currentCoins = value;
			if ( OnCoinsChanged != null ) OnCoinsChanged(_currentCoins);
		}
    }

    public static event Action<int> OnCoinsToNextStarSegmentChanged;

    private int _CurrentGems
    {
        get
        {
            return _currentGems;
        }

        set
        {
            _currentGems = value;
            if (OnGemsChanged != null) OnGemsChanged(_currentGems);
        }
    }
	
	
	
	
    public static event Action<int> OnCoinsChanged;

    public static event Action<int> OnGemsChanged;

    private int _CurrentScore
    {
        get 
        {
			return _currentScore;
        }

        set
        {
            if ((OnScoreChanged != null) && (_currentScore != value)) OnScoreChanged(value);
			_currentScore = value;
		}
    }
	
	
    public static event Action<int> OnScoreChanged;
	
    public static event Action<int> OnAchievedMissionsChanged;

    private int _CurrentDistanceRun
    {
        get 
        {
			return _currentDistanceRun;
        }

        set 
        {
            _currentDistanceRun = value;
            if (OnDistanceChanged != null) OnDistanceChanged(_currentDistanceRun);
		}
    }

    private int _CoinsToNextStarSegment
    {
        get {
            return _coinsToNextStarSegment;
        }

        set {
            _coinsToNextStarSegment = value;
            if ( OnCoinsToNextStarSegmentChanged != null ) OnCoinsToNextStarSegmentChanged(_coinsToNextStarSegment);
        }
    }

    public static event Action<int> OnDistanceChanged;

    public static event Action<bool> OnAhead1000Visible;

    public static event Action<bool> OnAhead2500Visible;

    public static event Action<bool> OnResurrectVisible;

    private int _StarSegmentLevel
    {
        get
        {
            return _starSegmentLevel;
        }

        set
        {
            _starSegmentLevel = value;
            if (OnStarSegmentLevelChanged != null) OnStarSegmentLevelChanged(_starSegmentLevel);
        }
    }
	
	
    public static event Action<int> OnStarSegmentLevelChanged;
	
    private int _NormalCoinsCollected
    {
        get
        {
            return _normalCoinsCollected;
        }

        set
        {
            _normalCoinsCollected = value;
            if (OnNormalCoinsCollectedChanged != null) OnNormalCoinsCollectedChanged(_normalCoinsCollected);
        }
    }
	


    public static event Action<int> OnNormalCoinsCollectedChanged;
	
    private int _NumCoinsUsedInThisRound
    {
        get {
			return _numCoinsUsedInThisRound;
        }

        set
        {
            _numCoinsUsedInThisRound = value;
            if (OnNumCoinsUsedInThisRoundChanged != null) OnNumCoinsUsedInThisRoundChanged(_numCoinsUsedInThisRound);
		}
    }

    public static event Action<int> OnNumCoinsUsedInThisRoundChanged;
	
	
	
	
	
    private int _achievedMissionCount;
	
    private int _AchievedMissionCount
    {
        get { return _achievedMissionCount; }

        set
        {
            _achievedMissionCount = value;
            if (OnAchievedMissionsChanged != null) OnAchievedMissionsChanged(_achievedMissionCount);
        }
    }




	public float _CurrentStamina
    {
        get 
        {
			return _currentStamina;
        }

        set
        {
            _currentStamina = value;
            if (OnStaminaChanged != null) OnStaminaChanged(value);
		}
    }

    public static event Action<float> OnStaminaChanged;
	
	/*===================*/
	
	private float _ahead1000Visible;
    private float _ahead2500Visible;
	
	private string _cellMessage;
	private float _cellMessageFade;

	private AudioSource _music;
	
	public bool isUtilButtonPressed { get; set; }
	
	/*===================*/
	
	private Vector3 _puMagnetScale;
	private Vector3 _puInvisScale;
	private Vector3 _puBoostScale;
	
	private int _flyOffCoinIndex;
	
	 public Vector3 puMagnetScale
	 {
		 get{return _puMagnetScale;}
	 }
	 public Vector3 puInvisScale
	 {
		 get{return _puInvisScale;}
	 }
	 public Vector3 puBoostScale
	{
			 get{return _puBoostScale;}
	}

	

	
	/****  Achievments Updates ****/
	
	private Mission _mission;
	private float _missionDisplayTimeOut;

    public bool ahead1000Active { get; set; }

    public bool ahead2500Active { get; set; }

    private float healthHelm;
    private float healthShield;
    private float healthBoots;

    public float HealthHelm
    {
        get { return this.healthHelm; }
        set
        {
            this.healthHelm = value;
            if ((OnHealthHelmChanged != null)) OnHealthHelmChanged(this.healthHelm);
        }
    }

    public static event Action<float> OnHealthHelmChanged;
	
    public float HealthShield 
    {
        get { return this.healthShield; }
        set
        {
			this.healthShield = value;
            if ((OnHealthShieldChanged != null)) OnHealthShieldChanged(this.healthShield);
        }
	}
    public static event Action<float> OnHealthShieldChanged;
	
    public float HealthBoots 
    {
        get { return this.healthBoots; }
        set
        {
			this.healthBoots = value;			
            if ((OnHealthBootsChanged != null)) OnHealthBootsChanged(this.healthBoots);
        }
    }
    public static event Action<float> OnHealthBootsChanged;

    public bool isAheadUsed { get; set; }

    public int numResurrectUsed { get; set; }

    public int numStumbles { get; set; }

    public int numPowerupsCollected { get; set; }

    public int AchievedMissionsCount
    {
        get
        {
            return _achievedMissionCount;
        }
		
    }
	
	public ParticleSystem ps_SliderBarStar;
	public ParticleSystem ps_SliderBarStarLayout;
	
	private float coinSliderBarEffTimeRemain;
	
	public Transform tran_StarUpgrade;
	
	public GameObject[] go_StarUpgradeEff;
	
	public int[] comboGetBonusScore;
	
	public int[] comboBonusRequirement;
	
	public UIButtonTween uibt_ComboScoreAdd;
	
	public TweenColor tc_ComboScoreAdd;
	
	public TweenTransform tt_ComboScoreAdd;
	
	public TweenScale ts_ComboScoreAdd;
	
	public UILabel uiLabel_ComboSoreAdd;
	
	
	public bool isShowingMap=false;
	
	public bool isRestartingGame = false;
	/*================*/
	
	private bool _isFadingOutMusic;
    private bool _isFadingInMusic;
    private int _numOfThemePerGame;
    private int _numOfRunPerSession;
    private int _continuousTimes;

    public static GameMode currentGameMode;

    public static bool isCornerRun
    {
        get { return currentGameMode == GameMode.CornerRun; }
    }

    public CurrencyType continueCurrencyType;
    public bool alwaysContinue;

    public bool hasResumeCountdown = false;
    public UITweener d_resumeTween;
	
	public bool checkEnergy = false;
	public bool checkStamina = false;

    #region Camera
    public CameraController cameraController;
    #endregion

    /* Muneris */
    public UIButton earnCoinButton;
    public UIButton winPrizeButton;

    /* Continue */
    public GameObject buttonContinue;
    public GameObject buttonContinueCoins;
    public UILabel continueGoldLabel;
    private bool firstDie = true;
    private int continueGold = 500;

    /* Labels and icons */
    public UILabel gameOverTopScoreLabel;
    public UILabel runningTopScoreLabel;
    public GameObject gameOverAchievementIcon;
    public GameObject pauseMenuRestart;
    public GameObject pauseMenuMainMenu;
    public GameObject adsButton;
    public GameObject logInIcon;
    public GameObject leaderboardIcon;
    public GameObject achievementIcon;
    public UILabel achievementText;

    public bool blockBackBtn;
    public bool pauseHave3btns = true;
    private bool firstSignIn = true;
    private bool allowEarnCoins = true;
    public int numLuckyDraw;


/* IAP */

	public int numOfGameToShowTakeOver=1;
    public bool isShowHardcodeAd=false;
    public bool isPendingShowHardcodeAd = false;

	public int continuePrice=100;

    public static GameController GetInstance()
    {
        return _Instance;
    }

    public static GameController.gameState GetCurrentGameState()
    {
        return _Instance.currentGameState;
    }

    [ContextMenu("Delete All Saves")]
    void ResetAll()
    {
        PlayerPrefs.DeleteAll();
    }
    [ContextMenu("Add Coins")]
    void addCoins()
    {
        PlayerData.currency += 50000;
    }
    [ContextMenu("Add 10 Gems")]
    void addGems10()
    {
        PlayerData.gems += 10;
    }
    [ContextMenu("Add 100 Gems")]
    void addGems100()
    {
        PlayerData.gems += 100;
    }

    void OnApplicationFocus(bool b)
    {
        if (b)
        {
            if (currentGameState == gameState.playing)
            {
                changeGameState(gameState.pauseMenu);
            }

            SetGUIStates();
        }
        else {
            _numOfRunPerSession = 0;
        }
		
    }

    void Awake()
	{
		_Instance = this;
        addListener();
    }

    void OnDestroy() {
        removeListener();
    }

    // Use this for initialization
    void Start()
    {
        Localization loc = Localization.instance;
        SetGUIStates();
        _numOfThemePerGame = 0;
		if (GetComponentInChildren<AudioController>() == null)
        {
			gameObject.AddComponent<AudioController>();
		}
		string ownedCharName = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().ownedChar;
		if (ownedCharName == null) Debug.Log("Robin: Owned Char is null!!");
		PlayerData.setCharacterUnlocked(ownedCharName, true);
		Debug.Log("set char unlocked: "+ownedCharName);
		createCharacter();

		_puBoostScale = puBoost.transform.localScale;
        _puInvisScale = puInvis.transform.localScale;
        _puMagnetScale = puMagnet.transform.localScale;
	
        if (GetComponentInChildren<PPAController>() == null)
        {
            GameObject ppaController = new GameObject("PPAController");
            ppaController.AddComponent<PPAController>();
            ppaController.transform.parent = transform;
        }
        if (OnGameInit != null) OnGameInit();

        if(MunerisController.HasEarnCoinVideo())
        {
            earnCoinButton.enabled = true;
        } else
        {
            earnCoinButton.enabled = false;
        }
        MunerisController.GetInstance().LocalizeCurrency();
    }
    public static event Action OnGameInit;
    #region Dailybonus
    public static event Action OnDailyBonusOpenButtonPressed;
    #endregion


    // Update is called once per frame
    void Update()
    {
        initialise();

        if (_cellMessageFade > 0)
        {
            _cellMessageFade -= (Time.deltaTime * 0.25f);
        }

        UpdateGUI();
        UpdateScore();
        updateUtils();
        checkBackBtnClicked();
        updateThemeChange();

        if (checkStamina && currentGameState == gameState.playing && _currentStamina >= 0
            && playerController.currentCell.type != RoadCell.cellType.I_Tile_TunnelInterior
            && playerController.currentCell.type != RoadCell.cellType.I_Tile_Tunnel)
        {
            _CurrentStamina += -Time.deltaTime * GlobalSettings.GetInstance().staminaDrainPerSecond;
            if (_currentStamina < 0) playerController.killPlayer(PlayerController.playerCollisionResult.noStamina);
        }
        if (pauseHave3btns)
        {
            pauseMenuRestart.SetActive(true);
            pauseMenuMainMenu.SetActive(true);
        }
        else
        {
            pauseMenuRestart.SetActive(false);
            pauseMenuMainMenu.SetActive(false);

        }


        if(numLuckyDraw>=12)
        {
            enableLuckyDrawButton(false);
            disableEarnCoinButton();
            
        }

        if(firstSignIn && PlayGameServices.isSignedIn())
        {
            PlayerData.uploadAchievements();
            leaderboardIcon.SetActive(true);
            achievementIcon.SetActive(true);
            logInIcon.SetActive(false);
            gameOverAchievementIcon.SetActive(true);

            if (Localization.instance.currentLanguage.Equals("English"))
                achievementText.text = "Achievements";

            firstSignIn = false;
        }
    }

    public bool playerInitialised { get { return _playerInitialised; } }

    public int GetGamesPlayed()
    {
        return _numGamesPlayed;
    }

    public int currentCoins {
        get { return _CurrentCoins; }
    }

    public int currentScore {
        get { return _CurrentScore; }
    }

    public int starSegmentLevel {
        get { return _StarSegmentLevel; }
    }

    public int currentMultiplier {
		get { return 1 + PlayerData.getAchievedMissionCount(); }
    }

    public void AddCurrentGems(int i)
    {
        _CurrentGems += i;
    }

    public void AddCurrentCoins(int i)
    {
        _CurrentCoins += i;
    }

    private static void onIAPMoneyReceived(int amount, string msg)
    {
        PlayerData.currency += amount;
        Localization loc = Localization.instance;

        MenuController.ShowPopUP(loc.Get("You've received") + " " + amount + " " + loc.Get("Coins") + "!" + (string.IsNullOrEmpty(msg) ? string.Empty : "\n" + msg));
    }

    public static void onIAPGemReceived(int amount, string msg)
    {
        PlayerData.gems += amount;
        Localization loc = Localization.instance;
        MenuController.ShowPopUP(loc.Get("You've received") + " " + amount + " " + (amount > 1 ? loc.Get("Gems") : loc.Get("Gem")) + "!" + (string.IsNullOrEmpty(msg) ? string.Empty : "\n" + msg));
    }
    public static void UpdateSnapshotPowerups()
    {
        PowerupMagnet = PlayerData.powerupMagnet;
        PowerupMagaCoin = PlayerData.powerupMegaCoin;
        PowerupBoost = PlayerData.powerupBoost;
        PowerupInvisibility = PlayerData.powerupInvisibility;
        if (GameController.isCornerRun)
        {    
            PowerupCoinsValue = MunerisController.GetInstance().cornerRunCoinMagnifier;
        } else
        {
            PowerupCoinsValue = PlayerData.powerupCoinValues;
        }
        Debug.Log("UpdateSnapshotPowerups " + PowerupCoinsValue);
    }

    public void unlockMission(MissionsController.MissionList mission)
    {
        PlayerData.lastTimeHaveSentAchievement = false;
		_AchievedMissionCount++;
    }


    public void boost1000()
    {
        FlurryController.LogEvent("Utility Usage", "Type", StoreUtil.UtilityType.Ahead1000.ToString());
        ahead1000Active = true;
        isAheadUsed = true;
        
        if (OnAhead1000Visible != null) OnAhead1000Visible(false);
        if (OnAhead2500Visible != null) OnAhead2500Visible(false);
        
        puBoost.gameObject.SetActive(true);
        playerController.startBoost();
        PlayerData.utilsAhead1000--;
        playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_consumable"));
        playerController.pickPowerup(PowerupsController.PowerupType.Boost);
		
		
	}
	
    public void boost2500()
    {
        FlurryController.LogEvent("Utility Usage", "Type", StoreUtil.UtilityType.Ahead2500.ToString());
        ahead2500Active = true;
        isAheadUsed = true;
        
        if (OnAhead2500Visible != null) OnAhead2500Visible(false);
        if (OnAhead1000Visible != null) OnAhead1000Visible(false);
        
        puBoost.gameObject.SetActive(true);

        playerController.startBoost();
        PlayerData.utilsAhead2500--;
        playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_consumable"));
        playerController.pickPowerup(PowerupsController.PowerupType.Boost);
		
	}
	
    public void resurrect()
    {
        FlurryController.LogEvent("Utility Usage", "Type", StoreUtil.UtilityType.Resurrect.ToString());
        if (OnResurrectVisible != null) OnResurrectVisible(false);
        playerController.enableWings(true);
        playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_consumable"));
        PlayerData.utilsResurrect--;
        numResurrectUsed++;
	}
	
    public void utilButtonPressed(bool isPressed)
    {
        isUtilButtonPressed = isPressed;
    }

    public static void onDialogClicked(string option)
    {
        Localization loc = Localization.instance;

        if (option ==  loc.Get(AppConfigController.GetCurrentAppConfig().quitAppConfirmText))
        {
            switch (_Instance.currentGameState)
            {
                case gameState.startMenu:

                    Application.Quit();
                    break;
            }
        }         
    }

    #region Theme Things

    void updateThemeChange()
    {
        Camera.mainCamera.backgroundColor = Color.Lerp(Camera.mainCamera.backgroundColor, RoadController.GetInstance().roadThemes[RoadController.GetInstance().roadThemesIndex].backGroundColor, Time.deltaTime);
        RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, RoadController.GetInstance().roadThemes[RoadController.GetInstance().roadThemesIndex].backGroundColor, Time.deltaTime);

    }
    #endregion


    #region Initialise

    private void createCharacter()
    {
        if (playerController != null)
        {
            playerController.UnHook();
            playerController = null;
        }

        if (_playerObject != null)
        {
            Destroy(_playerObject);
        }

		_playerObject = instantiateCharacter(PlayerData.currentCharacter);
        playerController = _playerObject.transform.GetComponent( typeof( PlayerController ) as Type ) as PlayerController;
		playerController.gameController = this;
        playerController.checkAndEnableUpgrades();
    }

    private GameObject instantiateCharacter(string character)
    {
        GameSeries currentGameSeries = GameCharSceneSetting.GetGameCharSceneSetting().getGameSeriesType();
        foreach (GameObject c in characters)
        {
            if (c.GetComponent<PlayerController>().playerCharacter == character) return (GameObject)Instantiate(c);
        }
        if (characters.Length == 0)
        {
            Debug.LogError("GameController does not contain any characters");
        }

        return (GameObject)Instantiate(characters[0]);
    }

    private void initialise()
    {
        if (playerController != null && !_playerInitialised)
        {
            if (RoadController.GetInstance().initialized)
            {
                playerController.reset();
                PlayerController.PlayerEvent += new PlayerController.PlayerEventHandler(playerEvent);

                _playerInitialised = true;
            }
        }
    }
	#endregion
    void UpdateGUI()
    {

        if (currentGameState == gameState.playing)
        {
			
			
            sliderBarEffChecking();
			
            for (int i = 0; i < flyOffCoins.Count; i++)
            {
                if (flyOffPos != null)
                {
                    flyOffCoins[i].transform.position = Vector3.Slerp(flyOffCoins[i].transform.position, flyOffPos.position, Time.deltaTime * 5f);
                }
                else
                {
                    flyOffCoins[i].transform.localPosition = Vector3.Slerp(flyOffCoins[i].transform.localPosition, new Vector3(35f,375f,-1f), Time.deltaTime * 5f);
                }
                flyOffCoins[i].transform.localScale = Vector3.Slerp(flyOffCoins[i].transform.localScale, Vector3.zero, Time.deltaTime * 2.5f);
            }
			
        }
		
		if(currentGameState == gameState.gameOver)
		{
			Localization loc = Localization.instance;
			gameoverDeathReason.text = loc.Get(_deathMessageKey);
		}
    }

   
	private void sliderBarEffChecking()
    {
        if (coinSliderBarEffTimeRemain > 0)
        {
            coinSliderBarEffTimeRemain -= Time.deltaTime;
            ps_SliderBarStarLayout.emissionRate = 5;
            ps_SliderBarStar.emissionRate = 5;
        }
        else
        {
            ps_SliderBarStarLayout.emissionRate = 0;
            ps_SliderBarStar.emissionRate = 0;
        }
    }

    private void setupUtils()
    {
        ahead1000Active = false;
        ahead2500Active = false;
        playerController.enableWings(false);

        if (PlayerData.utilsAhead2500 > 0)
        {
			_ahead2500Visible = 1;
            if (OnAhead2500Visible != null) OnAhead2500Visible(true);
        }

        if (PlayerData.utilsAhead1000 > 0)
        {
			_ahead1000Visible = 1;
            if (OnAhead1000Visible != null) OnAhead1000Visible(true);
        }

        if (PlayerData.utilsResurrect > 0)
        {
            if (OnResurrectVisible != null) OnResurrectVisible(true);
		}

        playerController.enableHelmet(false);
        playerController.enableShield(false);
        playerController.enableBoots(false);

        if(PlayerData.utilsHelmet > 0 && PlayerData.isUtilsHelmetEquipied)
        {
            HealthHelm = 1 * PlayerData.utilsHelmet;
            playerController.enableHelmet(true);
        }
        else
            HealthHelm = 0;


        if (PlayerData.utilsShield > 0 && PlayerData.isUtilsShieldEquipied)
        {
            HealthShield = 1 * PlayerData.utilsShield;
            playerController.enableShield(true);
        }
        else
            HealthShield = 0;


        if (PlayerData.utilsBoots > 0 && PlayerData.isUtilsBootsEquipied)
        {
            HealthBoots = 1 * PlayerData.utilsBoots;
            playerController.enableBoots(true);
        }
        else
            HealthBoots = 0;
    }

    private void updateUtils()
    {
        if (_ahead1000Visible > 0)
        {
            _ahead1000Visible -= Time.deltaTime * 0.2f;

            if (_ahead1000Visible <= 0)
            {
                if (OnAhead1000Visible != null) OnAhead1000Visible(false);
            }
        }

        if (_ahead2500Visible > 0)
        {

            _ahead2500Visible -= Time.deltaTime * 0.2f;

            if (_ahead2500Visible <= 0)
            {
        		if (OnAhead2500Visible != null) OnAhead2500Visible(false);
            }
        }
    }
	
	#region Score Related

    private void UpdateScore()
    {
        if (currentGameState ==  gameState.playing
            && playerController.currentAction != PlayerController.playerAction.dead
            && playerController.currentAction != PlayerController.playerAction.dying)
        {
            int multiplier = _AchievedMissionCount, score = _CurrentDistanceRun, coins = _CurrentCoins, star1 = _starLevel1Count,
                star2 = _starLevel2Count, star3 = _starLevel3Count, normalCoins = (_NormalCoinsCollected / 100), powerups = numPowerupsCollected;
			
            _CurrentScore = multiplier * (
				(score) + 
				(5 * coins) +  
				(comboGetBonusScore[1]*star1) + (comboGetBonusScore[2]*star2) + (comboGetBonusScore[3]*star3) + 
				(500 * normalCoins) +
				(25 * powerups)
			);
        }
    }

    #endregion
    /* ============================== */
    #region FSM

    

    #region OldStuff
    public void exitGame()
    {
        Application.Quit();
    }

    #endregion

    /* ============================== */

    void checkBackBtnClicked()
    {
        if (blockBackBtn) return;
        if(MenuController.GetInstance().GetTopView() != UIViewType.None &&
            MenuController.GetInstance().GetTopView() != UIViewType.Update && 
            MenuController.GetInstance().GetTopView() != UIViewType.Pause) return;
        if (Input.GetKeyDown(KeyCode.Escape))
                {
            if (MenuController.isShowingYesCancelDialog)
            {
                MenuController.onYesNoDialogCancel();
                return;
            }
            switch (_Instance.currentGameState)
                    {
                        

                    case gameState.characterStore:
                
                        if (!CharacterShopController.GetInstance().inTutorial)
                        {                 
                            CharacterShopController.GetInstance().enableShop(false);
                            _Instance.guiEvent(GuiEvents.GuiEventType.BackMenuFromCharacterStore);
                        }
                
                        break;
                    
                    case gameState.stats:
                        _Instance.guiEvent(GuiEvents.GuiEventType.Options);
                        break;
                    

                    case gameState.pauseMenu:
                        _Instance.guiEvent(GuiEvents.GuiEventType.Resume);
                        break;

                   
                    case gameState.startMenu:
                        if (quitPopUpOn)
                        {
                            MenuController.onYesNoDialogCancel();
                            quitPopUpOn = false;
                        }
                        else
                        {
                                            MenuController.showYesCancelDialog(_Instance.gameObject, "exitGame", Localization.Localize(AppConfigController.GetCurrentAppConfig().quitAppDesc1), AppConfigController.GetCurrentAppConfig().quitAppConfirmText, AppConfigController.GetCurrentAppConfig().quitAppCancelText);
                            quitPopUpOn = true;
                        }

                        break;

                    case gameState.askForContinue:
                        //do nothings
                        break;
                    case gameState.missionReport:
                        _Instance.guiEvent(GuiEvents.GuiEventType.Restart);
            
                        
                        break;
                    case gameState.playing:
                        _Instance.guiEvent(GuiEvents.GuiEventType.Pause);
                        break;

                    case gameState.resumeCountDown:
                        _Instance.guiEvent(GuiEvents.GuiEventType.Pause);
                        break;

                    default:
                        _Instance.guiEvent(GuiEvents.GuiEventType.MainMenu);
                        break;
                    }
            
                }
    }




    public void OnCornerVideoConfirm()
    {
        MenuController.onYesNoDialogCancel();
        if(PlayerData.hasCornerRunCredit)
        {
            currentGameMode = GameMode.CornerRun;
            FlurryController.LogEvent("CornerRun - Run Start");
            StartRun();
        } else
        {

            FlurryController.LogEvent("CornerRun - Video Start");
            if (HeyzapController.HasCornerVideo())
            {
                HeyzapController.ShowCornerVideo();
            }
            else
            {
                MunerisController.GetInstance().ShowCornerVideo();
            }
           
        }
    }

    public void OnCornerVideoWatched() {
        FlurryController.LogEvent("CornerRun - Video Finish");
        Debug.Log(MunerisController.GetInstance().cornerRunCreditHour);
        PlayerData.cornerRunCreditTimeLimit = System.DateTime.Now.AddHours((double)MunerisController.GetInstance().cornerRunCreditHour);
        Debug.Log(PlayerData.cornerRunCreditTimeLimit);
        OnCornerVideoConfirm();
    }

    #region playerEvents
    
    public void coinEvent(CoinController.CoinValue coinValue, Vector3 worldPos)
    {
        int coinAmount = 0;
        
        if (coinValue == CoinController.CoinValue.One)   coinAmount = 1;
        if (coinValue == CoinController.CoinValue.Two)   coinAmount = 2;
        if (coinValue == CoinController.CoinValue.Three) coinAmount = 3;


        if (GameController.isCornerRun)
        {
            coinAmount = PowerupCoinsValue;
        }

        if (playerController.magnetActive)
        {
            if (PowerupMagnet == 5)
                coinAmount *= 3;
            else if (PowerupMagnet >= 3)
                coinAmount *= 2;
        }

        _CurrentCoins += coinAmount;
		_NormalCoinsCollected += coinAmount;
        _NumCoinsUsedInThisRound++;
        Vector3 pos = Camera.main.WorldToScreenPoint(worldPos);
        pos.z = 0;
        Vector3 newPos = ui_GAME_Camera.ScreenToWorldPoint(pos);
        _flyOffCoinIndex++;
        
		if (_flyOffCoinIndex == flyOffCoins.Count)
			_flyOffCoinIndex = 0;
        
		flyOffCoins[_flyOffCoinIndex].transform.position = newPos;
        
		if (coinValue == CoinController.CoinValue.One) {
			flyOffCoins[_flyOffCoinIndex].spriteName = "UI_icon_l";
			flyOffCoins[_flyOffCoinIndex].transform.localScale = new Vector3(60f, 60f, 1f);
		}
		
		if (coinValue == CoinController.CoinValue.Two) {
			flyOffCoins[_flyOffCoinIndex].spriteName = "UI_icon_l2";
			flyOffCoins[_flyOffCoinIndex].transform.localScale = new Vector3(100f, 80f, 1f);
		}
		
		if (coinValue == CoinController.CoinValue.Three) {
			flyOffCoins[_flyOffCoinIndex].spriteName = "UI_icon_l3";
			flyOffCoins[_flyOffCoinIndex].transform.localScale = new Vector3(100f, 80f, 1f);
		}
		
 
		flyOffCoinsTweenColor[_flyOffCoinIndex].Reset();
 		flyOffCoinsButtonTween[_flyOffCoinIndex].Play( true );
        
		
		_CoinsToNextStarSegment += coinAmount;
        if (_CoinsToNextStarSegment >= (comboBonusRequirement[3]) && _StarSegmentLevel == 3)
        {
			_CoinsToNextStarSegment = 0;
			_starLevel3Count++;
			
            starUpgradeEff();
            playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_cool"));
        }
        else if (_CoinsToNextStarSegment >= (comboBonusRequirement[3]) && _StarSegmentLevel == 2)
        {
			_CoinsToNextStarSegment = 0;
			_StarSegmentLevel = 3;
			_starLevel3Count++;
			starUpgradeEff();
            playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_cool"));
        }
        else if (_CoinsToNextStarSegment >= (comboBonusRequirement[2]) && _StarSegmentLevel == 1)
        {
            _CoinsToNextStarSegment = 0;
            _StarSegmentLevel = 2;
            _starLevel2Count++;
            starUpgradeEff();
            playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_cool"));
        }
        else if (_CoinsToNextStarSegment >= (comboBonusRequirement[1]) && _StarSegmentLevel == 0)
        {
            _CoinsToNextStarSegment = 0;
            _StarSegmentLevel = 1;
            _starLevel1Count++;
            starUpgradeEff();
            playerController.audio.PlayOneShot(AudioContainer.getAudioClip("ui_wow"));
        }

        float tempMultiplier = 100;

        if (_StarSegmentLevel == 0)	   tempMultiplier = comboBonusRequirement[1];
        else if (_StarSegmentLevel == 1)   tempMultiplier = comboBonusRequirement[2];
        else if (_StarSegmentLevel >= 2) tempMultiplier = comboBonusRequirement[3];
        
        
        coinSliderBarEffTimeRemain = 0.5f;

        if ((_lastStarSegmentLevel != _StarSegmentLevel) && OnComboBonusRequirementChanged != null)
		{
			OnComboBonusRequirementChanged(((_StarSegmentLevel > 2) ? (float) comboBonusRequirement[3] : (float) comboBonusRequirement[_StarSegmentLevel+1]));
		}
        
		
		
      if (OnCoinsToNextStarSegmentChanged != null) OnCoinsToNextStarSegmentChanged(_CoinsToNextStarSegment);
			
			
        _lastStarSegmentLevel = _StarSegmentLevel;
    }

    private void starUpgradeEff()
    {
		if (_StarSegmentLevel <= 0) return;
        if (go_StarUpgradeEff[_StarSegmentLevel] != null)
        {
            GameObject eff = (GameObject)Instantiate(go_StarUpgradeEff[_StarSegmentLevel]);
            eff.transform.parent = tran_StarUpgrade;
            eff.transform.localPosition = Vector3.zero;
        }

        uiLabel_ComboSoreAdd.color = new Color(1f, 1f, 1f, 1f);
        uiLabel_ComboSoreAdd.text = "+" + comboGetBonusScore[_StarSegmentLevel].ToString();
        tc_ComboScoreAdd.Reset();
        tt_ComboScoreAdd.Reset();
        ts_ComboScoreAdd.StopAllCoroutines();
        ts_ComboScoreAdd.Reset();

        uibt_ComboScoreAdd.Play(true);
		
		
    }

    public void powerupEvent(PowerupsController.PowerupType powerupType, Vector3 worldPos, float value)
    {
        numPowerupsCollected++;

        playerController.pickPowerup(powerupType);

        if (powerupType == PowerupsController.PowerupType.MegaCoin)
        {
            if (PowerupMagaCoin == 1)
                _CurrentCoins += 50;
            if (PowerupMagaCoin == 2)
                _CurrentCoins += 75;
            if (PowerupMagaCoin == 3)
                _CurrentCoins += 100;
            if (PowerupMagaCoin == 4)
                _CurrentCoins += 125;
            if (PowerupMagaCoin == 5)
                _CurrentCoins += 150;
        }

		if (powerupType == PowerupsController.PowerupType.Invisible)
		{
            playerController.makeInvisible(true);
		    puInvis.gameObject.SetActive(true);
            resetInvi();
		}
        
        if (powerupType == PowerupsController.PowerupType.ShortInvisible)
        {
            playerController.makeInvisible(false);
            puInvis.gameObject.SetActive(true);
            resetInvi();
        }

		if (powerupType == PowerupsController.PowerupType.Boost)
		{
		    playerController.startBoost();
            puBoost.gameObject.SetActive(true);
            resetBoost();
		}
		
        if (powerupType == PowerupsController.PowerupType.Magnet)
		{
		    
            playerController.startMagnet();
            puMagnet.gameObject.SetActive(true);
            resetMagnet();
		}

	    if (powerupType == PowerupsController.PowerupType.Stamina) 
        {
            Debug.LogWarning("added stamina: "+value);
            float tempStamina = (_currentStamina+value);
            _CurrentStamina = Mathf.Clamp(tempStamina,_currentStamina,GlobalSettings.GetInstance().staminaPerGame);
	    }    

    }
	
    public void playerEvent(PlayerController.playerEventType eventType, PlayerController player)
    {
        if (eventType == PlayerController.playerEventType.stopped)
        {
            if (isCornerRun)
            {
                FlurryController.LogEvent("CornerRun - Run Finish", "coin", _CurrentCoins.ToString());
                toMissionReport();
                changeGameState(GameController.gameState.gameOver);
                if (numLuckyDraw >= 12 || PlayerData.currency <= 500)
                    enableLuckyDrawButton(false);
                else
                {
                    enableLuckyDrawButton(true);
                }
            } else
            {
    
                if (firstDie)
                {
                    continueGold = 500;
                    continueGoldLabel.text = continueGold.ToString();
                    firstDie = false;
                    if (MunerisController.HasContinueVideo())
                    {
                        Debug.Log("Casey: have video");
                        buttonContinue.SetActive(true);
                        buttonContinueCoins.SetActive(false);
                        changeGameState(GameController.gameState.askForContinue);
                    }
                    else if (PlayerData.currency >= 500)
                    {
                        Debug.Log("Casey: have 500");
                        buttonContinue.SetActive(false);
                        buttonContinueCoins.SetActive(true);
                        changeGameState(GameController.gameState.askForContinue);
                    }
                    else
                    {
                        Debug.Log("Casey: should go gameOver");
                        toMissionReport();
                        changeGameState(GameController.gameState.gameOver);
                        if (numLuckyDraw >= 12 || PlayerData.currency <= 500)
                        {
                            enableLuckyDrawButton(false);
                        }
                        else
                        {
                            enableLuckyDrawButton(true);
                        }
                    }

                }
                else
                {
                    if (PlayerData.currency >= continueGold)
                    {
                        continueGoldLabel.text = continueGold.ToString();
                        Debug.Log("Casey: have continueGold");
                        buttonContinue.SetActive(false);
                        buttonContinueCoins.SetActive(true);
                        changeGameState(GameController.gameState.askForContinue);
                    }
                    else
                    {
                        firstDie = true;
                        toMissionReport();
                        changeGameState(GameController.gameState.gameOver);
                        if (numLuckyDraw >= 12 || PlayerData.currency <= 500)
                            enableLuckyDrawButton(false);
                        else
                        {
                            enableLuckyDrawButton(true);
                        }
                    }

                }
            }
            numLuckyDraw = 0;
            SetGUIStates();
        }
		
		if (eventType == PlayerController.playerEventType.CellMessage)
		{
			_cellMessage = playerController.currentCell.cellMessage;
			_cellMessageFade = 1;
		}

        if (eventType == PlayerController.playerEventType.stateChange)
        {
            _CurrentDistanceRun = playerController.distanceTravelled;
		}

        if (eventType == PlayerController.playerEventType.playerStumbled)
        {
            _CoinsToNextStarSegment = 0; 
            _StarSegmentLevel = 0;
            numStumbles++;
			if (checkStamina)
			{
	            _CurrentStamina = Mathf.Clamp((_CurrentStamina - GlobalSettings.GetInstance().StaminaPerGame * GlobalSettings.GetInstance().staminaPenaltyOnStumble), 0, _CurrentStamina);
			}
        }
    }

    public void changeGameState(gameState gs)
    {
        gameState st = currentGameState;
        currentGameState = gs;
		
        if (OnGameStateChanged != null) OnGameStateChanged(st, currentGameState);
    }

    #endregion

    #endregion

    private void StartRun()
    {
        if (checkEnergy)
        {
            if (PlayerData.energy <= 0)
            {
                MenuController.GetInstance().AddView(UIViewType.AddEnergy);
                return;
            }
            EnergyController.GetInstance().consumeEnergy();
        }

        FlurryController.LogEvent("Run Start");
        FlurryController.LogEvent("Run With Character", "Character", PlayerData.currentCharacter.ToString());
        FlurryController.LogEvent("@ Start Game");
        Debug.Log("tap start");

        if (!_isPreparingRun)
        {
            Debug.Log("game start");
            playerController.playAnimation("active_0");
            chaserController.animation.CrossFade("active_0");
            if (OnGameStarted != null) OnGameStarted();
            StartCoroutine(prepareRun());
        }

        _continuousTimes = 0;
        isRestartingGame = true;
        changeGameState(gameState.opening);
        SetGUIStates();
    }

	private IEnumerator prepareRun()
    {
		_numGamesPlayed++;
        _isPreparingRun = true;
		
        missionButton.transform.localPosition = new Vector3(-300,115,0);
		yield return new WaitForSeconds(0.2f); 
        Instantiate(p_openingEffect,playerController.transform.position, playerController.transform.rotation);
        yield return new WaitForSeconds(0.8f);

        if (OnPrepareRun != null) OnPrepareRun();
        UpdateSnapshotPowerups();
        RoadTutorialController.SaveTutorialsDone();
        playerController.reset();
		chaserController.reset();
		playerController.playRandomAnimation( playerController.clipsRun, -1 );
        _AchievedMissionCount = currentMultiplier;
        _CurrentCoins = 0;
        _currentGems = 0;
        _CurrentScore = 0;
		_CurrentStamina = GlobalSettings.GetInstance().staminaPerGame;
        _CurrentDistanceRun = 0;
		_NormalCoinsCollected = 0;
        _CoinsToNextStarSegment = 0; 
        _StarSegmentLevel = 0;
		_starLevel1Count = 0;
		_starLevel2Count = 0;
		_starLevel3Count = 0;
        _ahead1000Visible = 0;
        _ahead2500Visible = 0;
		
        isAheadUsed = false;
        numResurrectUsed = 0;
        numStumbles = 0;
        numPowerupsCollected = 0;
        _NumCoinsUsedInThisRound = 0;
        _isFadingInMusic = false;
        _isFadingOutMusic = false;
        _numOfThemePerGame = 0;
        _numOfRunPerSession++;
		uiLabel_ComboSoreAdd.text = string.Empty;
        if (isCornerRun)
        {
            runningTopScoreLabel.text = PlayerData.highestScore_CornerRun.ToString("D4");
        } else
        {
            runningTopScoreLabel.text = PlayerData.highestScore.ToString("D4");
        }
        changeGameState(GameController.gameState.playing);
        SetGUIStates();
		resetMagnet();
        resetInvi();
        resetBoost();
		puBoost.gameObject.SetActive(false);
        puInvis.gameObject.SetActive(false);
        puMagnet.gameObject.SetActive(false);
		
		for(int i = 0; i < flyOffCoins.Count; i++)
        {
        	flyOffCoins[i].transform.localPosition = new Vector3(50f, 750f, 1f);
        }
		
        setupUtils();
        Debug.Log("ispreparerun false");
        _isPreparingRun = false;
		
			if(playerController.skill == PlayerSkill.Magnet)
			{
				puMagnet.gameObject.SetActive(true);
			}
		yield return new WaitForSeconds(2f);
        if(!isCornerRun)
        RoadTutorialController.TriggerTutorialIfNotShownYet(0, RoadCell.cellDirection.north);
    }
	
	
	#region GuiEvent
	
	private bool quitPopUpOn;
	
	public bool enableTapToStart = true;
	
	public void guiEvent(GuiEvents.GuiEventType guiEventType)
	{
        if (MenuController.GetInstance()._isPopUp) return;
        if (MunerisController.GetInstance().isShowingAD) return;
		if(MenuController.isShowingYesCancelDialog) return;
		
		switch (guiEventType)
		{
            case GuiEvents.GuiEventType.pay2continue:
                PlayerData.currency -= continueGold;
                continueGold += 500;
                _Instance.guiEvent(GuiEvents.GuiEventType.Continue);
                break;

            #region controller
            case GuiEvents.GuiEventType.ChangeCamera:
                cameraController.tempRunCamMode = (cameraController.tempRunCamMode % 3) + 1;
                cameraController.switchCameraMode(cameraController.tempRunCamMode);

                FlurryController.LogEvent("SwitchCamera", "Mode", CameraController.GetCameraModeName(cameraController.tempRunCamMode));
                Debug.Log("GuiEvents.GuiEventType.ChangeCamera "+CameraController.GetCameraModeName(cameraController.tempRunCamMode));
            break;
            #endregion

            case GuiEvents.GuiEventType.GPGSLeaderboard:
                if(enableTapToStart)
                {
                    Debug.Log("GuiEvents.GuiEventType.GPGSLeaderboard");
                    if (PlayGameServices.isSignedIn())
                    {
                        PlayerData.uploadAchievements();
                        ReportGPGSScore();
                        if (this.currentGameState == gameState.gameOver && GameController.isCornerRun)
                        {
                            PlayGameServices.showLeaderboard("YOUR_CORNER_RUN_LEADERBOARD_ID", GPGLeaderboardTimeScope.AllTime);
                        }
                        else
                        {
                            PlayGameServices.showLeaderboard("YOUR_HIGHSCORE_LEADERBOARD_ID", GPGLeaderboardTimeScope.AllTime);
                        }
                    }
                    else
                    {
                        PlayGameServices.authenticate();
                    }
                
                
                }
            break;
            case GuiEvents.GuiEventType.WinPrize:
                guiEvent(GuiEvents.GuiEventType.DailyBonus);
                break;

            case GuiEvents.GuiEventType.ConfirmWinPrize:
                if (PurchaseController.GetInstance().tryBuyWinPrize())
                {
                    OnDailyBonusOpenButtonPressed();
                    numLuckyDraw++;
                }
                
                break;

            case GuiEvents.GuiEventType.EarnCoins:
                disableEarnCoinButton();
                FlurryController.LogEvent("Video Ad Watched");
                AppEvents.Report("earncoinswithvideo");

                break;

            case GuiEvents.GuiEventType.AddEnergy:
                    if (PlayerData.energy <= 5)
                    {
                        MenuController.GetInstance().AddView(UIViewType.AddEnergy);
                    }
            break;

            case GuiEvents.GuiEventType.Restart:
                FlurryController.LogEvent("@ Restart Game");
                guiEvent(GuiEvents.GuiEventType.MainMenu);
				guiEvent(GuiEvents.GuiEventType.GameOver);
                break;
            case GuiEvents.GuiEventType.TapToStart:
                if (!enableTapToStart) break;
                StartRun();
                break;

            case GuiEvents.GuiEventType.Continue:
                clickedContinue();
                break;

            case GuiEvents.GuiEventType.MissionReport:
                toMissionReport();
                break;

            case GuiEvents.GuiEventType.CharStoreToStart:
                FlurryController.LogEvent("@ Char Store to Game");
                guiEvent(GuiEvents.GuiEventType.MainMenu);
                guiEvent(GuiEvents.GuiEventType.TapToStart);
                break;



            case GuiEvents.GuiEventType.ShowDynamicAds:
                HardcodeAdController.ShowAd(-1);
                break;
            case GuiEvents.GuiEventType.HideDynamicAds:
                HardcodeAdController.HideAd();
                break;

            case GuiEvents.GuiEventType.ClickedAds:
                HardcodeAdController.ClickedAd();
                break;
            

            case GuiEvents.GuiEventType.MainMenu:
                if(HardcodeAdController.hasAds)
                {
                    adsButton.SetActive(true);
                }
                else
                {
                    adsButton.SetActive(false);
                }

                Debug.Log("isShowingMap" +isShowingMap);
                if(isShowingMap)
                {
                    isShowingMap = false;
                    StopCoroutine("disableThemeTitle");
                    StartCoroutine("disableThemeTitle", 0);
                }
                isRestartingGame = false;
                createCharacter();
                playerController.reset();
                chaserController.reset();
                chaserController.animation.Stop();
                chaserController.animation.CrossFade("standby_0");
                FlurryController.LogEvent("@ Title Screen");
                if (GlobalSettings.GetInstance().saveStatsAtQuit && (currentGameState == gameState.pauseMenu))
                {
                    updateStats();
                }
                changeGameState(gameState.startMenu);
                SetGUIStates();
                break;

            case GuiEvents.GuiEventType.Pause:
                FlurryController.LogEvent("@ Pause Game");
                if (playerController.currentAction != PlayerController.playerAction.dying
                    && playerController.currentAction != PlayerController.playerAction.dead)
                {
                    changeGameState(gameState.pauseMenu);
                    SetGUIStates();
                }
                break;


            case GuiEvents.GuiEventType.Resume:
                pauseHave3btns = true;
                FlurryController.LogEvent("@ Resume Game");
                if (!hasResumeCountdown) changeGameState(gameState.playing);
                else changeGameState(gameState.resumeCountDown);
                SetGUIStates();
                break;

            case GuiEvents.GuiEventType.Unpause:
                changeGameState(gameState.playing);
                SetGUIStates();
                break;

            case GuiEvents.GuiEventType.Options:
                if(enableTapToStart)
                {
                    FlurryController.LogEvent("@ To Options Page");
                    changeGameState(gameState.options);
                    SetGUIStates();
                }
                break;
            case GuiEvents.GuiEventType.FeaturePage:
                FlurryController.LogEvent("@ To Feature Page");
                    changeGameState(gameState.featurePage);
                    SetGUIStates();
                break;

            case GuiEvents.GuiEventType.OpenTakeoverUrl1:
                Application.OpenURL(MunerisController.GetInstance().GetAdsLinkUrls()[0]);
                break;

            case GuiEvents.GuiEventType.OpenTakeoverUrl2:
                Application.OpenURL(MunerisController.GetInstance().GetAdsLinkUrls()[1]);
                break;
            #region Mission
            case GuiEvents.GuiEventType.Mission:
            if(enableTapToStart)
            {
                if (!PlayGameServices.isSignedIn())
                {
                    Debug.Log("not detected internet");
                    FlurryController.LogEvent("@ To Mission Page");
                    changeGameState(gameState.missions);
                    SetGUIStates();
                }
                else
                {
                    PlayerData.uploadAchievements();
                    Debug.Log("detected internet");
                    PlayGameServices.showAchievements();
                }
            }
                break;
            #endregion
            #region Privacy
            case GuiEvents.GuiEventType.Privacy:
            if(enableTapToStart)
            {
                FlurryController.LogEvent("@ Privacy Link");
                Application.OpenURL(AppConfigController.GetCurrentAppConfig().privacyPolicyLink);
            }
                break;
            #endregion
			#region Store
            case GuiEvents.GuiEventType.Store:
            if (enableTapToStart)
            {
                FlurryController.LogEvent("@ To Store");
                changeGameState(gameState.store);
                SetGUIStates();
            }
                break;
			#endregion
			#region IAP
            case GuiEvents.GuiEventType.IAP:
            if (enableTapToStart)
            {
                if (!_previousIAPRoutineState.Contains(currentGameState) && currentGameState != gameState.notEnoughCoins
                    && currentGameState != gameState.notEnoughGems)
                    _previousIAPRoutineState.Add(currentGameState);

                if (currentGameState == gameState.characterStore)
                {
                    if (OnInPurchaseDialogFromCharStore != null)
                        OnInPurchaseDialogFromCharStore();
                }

                FlurryController.LogEvent("@ To In App Purchase");
                changeGameState(gameState.IAP);
                SetGUIStates();
            }
                break;
			#endregion
			#region GameReport
			case GuiEvents.GuiEventType.GameOver:
                if (numLuckyDraw >= 12 || PlayerData.currency <= 500)
                {
                    enableLuckyDrawButton(false);
                }
                else
                {
                    enableLuckyDrawButton(true);
                }
                if (MunerisController.HasEarnCoinVideo())
                {
                    if (numLuckyDraw == 0 || numLuckyDraw == 7)
                    {
                        enableEarnCoinButton();
                        enableLuckyDrawButton(true);
                    }
                        
                }
                else
                {
                    disableEarnCoinButton();
                }
                pauseHave3btns = true;
                FlurryController.LogEvent("@ Game Over Page");
                Debug.Log("Casey:isRestartingGame " + isRestartingGame);
                if (isCornerRun)
                {
                    gameOverTopScoreLabel.text = PlayerData.highestScore_CornerRun.ToString("D4");
                } else
                {
                    gameOverTopScoreLabel.text = PlayerData.highestScore.ToString("D4");
                }
                allowEarnCoins = true;
                firstDie = true;
                isRestartingGame = true;
                changeGameState(gameState.missionReport);
				changeGameState(gameState.gameOver);
                SetGUIStates();
                break;
			#endregion
			#region Stats
            case GuiEvents.GuiEventType.Stats:
                FlurryController.LogEvent("@ To Stats Page");
                changeGameState(gameState.stats);
                SetGUIStates();
                break;
			#endregion
			#region FB
            case GuiEvents.GuiEventType.PostScoreFB:
                FlurryController.LogEvent("@ Share Score in FaceBook");
				Debug.Log("Share Score in FaceBook");
                break;
			#endregion
				#region CharacterStore
            case GuiEvents.GuiEventType.CharacterStore:
            if (enableTapToStart)
                {
                FlurryController.LogEvent("@ To Char Store");
                changeGameState(gameState.characterStore);
                SetGUIStates();
                }
                break;
			#endregion
			#region LeaderBoard
            case GuiEvents.GuiEventType.LeaderBoard:
                FlurryController.LogEvent("@ To Leaderboard");
                changeGameState(gameState.leaderboard);
                SetGUIStates();
                break;
            case GuiEvents.GuiEventType.Ranking:
			if(GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().hasFacebook)
			{
                FlurryController.LogEvent("@ To Facebook Rank List");
                changeGameState(gameState.facebookList);
                SetGUIStates();
			}
                break;
            case GuiEvents.GuiEventType.FBRanking:
                changeGameState(gameState.facebookList);
                SetGUIStates();
                break;
            case GuiEvents.GuiEventType.ToPreviousState:
                if (_previousIAPRoutineState[_previousIAPRoutineState.Count - 1] == gameState.startMenu)
                {
                    FlurryController.LogEvent("@ IAP Back Title Screen");
                    guiEvent(GuiEvents.GuiEventType.MainMenu);
                    _previousIAPRoutineState.RemoveAt(Mathf.Max(_previousIAPRoutineState.Count - 1, 0));
                }
                else if (_previousIAPRoutineState[_previousIAPRoutineState.Count - 1] == gameState.store)
                {
                    FlurryController.LogEvent("@ IAP Back Store");
                    guiEvent(GuiEvents.GuiEventType.Store);
                    _previousIAPRoutineState.RemoveAt(Mathf.Max(_previousIAPRoutineState.Count - 1, 0));
                }
                else if (_previousIAPRoutineState[_previousIAPRoutineState.Count - 1] == gameState.characterStore)
                {
                    FlurryController.LogEvent("@ IAP Back Char Store");
                    guiEvent(GuiEvents.GuiEventType.CharacterStore);
                    _previousIAPRoutineState.RemoveAt(Mathf.Max(_previousIAPRoutineState.Count - 1, 0));
                }
                else if (_previousIAPRoutineState[_previousIAPRoutineState.Count - 1] == gameState.gameOver)
                {
                    FlurryController.LogEvent("@ IAP Back Game Over");
                    guiEvent(GuiEvents.GuiEventType.GameOver);
                    _previousIAPRoutineState.RemoveAt(Mathf.Max(_previousIAPRoutineState.Count - 1, 0));
                }
				else if (_previousIAPRoutineState[_previousIAPRoutineState.Count - 1] == gameState.dailyBonus )
                {
                    FlurryController.LogEvent("@ IAP Back Daily Bonus");
                    guiEvent(GuiEvents.GuiEventType.DailyBonus);
                    _previousIAPRoutineState.RemoveAt(Mathf.Max(_previousIAPRoutineState.Count - 1, 0));
                }
                break;
				#endregion
				#region DailyBonus
            case GuiEvents.GuiEventType.DailyBonus:
                FlurryController.LogEvent("@ To Daily Bonus Page");
                changeGameState(gameState.dailyBonus);
                SetGUIStates();
                break;
				#endregion
				#region BackMenu
            case GuiEvents.GuiEventType.BackMenuFromCharacterStore:
                guiEvent(GuiEvents.GuiEventType.MainMenu);
                FlurryController.LogEvent("@ Back Title Screen From Char Store");
                break;
            case GuiEvents.GuiEventType.BackMenuFromGameOver:
                guiEvent(GuiEvents.GuiEventType.MainMenu);
                FlurryController.LogEvent("@ Back Title Screen From Game Over Page");
                break;
			#endregion
            case GuiEvents.GuiEventType.LikeFacebook:
                Application.OpenURL(AppConfigController.GetCurrentAppConfig().facebookPageLink);
                break;
            case GuiEvents.GuiEventType.Referral:
                MenuController.GetInstance().AddView(UIViewType.Referral);
                break;
            case GuiEvents.GuiEventType.RemoveView:
                MenuController.GetInstance().PopView();
                break;
            case GuiEvents.GuiEventType.IAPPopup:
                MenuController.GetInstance().PopView();
                MenuController.GetInstance().AddView(UIViewType.IAP);
                break;
            case GuiEvents.GuiEventType.IAPPop:
                if (MenuController.GetInstance().GetTopView() == UIViewType.IAP)
                    guiEvent(GuiEvents.GuiEventType.RemoveView);
                else
                    guiEvent(GuiEvents.GuiEventType.ToPreviousState);
                break;
            case GuiEvents.GuiEventType.Poke:
                if (currentGameState == GameController.gameState.startMenu)
                    CageController.GetInstance().playIdleAlternate();
                else if (currentGameState == GameController.gameState.characterStore)
                    CharacterShopController.GetInstance().playCharacterRandomIdle();
                break;
			
			case GuiEvents.GuiEventType.VideoContinue:
				{
                    if (MunerisController.GetInstance().enabled)
                    {
                        Debug.Log("Showing Video . . .");

                        AppEvents.Report("continuebyvideo");
                    }
					_Instance.guiEvent(GuiEvents.GuiEventType.Continue);
				}
			break;
            case GuiEvents.GuiEventType.NotEnoughCoins:
            {
                showNotEnoughCoins();
            }
            break;
            #region corner run
            case GuiEvents.GuiEventType.CornerRun:
            if (!enableTapToStart)
                break;

            string mission = "For Limited Time Only";
            string desc = "# Run with 2x the speed\n# Earn *Coin*x the coin values\n\nTake the";
            string bold = "Speed Challenge!";
            string note = "Watch a video to unlock Speed Challenge for an hour.";

            desc = desc.Replace("*Coin*", MunerisController.GetInstance().cornerRunCoinMagnifier.ToString());

            if (PlayerData.hasCornerRunCredit) note = string.Empty;
			
			FlurryController.LogEvent("CornerRun - Dialog Show");
            MenuController.showCornerDialog(_Instance.gameObject, "OnCornerVideoConfirm",
                          mission,
                          desc,
                          bold,
                          note,
                          "Go",
						   "No Thanks"
						   );
            break;
            #endregion


            #region normal run
            case GuiEvents.GuiEventType.NormalRun:
                if (!enableTapToStart)
                    break;
                currentGameMode = GameMode.Normal;
                StartRun();


                break;
            #endregion
            case GuiEvents.GuiEventType.GameOverNext:
                if (HeyzapController.HasNormalVideo() && MunerisController.GetInstance().isNextButtonHeyzap)
                {
                    HeyzapController.ShowNormalVideo();
                }
                guiEvent(GuiEvents.GuiEventType.CharacterStore);
                break;
        }
	}
	#endregion


    private void loginSucceededEvent()
    {
        if (this.currentGameState == gameState.gameOver)
        {
            shareScoreToFB();
        }

    }

    private void shareScoreToFB()
    {
        
    }

    

#region BUTTON UPDATES

    #region Store Button Enable / Disable

    public void enableLuckyDrawButton(bool enable)
    {
       
            if (enable)
            {
                winPrizeButton.GetComponent<SpriteRenderer>().enabled = true;
                winPrizeButton.GetComponent<BoxCollider>().enabled = true;
			}
            else
            {
                winPrizeButton.GetComponent<SpriteRenderer>().enabled = false;
                winPrizeButton.GetComponent<BoxCollider>().enabled = false;
			}
            
      
    }

    #endregion

#endregion



    void SetGUIStates() {

        if (playerController) {

            puMagnet.transform.gameObject.SetActive(playerController.magnetActive);
            puInvis.transform.gameObject.SetActive(playerController.isInvisible);
            puBoost.transform.gameObject.SetActive(playerController.isBoosting);
            
            tc_Magnet.enabled = playerController.magnetActive;
            tc_Invis.enabled  = playerController.isInvisible;
            tc_Boost.enabled  = playerController.isBoosting;
            
            if (OnResurrectVisible != null)
				OnResurrectVisible(PlayerData.utilsResurrect > 0);
        }
        
		FlurryController.LogEvent("@ " + currentGameState);
        
    }
	/* ============================== */

    private void updateStats()
    {
        //UPDATE GLOBAL STATS
        PlayerData.totalGames += 1;

        PlayerData.currency += _CurrentCoins;
        PlayerData.totalCoins += _CurrentCoins;
        PlayerData.gems += _currentGems;


        if (_CurrentCoins > PlayerData.mostCoins)
        {
            PlayerData.mostCoins = _CurrentCoins;
        }
        if (isCornerRun)
        {
            if (_CurrentScore > PlayerData.highestScore_CornerRun)
            {
                PlayerData.highestScore_CornerRun = _CurrentScore;
            }
        } else
        {
            if (_CurrentScore > PlayerData.highestScore)
            {
                PlayerData.highestScore = _CurrentScore;
                if (OnNewHighscore != null) OnNewHighscore( _CurrentScore );
            }
        }
        
        
        if (_CurrentDistanceRun > PlayerData.longestRun)
        {
            PlayerData.longestRun = _CurrentDistanceRun;
        }
        PlayerData.totalDistance += _CurrentDistanceRun;
        PlayerData.lastRun = _CurrentDistanceRun;
        
		if (_AchievedMissionCount > PlayerData.highestMultiplier)
		{
			PlayerData.highestMultiplier = _AchievedMissionCount;
		}

    }

    private string getDeathReasonDescriptionKey()
    {
		int deathMsgIndex = UnityEngine.Random.Range(1, 5);
        switch (playerController.deathReason)
        {
            case PlayerController.playerCollisionResult.hitBomb:
				if (deathMsgIndex == 1) return "Bang! and the bird is gone.";
				if (deathMsgIndex == 2) return "My legs! I can't feel my legs!";
				if (deathMsgIndex == 3) return "Ouch.";
                if (deathMsgIndex == 4) return "Jump or lean to avoid bombs!";
                break;
            case PlayerController.playerCollisionResult.noDuck:
				if (deathMsgIndex == 1) return "gameover_noDuck_1";
				if (deathMsgIndex == 2) return "gameover_noDuck_2";
				if (deathMsgIndex == 3) return "gameover_noDuck_3";
                if (deathMsgIndex == 4) return "gameover_noDuck_2";
                break;
            case PlayerController.playerCollisionResult.noJumpGap:
				if (deathMsgIndex == 1) return "gameover_noJumpGap_1";
				if (deathMsgIndex == 2) return "gameover_noJumpGap_2";
				if (deathMsgIndex == 3) return "gameover_noJumpGap_3";
                if (deathMsgIndex == 4) return "gameover_noJumpGap_2";
                break;
            case PlayerController.playerCollisionResult.noJumpGapAlmost:
				if (deathMsgIndex == 1) return "gameover_noJumpGapAlmost_2";
				if (deathMsgIndex == 2) return "gameover_noJumpGapAlmost_2";
				if (deathMsgIndex == 3) return "gameover_noJumpGapAlmost_3";
                if (deathMsgIndex == 4) return "gameover_noJumpGapAlmost_3";
                break;
            case PlayerController.playerCollisionResult.noJumpObstacle:
				if (deathMsgIndex == 1) return "gameover_noJumpObstacle_1";
				if (deathMsgIndex == 2) return "gameover_noJumpObstacle_2";
				if (deathMsgIndex == 3) return "gameover_noJumpObstacle_3";
                if (deathMsgIndex == 4) return "gameover_noJumpObstacle_2";
                break;
            case PlayerController.playerCollisionResult.noLean:
				if (deathMsgIndex == 1) return "gameover_noLean_1";
				if (deathMsgIndex == 2) return "gameover_noLean_1";
				if (deathMsgIndex == 3) return "gameover_noLean_3";
                if (deathMsgIndex == 4) return "gameover_noLean_3";
                break;
            case PlayerController.playerCollisionResult.noTurn:
				if (deathMsgIndex == 1) return "gameover_noTurn_1";
				if (deathMsgIndex == 2) return "gameover_noTurn_2";
				if (deathMsgIndex == 3) return "gameover_noTurn_2";
                if (deathMsgIndex == 4) return "gameover_noTurn_4";
                break;
        }

        return "gameover_noDuck_1";
    }

    void getRandomDeathPic()
    {
    }

	#if UNITY_ANDROID

    private void androidAskForReviewDontAskAgain()
    {
        neverRemind();
        FlurryController.LogEvent("Ask For Review", "Android", "No");
    }

    private void androidAskForReviewRemindLater()
    {
        remindLater();
        FlurryController.LogEvent("Ask For Review", "Android", "Remind Later");
    }

    private void androidAskForReviewOpenMarket()
    {
        reviewed();
        FlurryController.LogEvent("Ask For Review", "Android", "Rated");
    }

	#endif

    private void neverRemind()
    {
        PlayerData.isReviewed = true;
    }

    private void reviewed()
    {
        PlayerData.isReviewed = true;
        Localization loc = Localization.instance;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MenuController.ShowPopUP(loc.Get("Thank you for your support!"));

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            MenuController.ShowPopUP(loc.Get("Thank you for your support!"));

        }

    }

    private void remindLater()
    {
        PlayerData.nextReviewTime = TimeManager.GetTargetDateTime(60 * 60 * 8).ToString();
    }

    public static void askForRanking() {

        if (PlayerData.totalGames < 4) return;

    }

    public int getContinuePrice() {
        switch (continueCurrencyType) {
            case CurrencyType.Coin:
                return continuePrice + (_continuousTimes * continuePrice);
            case CurrencyType.Gem:
                return Mathf.Clamp(_continuousTimes + 1, 1, 3);
            case CurrencyType.IAP:
                return continuePrice;
        }
        return 0;
    }

    public bool canContinue() {
        if (alwaysContinue) return true;
        return hasEnoughToContinue();
    }

    public bool hasEnoughToContinue() {
        switch (continueCurrencyType) {
            case CurrencyType.Coin:
                return PlayerData.currency >= getContinuePrice();
            case CurrencyType.Gem:
                return PlayerData.gems >= getContinuePrice();
            default:
                return false;
        }
    }

    

    public void setContinueIAPBtn(IAPBtn btn) {

        if (continueCurrencyType == CurrencyType.Coin) {
            int coins = getContinuePrice() - PlayerData.currency;
            if (coins <= PurchaseController.GetInstance().getPackage(0)) {
                btn.iapType = IAPBtn.IAPType.Pack1;
            }
            else if (coins <= PurchaseController.GetInstance().getPackage(1)) {
                btn.iapType = IAPBtn.IAPType.Pack2;
            }
            else if (coins <= PurchaseController.GetInstance().getPackage(2)) {
                btn.iapType = IAPBtn.IAPType.Pack3;
            }
            else if (coins <= PurchaseController.GetInstance().getPackage(3)) {
                btn.iapType = IAPBtn.IAPType.Pack4;
            }
            else if (coins <= PurchaseController.GetInstance().getPackage(4)) {
                btn.iapType = IAPBtn.IAPType.Pack5;
            }
            else {
                btn.iapType = IAPBtn.IAPType.Pack5;
            }
        }
        else if (continueCurrencyType == CurrencyType.Gem) {
            btn.iapType = IAPBtn.IAPType.Package;
            int gems = getContinuePrice() - PlayerData.gems;
            ConsumablePackageMapping map = null;
            for (int i = 0; i < GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().consumablePackageMappings.Length; i++) {
                map = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().consumablePackageMappings[i];

                if (map.type == CurrencyType.Gem && map.quantity >= gems) break;
            }
            if (map != null)
            {
                btn.packageName = map.packageName;
            }
        }
        else { 
        // IAP
        }
    }
    #region guidEvent 

    public void toMissionReport()
    {
        Debug.Log("toMissionReport");
        if (OnGameFinishedDistance != null) OnGameFinishedDistance(_CurrentDistanceRun);
        Debug.Log("toMissionReport 2");
        updateStats();
        Debug.Log("toMissionReport 3");
        if (PlayGameServices.isSignedIn())
        {

            ReportGPGSScore();
        }
        if (isCornerRun)
        {
            gameOverTopScoreLabel.text = PlayerData.highestScore_CornerRun.ToString("D4");
        } else
        {
            gameOverTopScoreLabel.text = PlayerData.highestScore.ToString("D4");
        }
        _deathMessageKey = getDeathReasonDescriptionKey();
        getRandomDeathPic();
        askForRanking();

        FlurryController.LogEvent("Each Run - Score", "score", getScoreRate());
        FlurryController.LogEvent("Each Run - Coins Collected", "amount", getCoinRate());
        FlurryController.LogEvent("Each Run - Distance", "distance", getDistanceRate());
        FlurryController.LogEvent("Each Run - Number of Themes Completed", "Finished Themes", _numOfThemePerGame.ToString());
    }

    void clickedContinue() {
        continueGame();
    }

    // the Resume view's countdown tween calls this when it ends
    void resumeCountDownFinished() {
        guiEvent(GuiEvents.GuiEventType.Unpause);
    }

    public void continueGame() {
        _continuousTimes++;
        _CurrentStamina = GlobalSettings.GetInstance().staminaPerGame;
        playerController.makeInvisible(false);
        playerController.resurrect();
        changeGameState(GameController.gameState.playing);
        SetGUIStates();
        pauseHave3btns = false;
    }

    public int getContinueTimes() {
        return _continuousTimes;
    }
    #endregion

    #region Checksum
    public static string GetMd5Hash(string input) {
        MD5 md5Hash = MD5.Create();
        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++) {
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    // Verify a hash against a string.
    public static bool VerifyMd5Hash(string input, string hash) {
        // Hash the input.
        string hashOfInput = GetMd5Hash(input);

        // Create a StringComparer an compare the hashes.
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;

        if (0 == comparer.Compare(hashOfInput, hash)) {
            return true;
        }
        else {
            return false;
        }
    }
    #endregion

    #region debug
    #region 程式
    public static void d_OnVenderPointsReceived(int amount) {
        onIAPMoneyReceived(amount, "debug");
    }
    public static void d_OnGemReceived(int amount) {
        onIAPGemReceived(amount, "debug");
    }

    public static void d_setPauseMode(int mode) {
        switch (mode) {
            case 1:
                _Instance.d_resumeTween.duration = 0.001f;
                _Instance.hasResumeCountdown = false;
                break;
            case 2:
                _Instance.d_resumeTween.duration = 0.25f;
                _Instance.hasResumeCountdown = true;
                break;
        }
    }
    #endregion
    #endregion

    #region Video Prize
    private void ResetVideoPrizeButton()
    {
        Debug.Log("ResetVideoPrizeButton");
        disableEarnCoinButton();
        ResetWinPrizeButton();
    }
    public void disableEarnCoinButton()
    {
        earnCoinButton.collider.enabled = false;
        earnCoinButton.GetComponent<SpriteRenderer>().enabled = false;
    }
    private void enableEarnCoinButton()
    {
        earnCoinButton.collider.enabled = true;
        earnCoinButton.GetComponent<SpriteRenderer>().enabled = true;
    }

    private void ResetWinPrizeButton()
    {
        winPrizeButton.enabled = false;
        winPrizeButton.collider.enabled = false;
        winPrizeButton.GetComponent<UISprite>().spriteName = "egg04Preview";
        winPrizeButton.GetComponent<UISprite>().color = Color.white;
    }
	
	private void OnGPGSLoginned(string userID)
    {
       Debug.Log("OnGPGSLoginned");
       ReportGPGSScore();
    }

    private void ReportGPGSScore()
    {
        Debug.Log("ReportGPGSScore "+PlayerData.highestScore);
        PlayGameServices.submitScore("YOUR_HIGHSCORE_LEADERBOARD_ID", PlayerData.highestScore);
        PlayGameServices.submitScore("YOUR_CORNER_RUN_LEADERBOARD_ID", PlayerData.highestScore_CornerRun);
    }
    #endregion

    #region Map States
    private void enableThemeTitle(string s)
    {
        Localization loc = Localization.instance;
        setMapUILabel();
        uiLabel_ThemeName.text = loc.Get(s);
        isShowingMap = true;
        StartCoroutine("disableThemeTitle", 3);
    }

    public UILabel uiLabel_ThemeName;

    private IEnumerator disableThemeTitle(int waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        uiLabel_ThemeName.text = string.Empty;
        disableMapAnimation();
    }

    public UILabel uiLabel_DistanceToNext;
    public UILabel uiLabel_StageGetCoins;
    public void setMapUILabel()
    {
        StartCoroutine("setDistanceLabel", 0.5f);
        StartCoroutine("setStageGetCoins", 0.75f);

    }
    public IEnumerator setDistanceLabel(float time)
    {
        yield return new WaitForSeconds(time);
        uiLabel_DistanceToNext.enabled = false;
        uiLabel_DistanceToNext.text = (GlobalSettings.GetInstance().roadDistancePerCell * GlobalSettings.GetInstance().numCellsToSwitchTheme).ToString() + "M";
        uiLabel_DistanceToNext.enabled = true;
        uiLabel_DistanceToNext.gameObject.AddComponent<TypewriterEffect>().charsPerSecond = 50;
    }

    public IEnumerator setStageGetCoins(float time)
    {
        yield return new WaitForSeconds(time);
        uiLabel_StageGetCoins.enabled = false;
        uiLabel_StageGetCoins.text = _NumCoinsUsedInThisRound.ToString();
        uiLabel_StageGetCoins.enabled = true;
        uiLabel_StageGetCoins.gameObject.AddComponent<TypewriterEffect>().charsPerSecond = 50;
        _NumCoinsUsedInThisRound = 0;
    }
    public void disableMapAnimation()
    {
        StopCoroutine("setDistanceLabel");
        StopCoroutine("setStageGetCoins");
        uiLabel_DistanceToNext.text = string.Empty;
        uiLabel_StageGetCoins.text = string.Empty;
        isShowingMap = false;
    }
    #endregion

    #region GameState helper

    private void showNotEnoughCoins()
    {
		if ( OnInPurchaseDialog != null ) OnInPurchaseDialog(currentGameState);
        _previousIAPRoutineState.Add(currentGameState);
        changeGameState( GameController.gameState.notEnoughCoins );
        SetGUIStates();
    }

    private void showNotEnoughGems()
    {
        if ( OnInPurchaseDialog != null ) OnInPurchaseDialog(currentGameState);
		MenuController.GetInstance().AddView(UIViewType.NotEnoughGems);
    }

    public static event System.Action<GameController.gameState> OnInPurchaseDialog;
    public static event System.Action OnInPurchaseDialogFromCharStore;
    #endregion


    #region Listeners
    private void addListener()
    {
        PurchaseController.OnMoneyReceived += onIAPMoneyReceived;
        PurchaseController.OnGemReceived += onIAPGemReceived;
        RoadController.OnThemeChangeCompleted += onThemeChangeCompleted;
        DailyBonusController.OnFinishGetBonusGift += onFinishGetBonusGift;
        PurchaseController.OnPurchasedCharNotEnoughCoins += onPurchaseCharNotEnoughCoins;
        PurchaseController.OnPurchaseUpgradeNotEnoughCoins += onPurchaseUpgradeNotEnoughCoins;
        PurchaseController.OnPurchaseStoreNotEnoughCoins += onPurchaseStoreNotEnoughCoins;
        PurchaseController.OnPurchasePowerUpNotEnoughCoins += onPurchasePowerUpNotEnoughCoins;
        PurchaseController.OnPurchaseUpgradeNotEnoughGems += onPurchaseNotEnoughGems;
        PurchaseController.OnPurchaseStoreNotEnoughGems += onPurchaseNotEnoughGems;
        PurchaseController.OnPurchasePowerUpNotEnoughGems += onPurchaseNotEnoughGems;
        PurchaseController.OnPurchasedCharNotEnoughGems += onPurchaseNotEnoughGems;
        MissionsController.OnMissionUnlocked += unlockMission;
        CoinController.CoinEvent += coinEvent;
        PowerupsController.PowerupEvent += powerupEvent;
        DialogController.OnDialogClicked += onDialogClicked;
        GPGManager.authenticationSucceededEvent += OnGPGSLoginned;
    }

    private void removeListener()
    {
        PurchaseController.OnMoneyReceived -= onIAPMoneyReceived;
        PlayerController.PlayerEvent -= playerEvent;
        PurchaseController.OnGemReceived -= onIAPGemReceived;
        RoadController.OnThemeChangeCompleted -= onThemeChangeCompleted;
        DailyBonusController.OnFinishGetBonusGift -= onFinishGetBonusGift;
        PurchaseController.OnPurchasedCharNotEnoughCoins -= onPurchaseCharNotEnoughCoins;
        PurchaseController.OnPurchaseUpgradeNotEnoughCoins -= onPurchaseUpgradeNotEnoughCoins;
        PurchaseController.OnPurchaseStoreNotEnoughCoins -= onPurchaseStoreNotEnoughCoins;
        PurchaseController.OnPurchasePowerUpNotEnoughCoins -= onPurchasePowerUpNotEnoughCoins;
        PurchaseController.OnPurchaseUpgradeNotEnoughGems -= onPurchaseNotEnoughGems;
        PurchaseController.OnPurchaseStoreNotEnoughGems -= onPurchaseNotEnoughGems;
        PurchaseController.OnPurchasePowerUpNotEnoughGems -= onPurchaseNotEnoughGems;
        PurchaseController.OnPurchasedCharNotEnoughGems -= onPurchaseNotEnoughGems;
        MissionsController.OnMissionUnlocked -= unlockMission;
        CoinController.CoinEvent -= coinEvent;
        PowerupsController.PowerupEvent -= powerupEvent;
        DialogController.OnDialogClicked -= onDialogClicked;
        GPGManager.authenticationSucceededEvent -= OnGPGSLoginned;
    }
    #endregion


	#region IAP Event Handling
	private void onThemeChangeCompleted( RoadTheme rt )
	{
		enableThemeTitle(rt.themeName);
		_nextThemeName = rt.themeName;
        _numOfThemePerGame++;
        numCoinsUsedLastRound = _numCoinsUsedInThisRound;
        _numCoinsUsedInThisRound=0;

	}

	private void onFinishGetBonusGift()
	{
		ResetWinPrizeButton();
	}

    #region NotEnoughCoins dialog event
    private void onPurchaseCharNotEnoughCoins()
    {
        showNotEnoughCoins();
    }

    private void onPurchaseUpgradeNotEnoughCoins()
    {
        showNotEnoughCoins();
    }

    private void onPurchaseStoreNotEnoughCoins()
    {
        showNotEnoughCoins();
    }

    private void onPurchasePowerUpNotEnoughCoins()
    {
        showNotEnoughCoins();
    }
    #endregion

    #region NotEnoughGems dialog event
    private void onPurchaseNotEnoughGems()
    {
        showNotEnoughGems();
    }
    #endregion
	#endregion


    #region 测试?
    public void countDownMagnet()
    {
        
        if(!tc_Magnet.enabled)
        tc_Magnet.enabled = true;
       
    }

    public void countDownInvi()
    {
        

        if(!tc_Invis.enabled)
        tc_Invis.enabled = true;

    }

    public void countDownBoost()
    {
        
        
        if(!tc_Boost.enabled)
        tc_Boost.enabled = true;

        
    }

    public void resetMagnet()
    {
        puMagnet.color = new Color(1,1,1,1);
        tc_Magnet.enabled = false;
    }

    public void resetInvi()
    {
        puInvis.color = new Color(1, 1, 1, 1);
        tc_Invis.enabled = false;
    }

    public void resetBoost()
    {
        puBoost.color = new Color(1, 1, 1, 1);
        tc_Boost.enabled = false;
    }
	#endregion

    #region Achievement Result
    private string getScoreRate()
    {
        if (_CurrentScore < 1000) return "0 - 999";
        if (_CurrentScore < 3000) return "1000 - 2999";
        if (_CurrentScore < 5000) return "3000 - 4999";
        if (_CurrentScore < 10000) return "5000 - 9999";
        if (_CurrentScore < 20000) return "10000 - 19999";
        if (_CurrentScore < 35000) return "20000 - 34999";
        if (_CurrentScore < 50000) return "35000 - 49999";
        if (_CurrentScore < 75000) return "50000 - 74999";
        if (_CurrentScore < 100000) return "75000 - 99999";
        if (_CurrentScore < 150000) return "100000 - 149999";
        if (_CurrentScore < 200000) return "150000 - 199999";
        if (_CurrentScore < 300000) return "200000 - 299999";
        if (_CurrentScore < 500000) return "300000 - 499999";
        if (_CurrentScore < 650000) return "500000 - 649999";
        if (_CurrentScore < 800000) return "650000 - 799999";
        if (_CurrentScore < 1000000) return "800000 - 999999";
        if (_CurrentScore < 1200000) return "1000000 - 1199999";
        if (_CurrentScore < 1500000) return "1200000 - 1499999";
        if (_CurrentScore < 2000000) return "1500000 - 1999999";
        if (_CurrentScore < 3000000) return "2000000 - 2999999";
        if (_CurrentScore < 5000000) return "3000000 - 4999999";
        if (_CurrentScore < 7500000) return "5000000 - 7499999";
        if (_CurrentScore < 10000000) return "7500000 - 9999999";
        if (_CurrentScore < 15000000) return "10000000 - 14999999";
        if (_CurrentScore < 20000000) return "15000000 - 19999999";
        if (_CurrentScore < 30000000) return "20000000 - 29999999";
        if (_CurrentScore < 50000000) return "30000000 - 49999999";
        if (_CurrentScore < 75000000) return "50000000 - 74999999";
        if (_CurrentScore < 100000000) return "75000000 - 999999999";
        if (_CurrentScore < 250000000) return "100000000 - 249999999";
        if (_CurrentScore < 500000000) return "250000000 - 499999999";

        return "500000000+";
    }

    private string getCoinRate() {
        if (_CurrentCoins == 0) return "0";
        if (_CurrentCoins < 50) return "0 - 49";
        if (_CurrentCoins < 100) return "50 - 99";
        if (_CurrentCoins < 150) return "100 - 149";
        if (_CurrentCoins < 200) return "150 - 199";
        if (_CurrentCoins < 300) return "200 - 299";
        if (_CurrentCoins < 500) return "300 - 499";
        if (_CurrentCoins < 750) return "500 - 749";
        if (_CurrentCoins < 1000) return "750 - 999";
        if (_CurrentCoins < 1500) return "1000 - 1499";
        if (_CurrentCoins < 2000) return "1500 - 1999";
        if (_CurrentCoins < 2500) return "2000 - 2499";
        if (_CurrentCoins < 3000) return "2500 - 2999";
        if (_CurrentCoins < 3500) return "3000 - 3499";
        if (_CurrentCoins < 4000) return "3500 - 3999";
        if (_CurrentCoins < 4500) return "4000 - 4499";
        if (_CurrentCoins < 5000) return "4500 - 4999";
        if (_CurrentCoins < 5500) return "5000 - 5499";
        if (_CurrentCoins < 6000) return "5500 - 5999";
        if (_CurrentCoins < 6500) return "6000 - 6499";
        if (_CurrentCoins < 7000) return "6500 - 6999";
        if (_CurrentCoins < 7500) return "7000 - 7499";
        if (_CurrentCoins < 8000) return "7500 - 7999";
        if (_CurrentCoins < 8500) return "8000 - 8499";
        if (_CurrentCoins < 9000) return "8500 - 8999";
        if (_CurrentCoins < 9500) return "9000 - 9499";
        if (_CurrentCoins < 10000) return "9500 - 9999";

        return "10000+";
    }

    private string getDistanceRate() {
        if (_CurrentDistanceRun < 100) return "0 - 99";
        if (_CurrentDistanceRun < 200) return "100 - 199";
        if (_CurrentDistanceRun < 350) return "200 - 349";
        if (_CurrentDistanceRun < 500) return "350 - 499";
        if (_CurrentDistanceRun < 750) return "500 - 749";
        if (_CurrentDistanceRun < 1000) return "750 - 999";
        if (_CurrentDistanceRun < 1250) return "1000 - 1249";
        if (_CurrentDistanceRun < 1500) return "1250 - 1499";
        if (_CurrentDistanceRun < 1750) return "1500 - 1749";
        if (_CurrentDistanceRun < 2000) return "1750 - 1999";
        if (_CurrentDistanceRun < 2250) return "2000 - 2249";
        if (_CurrentDistanceRun < 2500) return "2250 - 2499";
        if (_CurrentDistanceRun < 2750) return "2500 - 2749";
        if (_CurrentDistanceRun < 3000) return "2750 - 2999";
        if (_CurrentDistanceRun < 3500) return "3000 - 3499";
        if (_CurrentDistanceRun < 4000) return "3500 - 3999";
        if (_CurrentDistanceRun < 4500) return "4000 - 4499";
        if (_CurrentDistanceRun < 5000) return "4500 - 4999";
        if (_CurrentDistanceRun < 5500) return "5000 - 5499";
        if (_CurrentDistanceRun < 6000) return "5500 - 5999";
        if (_CurrentDistanceRun < 6500) return "6000 - 6499";
        if (_CurrentDistanceRun < 7000) return "6500 - 6999";
        if (_CurrentDistanceRun < 7500) return "7000 - 7499";
        if (_CurrentDistanceRun < 8000) return "7500 - 7999";
        if (_CurrentDistanceRun < 8500) return "8000 - 8499";
        if (_CurrentDistanceRun < 9000) return "8500 - 8999";
        if (_CurrentDistanceRun < 9500) return "9000 - 9499";
        if (_CurrentDistanceRun < 10000) return "9500 - 9999";
        if (_CurrentDistanceRun < 11000) return "10000 - 10999";
        if (_CurrentDistanceRun < 12000) return "11000 - 11999";
        if (_CurrentDistanceRun < 13000) return "12000 - 12999";
        if (_CurrentDistanceRun < 14000) return "13000 - 13999";
        if (_CurrentDistanceRun < 15000) return "14000 - 14999";
        if (_CurrentDistanceRun < 16000) return "15000 - 15999";
        if (_CurrentDistanceRun < 17000) return "16000 - 16999";
        if (_CurrentDistanceRun < 18000) return "17000 - 17999";
        if (_CurrentDistanceRun < 19000) return "18000 - 18999";
        if (_CurrentDistanceRun < 20000) return "19000 - 19999";
        if (_CurrentDistanceRun < 22000) return "20000 - 21999";
        if (_CurrentDistanceRun < 24000) return "22000 - 23999";
        if (_CurrentDistanceRun < 26000) return "24000 - 25999";
        if (_CurrentDistanceRun < 28000) return "26000 - 27999";
        if (_CurrentDistanceRun < 30000) return "28000 - 29999";
        if (_CurrentDistanceRun < 35000) return "30000 - 34999";
        if (_CurrentDistanceRun < 40000) return "35000 - 39999";
        if (_CurrentDistanceRun < 45000) return "40000 - 44999";
        if (_CurrentDistanceRun < 50000) return "45000 - 49999";
        if (_CurrentDistanceRun < 55000) return "50000 - 54999";
        if (_CurrentDistanceRun < 60000) return "55000 - 59999";
        if (_CurrentDistanceRun < 65000) return "60000 - 64999";
        if (_CurrentDistanceRun < 70000) return "65000 - 69999";
        if (_CurrentDistanceRun < 75000) return "70000 - 74999";
        if (_CurrentDistanceRun < 80000) return "75000 - 79999";
        if (_CurrentDistanceRun < 85000) return "80000 - 84999";
        if (_CurrentDistanceRun < 90000) return "85000 - 89999";
        if (_CurrentDistanceRun < 95000) return "90000 - 94999";
        if (_CurrentDistanceRun < 100000) return "95000 - 99999";
        if (_CurrentDistanceRun < 110000) return "100000 - 109999";
        if (_CurrentDistanceRun < 120000) return "110000 - 119999";
        if (_CurrentDistanceRun < 130000) return "120000 - 129999";
        if (_CurrentDistanceRun < 140000) return "130000 - 139999";
        if (_CurrentDistanceRun < 150000) return "140000 - 149999";
        if (_CurrentDistanceRun < 175000) return "150000 - 174999";
        if (_CurrentDistanceRun < 200000) return "175000 - 199999";
        if (_CurrentDistanceRun < 300000) return "200000 - 299999";
        if (_CurrentDistanceRun < 400000) return "300000 - 399999";
        if (_CurrentDistanceRun < 500000) return "400000 - 499999";
        if (_CurrentDistanceRun < 750000) return "500000 - 749999";
        if (_CurrentDistanceRun < 1000000) return "750000 - 999999";

        return "1000000+";
    }
    #endregion
}

public enum GameMode
{
    Normal,
    CornerRun
}
