/*
 * Acts as the hub between game logic and UI widgets. It keeps a dictionary of boxed UI values
 * keyed by UIPropertyType, seeds it in Start from GameController, PlayerData and the SDK
 * controllers, and keeps it current through static-event handlers attached in Awake and detached
 * in OnDestroy. Every write is rebroadcast through the static OnPropertyChanged, so widgets update
 * without holding a reference. It also keeps an ordered list of open views and turns game-state
 * changes and purchase events into view additions and removals. Static helpers for popups and
 * yes/cancel dialogs act on the instance stored in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Muneris;

/// <summary>
/// The prefix of each name tells consumers what boxed type to expect; UIEnable, for example, casts
/// its value with (bool). invalid is never seeded and serves as the "nothing selected" value for
/// the console command c_prop.
/// </summary>
public enum UIPropertyType
{
    invalid,
    float_CoinComboBonusRequirement,
    float_CoinsToNextStarSegment,
    string_Coins,
    string_Score,
    int_Score,
    string_TopScore,
    int_TopScore,
    string_Multiplier,
    int_Distance,
    string_HealthHelm,
    string_HealthShield,
    string_HealthBoots,
    bool_StarTop,
    bool_StarCentre,
    bool_StarBottom,
    bool_Boost1000Button,
    bool_Boost2500Button,
    bool_ResurrectButton,
    string_ContinuePrice,
    int_ContinuePrice,
    int_OwnedCoins,
    bool_HasContinues,
    bool_RestartingGame,
    bool_HasMunerisOffers,
    int_OwnedGems,
    int_UtilsAhead1000,
    int_UtilsAhead2500,
    int_UtilsResurrect,
    bool_ContinueUseGems,
    bool_HasGameCentre,
    bool_hasGooglePlay,
    bool_hasFacebook,
    bool_hasGameCircle,
    bool_muneris_has_ads,
    bool_isCornerModeEnabled,
    int_energy,
    float_CurrentStamina,
    float_TotalStamina
}

/// <summary>
/// getViewTypeFromState maps game states onto these values. None stands for the opening state, for
/// any unmapped state, and for an empty view list in GetTopView.
/// </summary>
public enum UIViewType
{
    None,
    Title,
    CharacterStore,
    Store,
    InGame,
    Stats,
    GameOver,
    Pause,
    Options,
    DailyBonus,
    Mission,
    MissionReport,
    Leaderboard,
    Facebook,
    Continue,
    NotEnoughCoins,
    IAP,
    ErrorReport,
    BlackOut,
    Resume,
    StoreLoading,
    NotEnoughGems,
    Update,
    ChangeTheme,
    FeaturePage,
    AddEnergy,
    Referral,
    MissionClear
}

public class MenuController : MonoBehaviour
{
    /// <summary>
    /// These events are static, so widgets can subscribe without finding the instance. Every raise
    /// below is guarded by a null check, so having no subscribers is fine. OnViewChanged passes the
    /// old view first, then the new one.
    /// </summary>
    public static Action<UIPropertyType, object> OnPropertyChanged;
    public static Action<UIViewType, UIViewType> OnViewChanged;
    public static Action<UIViewType> OnViewAdded;
    public static Action<UIViewType> OnViewRemoved;
    public static Action<UIViewType, bool> OnEnableView;
    public static Action<UIViewType, bool> OnViewTweeningFinish;

    /// <summary>
    /// When true, changeProperty also mirrors each new value as text into list_watch_properties;
    /// addProperty creates the watch entries whether or not this is set.
    /// </summary>
    public bool watchProperties = false;
    /// <summary>
    /// Holds one boxed value per property; consumers cast what GetProperty returns.
    /// </summary>
    Dictionary<UIPropertyType, object> _dict_properties = new Dictionary<UIPropertyType, object>();
    public List<UIPropertyWatch> list_watch_properties = new List<UIPropertyWatch>();

#region data shared across UI
    public string gemSpriteName = "UI_coin_l2";
    public string coinSpriteName = "UI_coin_l";
#endregion

#region UI Views
    /// <summary>
    /// Overwritten from the new game state on each state change; Title matches the None-to-Title
    /// transition that Start announces.
    /// </summary>
    public UIViewType currentView = UIViewType.Title;
    /// <summary>
    /// Used as a stack: the last element is the top view, and AddView refuses duplicates, so each
    /// type appears at most once.
    /// </summary>
    public List<UIViewType> ownedViews = new List<UIViewType>();

    public GameObject ui_POPUP;
    /// <summary>
    /// Set by ShowPopUP and cleared by ClosePopUp, alongside activating or deactivating ui_POPUP.
    /// </summary>
    public bool _isPopUp = false;
    public UILabel uiLable_PopUp;

    public GameObject ui_UPDATE;

    public UIYesCancel ui_YESCANCEL;
    public UIYesCancel ui_YESCANCEL_big;

    public UILabel ui_Corner_desc1;
    public UILabel ui_Corner_desc2;
    public UILabel ui_Corner_desc3;
    public UILabel ui_Corner_desc4;

    /// <summary>
    /// Tinted by updateContinueInfo with color_avaliable when a continue is possible, otherwise
    /// with color_unavaliable.
    /// </summary>
    public UISlicedSprite uiss_continueBtn;
    public Color color_avaliable;
    public Color color_unavaliable;

    /// <summary>
    /// Handed to GameController by updateContinueInfo when no continue is available; it may be left
    /// unassigned, since that call checks it for null.
    /// </summary>
    public IAPBtn iapBtn;
#endregion

#region _____Singleton_____
    /// <summary>
    /// Assigned in Awake, so GetInstance logs a warning and returns null for any caller that runs
    /// before this object's Awake.
    /// </summary>
    private static MenuController _instance;
    public static MenuController GetInstance()
    {
        if (_instance == null)
        {
            Debug.LogWarning("MenuController uninitialized");
        }
        return _instance;
    }
#endregion

#region access to properties
    /// <summary>
    /// Returns the stored value boxed, for the caller to cast. An unknown key logs an error and
    /// returns null, which is what a caller gets if it asks before Start has seeded that property.
    /// </summary>
    public object GetProperty(UIPropertyType type)
    {
        if (!_dict_properties.ContainsKey(type))
        {
            Debug.LogError("MenuController does not contain property: " + type.ToString());
            return null;
        }
        return _dict_properties[type];
    }
#endregion

    /// <summary>
    /// _instance is set before init so that the static helpers, and any event raised from here on,
    /// find this object. Listeners attach here, earlier than Start, so an event can arrive before
    /// seeding; changeProperty then adds the key, and Start's later addProperty for it only logs a
    /// warning and keeps the event's value.
    /// </summary>
    void Awake()
    {
        _instance = this;
        init();
    }
    void OnDestroy()
    {
        removeListeners();
    }

    public void init()
    {
        addListeners();
    }

    /// <summary>
    /// Seeds every property once, so GetProperty succeeds for all keys afterwards. Display strings
    /// are zero-padded: D4 turns 42 coins into "0042", and D8 turns a score of 1234 into
    /// "00001234". int_Score and int_TopScore keep the raw numbers alongside.
    /// </summary>
    void Start()
    {
        addProperty(UIPropertyType.float_CoinComboBonusRequirement, (float)GameController.GetInstance().comboBonusRequirement[1]);
        addProperty(UIPropertyType.float_CoinsToNextStarSegment, 0f);
        addProperty(UIPropertyType.string_Coins, GameController.GetInstance().currentCoins.ToString("D4"));
        addProperty(UIPropertyType.string_Score, GameController.GetInstance().currentScore.ToString("D8"));
        addProperty(UIPropertyType.int_Score, GameController.GetInstance().currentScore);
        addProperty(UIPropertyType.string_TopScore, PlayerData.highestScore.ToString("D4"));
        addProperty(UIPropertyType.int_TopScore, PlayerData.highestScore);
        addProperty(UIPropertyType.string_Multiplier, "x" + GameController.GetInstance().AchievedMissionsCount);
        addProperty(UIPropertyType.int_Distance, 0);
        addProperty(UIPropertyType.string_HealthHelm, "0");
        addProperty(UIPropertyType.string_HealthShield, "0");
        addProperty(UIPropertyType.string_HealthBoots, "0");
        addProperty(UIPropertyType.bool_StarTop, false);
        addProperty(UIPropertyType.bool_StarCentre, false);
        addProperty(UIPropertyType.bool_StarBottom, false);
        addProperty(UIPropertyType.bool_Boost1000Button, false);
        addProperty(UIPropertyType.bool_Boost2500Button, false);
        addProperty(UIPropertyType.bool_ResurrectButton, false);
        addProperty(UIPropertyType.string_ContinuePrice, string.Empty);
        addProperty(UIPropertyType.int_OwnedCoins, PlayerData.currency);
        addProperty(UIPropertyType.bool_HasContinues, false);
        addProperty(UIPropertyType.bool_HasGameCentre, false);

        // Without the Muneris controller, the offers, ads and corner-mode flags are all seeded
        // false.
        if (MunerisController.GetInstance() == null)
        {
            Debug.Log("dev: MunerisController.GetInstance() == null (MenuController)");
            addProperty (UIPropertyType.bool_HasMunerisOffers, false);
            addProperty (UIPropertyType.bool_muneris_has_ads, false);
            addProperty(UIPropertyType.bool_isCornerModeEnabled, false);
        }
        else
        {
            addProperty(UIPropertyType.bool_HasMunerisOffers, MunerisController.GetInstance().HasOffers());
            addProperty (UIPropertyType.bool_muneris_has_ads, MunerisController.GetInstance().HasAnyAds());

            // The condition reduces to this: corner mode is enabled, and either a corner-run
            // credit is held or a corner video is available from either video controller.
            addProperty (UIPropertyType.bool_isCornerModeEnabled, MunerisController.GetInstance().IsCornerModeEnabled() && (PlayerData.hasCornerRunCredit || (!PlayerData.hasCornerRunCredit && (HeyzapController.HasCornerVideo() || MunerisController.GetInstance().HasCornerVideo()))));
        }
        addProperty(UIPropertyType.bool_RestartingGame, false);
        addProperty(UIPropertyType.int_OwnedGems, PlayerData.gems);
        addProperty(UIPropertyType.int_UtilsAhead1000, PlayerData.utilsAhead1000);
        addProperty(UIPropertyType.int_UtilsAhead2500, PlayerData.utilsAhead2500);
        addProperty(UIPropertyType.int_UtilsResurrect, PlayerData.utilsResurrect);

        // True for any continue currency other than Coin.
        addProperty(UIPropertyType.bool_ContinueUseGems, GameController.GetInstance().continueCurrencyType != CurrencyType.Coin);
        addProperty(UIPropertyType.int_ContinuePrice, GameController.GetInstance().getContinuePrice());

        // This only logs; without the setting the three flags below are false.
        if(GameCharSceneSetting.GetGameCharSceneSetting() == null)
        {
            Debug.Log("Dev: GameCharSceneSetting.GetGameCharSceneSetting() == null (menuController Start())");
        }

        addProperty(UIPropertyType.bool_hasGooglePlay, GameCharSceneSetting.GetGameCharSceneSetting() != null && GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().canGooglePlayServices);
        addProperty(UIPropertyType.bool_hasFacebook, GameCharSceneSetting.GetGameCharSceneSetting() != null && GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().hasFacebook);
        addProperty(UIPropertyType.bool_hasGameCircle, GameCharSceneSetting.GetGameCharSceneSetting() != null && GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().hasAmazonGameCircle);

        addProperty(UIPropertyType.int_energy, PlayerData.energy);
        addProperty(UIPropertyType.float_CurrentStamina, 0f);
        addProperty(UIPropertyType.float_TotalStamina, GlobalSettings.GetInstance().staminaPerGame);

        // Announces the initial transition from None to Title to any view listeners already
        // subscribed.
        if (OnViewChanged != null)
        {
            OnViewChanged(UIViewType.None, UIViewType.Title);
        }
        // Only an update flagged as critical pushes the Update view; newAppVersion is cast to
        // Muneris.AppVersionCheck.NewAppVersion to read that flag.
        if (InitController.GetInstance().newAppVersion != null && ((Muneris.AppVersionCheck.NewAppVersion)InitController.GetInstance().newAppVersion).IsCriticalUpdate)
        {
            GetInstance().AddView(UIViewType.Update);
        }
    }
    Action<int> _onCurrencyChanged, _onGemChanged, _onUtilsAhead1000Changed, _onUtilsAhead2500Changed, _onUtilsResurrectChanged, _onEnergyChanged;
    Action<float> _onStaminaChanged, _onStaminaPerGameChanged;
    /// <summary>
    /// Called from init, which Awake runs. Each subscription here has a matching removal in
    /// removeListeners, and calling the public init again would subscribe every handler a second
    /// time.
    /// </summary>
    void addListeners()
    {
        GameController.OnComboBonusRequirementChanged += HandleGameControllerOnComboBonusRequirementChanged;
        GameController.OnCoinsToNextStarSegmentChanged += HandleGameControllerOnCoinsToNextStarSegmentChanged;
        GameController.OnCoinsChanged += HandleGameControllerOnCoinsChanged;
        GameController.OnScoreChanged += HandleGameControllerOnScoreChanged;
        GameController.OnNewHighscore += HandleGameControllerOnNewHighscore;
        GameController.OnAchievedMissionsChanged += HandleGameControllerOnAchievedMissionsChanged;
        GameController.OnDistanceChanged += HandleGameControllerOnDistanceChanged;

        GameController.OnHealthHelmChanged += HandleGameControllerOnHealthHelmChanged;
        GameController.OnHealthShieldChanged += HandleGameControllerOnHealthShieldChanged;
        GameController.OnHealthBootsChanged += HandleGameControllerOnHealthBootsChanged;

        GameController.OnAhead1000Visible += HandleGameControllerOnAhead1000Visible;
        GameController.OnAhead2500Visible += HandleGameControllerOnAhead2500Visible;
        GameController.OnResurrectVisible += HandleGameControllerOnResurrectVisible;

        GameController.OnStarSegmentLevelChanged += HandleGameControllerOnStarSegmentLevelChanged;
        GameController.OnGameStateChanged += HandleGameControllerOnGameStateChanged;

        PurchaseController.OnPurchaseLoading += onPurchaseLoading;
        PurchaseController.OnPurchaseFinished += onPurchaseFinished;
        PurchaseController.OnPurchaseCancelled += onPurchaseCancelled;
        PurchaseController.OnPurchaseFailed += onPurchaseFailed;

        // These handlers are lambdas, kept in fields so that removeListeners can detach them.
        PlayerData.OnCurrencyChanged += _onCurrencyChanged = (int obj) =>
        {
            // While the continue prompt is showing, a new coin balance also refreshes the continue
            // price, the availability and the button tint.
            changeProperty(UIPropertyType.int_OwnedCoins, obj);
            if (GameController.GetInstance().currentGameState == GameController.gameState.askForContinue)
            {
                updateContinueInfo();
            }
        };

        PlayerData.OnGemChanged += _onGemChanged = (int obj) =>
        {
            // Same refresh as for coins, triggered by a change in gems.
            changeProperty(UIPropertyType.int_OwnedGems, obj);
            if (GameController.GetInstance().currentGameState == GameController.gameState.askForContinue)
            {
                updateContinueInfo();
            }
        };

        PlayerData.OnUtilsAhead1000Changed += _onUtilsAhead1000Changed = (int obj) =>
        {
            changeProperty(UIPropertyType.int_UtilsAhead1000, obj);
        };

        PlayerData.OnUtilsAhead2500Changed += _onUtilsAhead2500Changed = (int obj) =>
        {
            changeProperty(UIPropertyType.int_UtilsAhead2500, obj);
        };

        PlayerData.OnUtilsResurrectChanged += _onUtilsResurrectChanged = (int obj) =>
        {
            changeProperty(UIPropertyType.int_UtilsResurrect, obj);
        };

        PlayerData.OnEnergyChanged += _onEnergyChanged = (int obj) =>
        {
            changeProperty(UIPropertyType.int_energy, obj);
        };

        // Stamina comes from two sources: the current amount from GameController and the per-game
        // total from GlobalSettings.
        GameController.OnStaminaChanged += _onStaminaChanged = (float obj) =>
        {
            changeProperty(UIPropertyType.float_CurrentStamina, obj);
        };

        GlobalSettings.StaminaPerGameChanged += _onStaminaPerGameChanged = (float obj) =>
        {
            changeProperty(UIPropertyType.float_TotalStamina, obj);
        };
    }
    /// <summary>
    /// Runs the UI side of each game-state change in a fixed order: refresh the ads flag, set
    /// currentView, push Pause, notify OnViewChanged, pop Pause, refresh continue info, refresh the
    /// offer flags, then set the restarting flag.
    /// </summary>
    void HandleGameControllerOnGameStateChanged (GameController.gameState oldState, GameController.gameState currentState)
    {
        // Without the Muneris controller the flags are false, as in Start.
        changeProperty(UIPropertyType.bool_muneris_has_ads, MunerisController.GetInstance() != null && MunerisController.GetInstance().HasAnyAds());

        currentView = getViewTypeFromState(currentState);
        // Pause is pushed before OnViewChanged fires, so listeners entering pause already see it
        // in ownedViews.
        if (currentState == GameController.gameState.pauseMenu)
        {
            AddView(UIViewType.Pause);
        }
        if (OnViewChanged != null)
        {
            OnViewChanged(getViewTypeFromState(oldState), getViewTypeFromState(currentState));
        }
        // Pause is removed only after OnViewChanged fires, so listeners leaving pause still see it
        // in ownedViews.
        if (oldState == GameController.gameState.pauseMenu)
        {
            RemoveView(UIViewType.Pause);
        }
        if (currentState == GameController.gameState.askForContinue)
        {
            updateContinueInfo();
        }
        // Offers and corner-mode availability are rechecked only in the IAP, store, start-menu and
        // character-store states, using the same rule as Start.
        if(currentState == GameController.gameState.IAP || currentState == GameController.gameState.store || currentState == GameController.gameState.startMenu || currentState == GameController.gameState.characterStore)
        {
            changeProperty(UIPropertyType.bool_HasMunerisOffers, MunerisController.GetInstance() != null && MunerisController.GetInstance().HasOffers());

            changeProperty(UIPropertyType.bool_isCornerModeEnabled, MunerisController.GetInstance() != null && MunerisController.GetInstance().IsCornerModeEnabled() && (PlayerData.hasCornerRunCredit || (!PlayerData.hasCornerRunCredit && (HeyzapController.HasCornerVideo() || MunerisController.GetInstance().HasCornerVideo()))));
        }

        // Refreshed on every state change, whatever the states involved.
        changeProperty(UIPropertyType.bool_RestartingGame, GameController.GetInstance().isRestartingGame);
    }
    /// <summary>
    /// Maps each game state to the view shown for it; for example, playing gives InGame and
    /// resumeCountDown gives Resume, while opening and any state not listed give None.
    /// </summary>
    UIViewType getViewTypeFromState(GameController.gameState state)
    {
        switch (state)
        {
            case GameController.gameState.askForContinue:
                return UIViewType.Continue;
            case GameController.gameState.characterStore:
                return UIViewType.CharacterStore;
            case GameController.gameState.dailyBonus:
                return UIViewType.DailyBonus;
            case GameController.gameState.facebookList:
                return UIViewType.Facebook;
            case GameController.gameState.gameOver:
                return UIViewType.GameOver;
            case GameController.gameState.IAP:
                return UIViewType.IAP;
            case GameController.gameState.leaderboard:
                return UIViewType.Leaderboard;
            case GameController.gameState.missionReport:
                return UIViewType.MissionReport;
            case GameController.gameState.missions:
                return UIViewType.Mission;
            case GameController.gameState.notEnoughCoins:
                return UIViewType.NotEnoughCoins;
            case GameController.gameState.opening:
                return UIViewType.None;
            case GameController.gameState.options:
                return UIViewType.Options;
            case GameController.gameState.featurePage:
                return UIViewType.FeaturePage;
            case GameController.gameState.pauseMenu:
                return UIViewType.Pause;
            case GameController.gameState.playing:
                return UIViewType.InGame;
            case GameController.gameState.startMenu:
                return UIViewType.Title;
            case GameController.gameState.stats:
                return UIViewType.Stats;
            case GameController.gameState.store:
                return UIViewType.Store;
            case GameController.gameState.resumeCountDown:
                return UIViewType.Resume;
            case GameController.gameState.notEnoughGems:
                return UIViewType.NotEnoughGems;
            case GameController.gameState.changeTheme:
                return UIViewType.ChangeTheme;
            default:
                return UIViewType.None;
        }
    }
    /// <summary>
    /// The argument is not used; the label is rebuilt from GameController's currentMultiplier, so 3
    /// gives "x3".
    /// </summary>
    void HandleGameControllerOnAchievedMissionsChanged (int obj)
    {
        changeProperty(UIPropertyType.string_Multiplier, "x" + GameController.GetInstance().currentMultiplier);
    }
    void HandleGameControllerOnResurrectVisible (bool obj)
    {
        changeProperty(UIPropertyType.bool_ResurrectButton, obj);
    }
    void HandleGameControllerOnAhead2500Visible (bool obj)
    {
        changeProperty(UIPropertyType.bool_Boost2500Button, obj);
    }
    void HandleGameControllerOnAhead1000Visible (bool obj)
    {
        changeProperty(UIPropertyType.bool_Boost1000Button, obj);
    }
    /// <summary>
    /// Negative health is shown as zero, so -2.5 becomes "0", while 3.5 stays "3.5".
    /// </summary>
    void HandleGameControllerOnHealthBootsChanged (float obj)
    {
        changeProperty(UIPropertyType.string_HealthBoots, (obj >= 0f ? obj : 0f).ToString());
    }
    void HandleGameControllerOnHealthShieldChanged (float obj)
    {
        changeProperty(UIPropertyType.string_HealthShield, (obj >= 0f ? obj : 0f).ToString());
    }
    void HandleGameControllerOnHealthHelmChanged (float obj)
    {
        changeProperty(UIPropertyType.string_HealthHelm, (obj >= 0f ? obj : 0f).ToString());
    }
    void HandleGameControllerOnDistanceChanged (int obj)
    {
        changeProperty(UIPropertyType.int_Distance, obj);
    }
    /// <summary>
    /// Lights stars by level: 0 lights none, 1 lights top, 2 lights top and centre, and 3 or more
    /// lights all three.
    /// </summary>
    void HandleGameControllerOnStarSegmentLevelChanged (int obj)
    {
        changeProperty(UIPropertyType.bool_StarTop, obj > 0);
        changeProperty(UIPropertyType.bool_StarCentre, obj > 1);
        changeProperty(UIPropertyType.bool_StarBottom, obj > 2);
    }
    void HandleGameControllerOnNewHighscore (int obj)
    {
        // The top score is padded to four digits, as Start stores it.
        changeProperty(UIPropertyType.string_TopScore, obj.ToString("D4"));
        changeProperty(UIPropertyType.int_TopScore, obj);
    }
    /// <summary>
    /// Keeps the eight-digit display string and the raw number in step.
    /// </summary>
    void HandleGameControllerOnScoreChanged (int obj)
    {
        changeProperty(UIPropertyType.string_Score, obj.ToString("D8"));
        changeProperty(UIPropertyType.int_Score, obj);
    }
    void HandleGameControllerOnCoinsChanged (int obj)
    {
        changeProperty(UIPropertyType.string_Coins, obj.ToString("D4"));
    }
    /// <summary>
    /// Converted so the stored value matches the float_ key, just as Start seeds it with 0f.
    /// </summary>
    void HandleGameControllerOnCoinsToNextStarSegmentChanged (int obj)
    {
        changeProperty(UIPropertyType.float_CoinsToNextStarSegment, (float)obj);
    }
    void HandleGameControllerOnComboBonusRequirementChanged (float obj)
    {
        changeProperty(UIPropertyType.float_CoinComboBonusRequirement, obj);
    }
    /// <summary>
    /// Called from OnDestroy. The events are static, so without these removals they would keep
    /// calling into the destroyed component. Each line mirrors one in addListeners.
    /// </summary>
    void removeListeners()
    {
        GameController.OnComboBonusRequirementChanged -= HandleGameControllerOnComboBonusRequirementChanged;
        GameController.OnCoinsToNextStarSegmentChanged -= HandleGameControllerOnCoinsToNextStarSegmentChanged;
        GameController.OnCoinsChanged -= HandleGameControllerOnCoinsChanged;
        GameController.OnScoreChanged -= HandleGameControllerOnScoreChanged;
        GameController.OnNewHighscore -= HandleGameControllerOnNewHighscore;
        GameController.OnAchievedMissionsChanged -= HandleGameControllerOnAchievedMissionsChanged;
        GameController.OnDistanceChanged -= HandleGameControllerOnDistanceChanged;

        GameController.OnHealthHelmChanged -= HandleGameControllerOnHealthHelmChanged;
        GameController.OnHealthShieldChanged -= HandleGameControllerOnHealthShieldChanged;
        GameController.OnHealthBootsChanged -= HandleGameControllerOnHealthBootsChanged;

        GameController.OnAhead1000Visible -= HandleGameControllerOnAhead1000Visible;
        GameController.OnAhead2500Visible -= HandleGameControllerOnAhead2500Visible;
        GameController.OnResurrectVisible -= HandleGameControllerOnResurrectVisible;

        GameController.OnStarSegmentLevelChanged -= HandleGameControllerOnStarSegmentLevelChanged;
        GameController.OnGameStateChanged -= HandleGameControllerOnGameStateChanged;

        PurchaseController.OnPurchaseLoading -= onPurchaseLoading;
        PurchaseController.OnPurchaseFinished -= onPurchaseFinished;
        PurchaseController.OnPurchaseCancelled -= onPurchaseCancelled;
        PurchaseController.OnPurchaseFailed -= onPurchaseFailed;

        PlayerData.OnCurrencyChanged -= _onCurrencyChanged;
        PlayerData.OnGemChanged -= _onGemChanged;
        PlayerData.OnUtilsAhead1000Changed -= _onUtilsAhead1000Changed;
        PlayerData.OnUtilsAhead2500Changed -= _onUtilsAhead2500Changed;
        PlayerData.OnUtilsResurrectChanged -= _onUtilsResurrectChanged;
        PlayerData.OnEnergyChanged -= _onEnergyChanged;
        GameController.OnStaminaChanged -= _onStaminaChanged;
        GlobalSettings.StaminaPerGameChanged -= _onStaminaPerGameChanged;
    }
    /// <summary>
    /// First write wins: for a key already present, the method only logs a warning and drops the
    /// new value. A new key is broadcast at once and always gets a watch entry holding its value as
    /// text.
    /// </summary>
    void addProperty(UIPropertyType property, object obj)
    {
        if (_dict_properties.ContainsKey(property))
        {
            Debug.LogWarning("MenuController already has property: " + property.ToString());
            return;
        }
        _dict_properties.Add(property, obj);
        if (OnPropertyChanged != null)
        {
            OnPropertyChanged(property, obj);
        }
        UIPropertyWatch watch = new UIPropertyWatch();
        watch.name = property.ToString();
        watch.value = obj.ToString();
        list_watch_properties.Add(watch);
    }
    /// <summary>
    /// Upserts the value and broadcasts it. For a missing key, addProperty has already stored and
    /// broadcast it, so listeners receive the same value twice in that case.
    /// </summary>
    void changeProperty(UIPropertyType property, object obj)
    {
        if (!_dict_properties.ContainsKey(property))
        {
            addProperty(property, obj);
        }
        _dict_properties[property] = obj;
        if (OnPropertyChanged != null)
        {
            OnPropertyChanged(property, obj);
        }
        if (watchProperties)
        {
            // Matches watch entries by name and updates only the first match; an entry exists for
            // every key added through addProperty.
            foreach (UIPropertyWatch watch in list_watch_properties)
            {
                if (watch.name.ToString() == property.ToString())
                {
                    watch.value = obj.ToString();
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Returns false, without raising OnViewAdded, when the view is already open. The purchase
    /// handlers use this result to tell whether their own call changed anything.
    /// </summary>
    public bool AddView(UIViewType type)
    {
        if (ownedViews.Contains(type))
        {
            return false;
        }
        ownedViews.Add(type);
        if (OnViewAdded != null)
        {
            OnViewAdded(type);
        }
        return true;
    }
    /// <summary>
    /// Returns false, without raising OnViewRemoved, when the view is not open. Otherwise it
    /// removes the view from wherever it sits in the list, not only from the top.
    /// </summary>
    public bool RemoveView(UIViewType type)
    {
        if (!ownedViews.Contains(type))
        {
            return false;
        }
        ownedViews.Remove(type);
        if (OnViewRemoved != null)
        {
            OnViewRemoved(type);
        }
        return true;
    }
    public bool ContainsView(UIViewType type)
    {
        return ownedViews.Contains(type);
    }
    /// <summary>
    /// True while either the small or the big yes/cancel dialog object is active.
    /// </summary>
    public static bool isShowingYesCancelDialog
    {
        get
        {
            return _instance.ui_YESCANCEL.gameObject.activeSelf || _instance.ui_YESCANCEL_big.gameObject.activeSelf;
        }
    }
    /// <summary>
    /// Returns the most recently added view that is still open, or None when the list is empty.
    /// </summary>
    public UIViewType GetTopView()
    {
        if (ownedViews.Count > 0)
        {
            return ownedViews[ownedViews.Count - 1];
        }
        return UIViewType.None;
    }
    /// <summary>
    /// Removes the top view and raises OnViewRemoved; it does nothing on an empty list, and it
    /// leaves currentView unchanged.
    /// </summary>
    public void PopView()
    {
        if (ownedViews.Count > 0)
        {
            UIViewType type = ownedViews[ownedViews.Count - 1];
            ownedViews.RemoveAt(ownedViews.Count - 1);
            if (OnViewRemoved != null)
            {
                OnViewRemoved(type);
            }
        }
    }
    void enablePopUP(bool b)
    {
        ui_POPUP.SetActive(b);
    }
    /// <summary>
    /// The label text is set before the popup is activated.
    /// </summary>
    public static void ShowPopUP(string str)
    {
        _instance.uiLable_PopUp.text = str;
        _instance._isPopUp = true;
        _instance.enablePopUP(true);
    }
    public static void ClosePopUp()
    {
        _instance._isPopUp = false;
        _instance.enablePopUP(false);
    }
    public static void ShowUpdatePopUp()
    {
        _instance.ui_UPDATE.SetActive(true);
    }
    /// <summary>
    /// Refreshes everything the continue prompt shows: the price as text and as a number, whether a
    /// continue is possible, the IAP button handoff when it is not, and the button tint. Runs when
    /// the state becomes askForContinue and on coin or gem changes during it.
    /// </summary>
    public void updateContinueInfo()
    {
        changeProperty(UIPropertyType.string_ContinuePrice, GameController.GetInstance().getContinuePrice().ToString());
        changeProperty(UIPropertyType.int_ContinuePrice, GameController.GetInstance().getContinuePrice());

        bool hasContinues = GameController.GetInstance().canContinue();
        changeProperty(UIPropertyType.bool_HasContinues, hasContinues);

        if (!hasContinues && iapBtn != null)
        {
            GameController.GetInstance().setContinueIAPBtn(iapBtn);
        }

        uiss_continueBtn.color = hasContinues ? color_avaliable : color_unavaliable;
    }
    
    /// <summary>
    /// The yes button sends callback by name to caller's GameObject. Cancel is always routed to
    /// this object's _onYesNoDialogCancel, which hides both dialogs. The texts are filled after
    /// activation.
    /// </summary>
    public static void showYesCancelDialog (GameObject caller, string callback, string desc, string yes, string cancel)
    {
        _instance.ui_YESCANCEL.yesButton.eventReceiver = caller;
        _instance.ui_YESCANCEL.yesButton.callWhenFinished = callback;
        _instance.ui_YESCANCEL.cancelButton.eventReceiver = _instance.gameObject;
        _instance.ui_YESCANCEL.cancelButton.callWhenFinished = "_onYesNoDialogCancel";
        _instance.ui_YESCANCEL.gameObject.SetActive(true);
        _instance.ui_YESCANCEL.uiLabel_YesCancel_desc.text = desc;
        _instance.ui_YESCANCEL.uiLabel_Yes.text = yes;
        _instance.ui_YESCANCEL.uiLabel_No.text = cancel;
    }

    /// <summary>
    /// Same wiring as showYesCancelDialog, but on the big dialog, with four description labels
    /// instead of one.
    /// </summary>
    public static void showCornerDialog (GameObject caller, string callback, string desc1, string desc2, string desc3, string desc4, string yes, string cancel)
    {
        _instance.ui_YESCANCEL_big.yesButton.eventReceiver = caller;
        _instance.ui_YESCANCEL_big.yesButton.callWhenFinished = callback;
        _instance.ui_YESCANCEL_big.cancelButton.eventReceiver = _instance.gameObject;
        _instance.ui_YESCANCEL_big.cancelButton.callWhenFinished = "_onYesNoDialogCancel";
        _instance.ui_YESCANCEL_big.gameObject.SetActive(true);
        _instance.ui_Corner_desc1.text = desc1;
        _instance.ui_Corner_desc2.text = desc2;
        _instance.ui_Corner_desc3.text = desc3;
        _instance.ui_Corner_desc4.text = desc4;
        _instance.ui_YESCANCEL_big.uiLabel_Yes.text = yes;
        _instance.ui_YESCANCEL_big.uiLabel_No.text = cancel;

    }
    /// <summary>
    /// Hides both dialogs, whichever is open; the instance method below does the same and is the
    /// one the cancel buttons name.
    /// </summary>
    public static void onYesNoDialogCancel ()
    {
        _instance.ui_YESCANCEL.gameObject.SetActive(false);
        _instance.ui_YESCANCEL_big.gameObject.SetActive(false);
    }
    public void _onYesNoDialogCancel ()
    {
        _instance.ui_YESCANCEL.gameObject.SetActive(false);
        _instance.ui_YESCANCEL_big.gameObject.SetActive(false);
    }

    /// <summary>
    /// blockBackBtn is set only when this call actually added StoreLoading, so a repeated loading
    /// event changes nothing.
    /// </summary>
    void onPurchaseLoading()
    {
        if(AddView(UIViewType.StoreLoading))
        {
            GameController.GetInstance().blockBackBtn = true;
        }
    }
    /// <summary>
    /// Unblocks the back button only if StoreLoading was open. It then closes any not-enough-coins
    /// or not-enough-gems view, whether or not one was open.
    /// </summary>
    void onPurchaseFinished()
    {
        if (RemoveView(UIViewType.StoreLoading))
        {
            GameController.GetInstance().blockBackBtn = false;
        }
        RemoveView(UIViewType.NotEnoughCoins);
        RemoveView(UIViewType.NotEnoughGems);
    }
    /// <summary>
    /// Like onPurchaseFinished, but it leaves the not-enough-coins and not-enough-gems views open.
    /// </summary>
    void onPurchaseFailed()
    {
        if (RemoveView(UIViewType.StoreLoading))
        {
            GameController.GetInstance().blockBackBtn = false;
        }
    }

    /// <summary>
    /// Same handling as a failed purchase.
    /// </summary>
    void onPurchaseCancelled()
    {
        if (RemoveView(UIViewType.StoreLoading))
        {
            GameController.GetInstance().blockBackBtn = false;
        }
    }
#region console commands
    /// <summary>
    /// The property chosen by c_prop for c_val to write; invalid means none has been chosen.
    /// </summary>
    private UIPropertyType c_type = UIPropertyType.invalid;
    /// <summary>
    /// The name must match an enum member exactly, case included: "int_Score" works, "int_score"
    /// does not. Anything else resets the selection to invalid.
    /// </summary>
    public void c_prop(string type)
    {
        if (Enum.IsDefined(typeof(UIPropertyType), type))
        {
            c_type = (UIPropertyType)Enum.Parse(typeof(UIPropertyType), type, false);
            LogController.Log("set c_type to " + c_type);
        }
        else
        {
            c_type = UIPropertyType.invalid;
            LogController.Log("name not defined for UIPropertyType");
        }
    }
    /// <summary>
    /// Passes obj through unconverted, so its type must fit the key; UIEnable, for example, logs an
    /// error and ignores a non-bool value.
    /// </summary>
    public void c_val(object obj)
    {
        if(c_type != UIPropertyType.invalid)
        {
            LogController.Log("change property " + c_type + " to " + obj.ToString());
            changeProperty(c_type, obj);
        }
        else
        {
            LogController.Log("property invalid, set using c_prop");
        }
    }
    /// <summary>
    /// Parses an exact view name and logs whether AddView opened the view or it was already open.
    /// </summary>
    public void c_addView(string view)
    {
        if(Enum.IsDefined(typeof(UIViewType), view))
        {
            if(AddView((UIViewType)Enum.Parse(typeof(UIViewType), view, false)))
            {
                LogController.Log("adding view: " + view);
            }
            else
            {
                LogController.Log("view already owned");
            }
        }
        else
        {
            LogController.Log("name not defined for UIViewType");
        }
    }
    /// <summary>
    /// Counterpart of c_addView, logging whether the view was open.
    /// </summary>
    public void c_removeView(string view)
    {
        if (Enum.IsDefined(typeof(UIViewType), view))
        {
            if (RemoveView((UIViewType)Enum.Parse(typeof(UIViewType), view, false)))
            {
                LogController.Log("removing view: " + view);
            }
            else
            {
                LogController.Log("view not owned");
            }
        }
        else
        {
            LogController.Log("name not defined for UIViewType");
        }
    }
#endregion
}
