/*
 * Runs the stamp collection page and the chest reward. Entering the DailyBonus view resets the
 * page. When the stamp time is due, a stamp is added, and the third stamp starts a tween chain:
 * coinThree, coinTwo and coinOneFinishTweening each hide the next stamp, and the last opens the
 * chest. The open-button event goes straight to the chest. When the chest finishes, the reward is
 * rolled from one of three weighted coin tables, paid into player data, shown, and announced
 * through OnFinishGetBonusGift.
 */
using System.Collections;
using UnityEngine;

public class DailyBonusController : MonoBehaviour
{
    /// <summary>
    /// Stamp views in collection order. The bonus chain indexes 0 to 2 directly, so at least three
    /// are needed.
    /// </summary>
    public DialogInfo[] dialogInfo_Stamp = null;

    public UISprite uis_bonusIcon;
    public UIButtonTween uibt_Treasure;
    public UISlicedSprite uiss_Treasure;
    /// <summary>
    /// Guards the stamp-chain handlers; it is set by getBonusAnimation and cleared by resetAll.
    /// </summary>
    private bool _isPlayingGetBonusAnimation = false;
    /// <summary>
    /// treasureFinishAnimation pays out only while this is true.
    /// </summary>
    public bool gettingBonus = false;
    public ParticleSystem ps_smoke = null;
    public string[] bonusGiftIconName;
    public UILabel uiLabel_IncreaseItem = null;
    public GameObject theCoin = null;
    public UIButtonTween uibt_IncreaseItem;
    public UIButtonTween uibt_GiftIcon;
    public GameObject go_GiftIcon;

    /// <summary>
    /// Raised one second after the coin label tween reports that it has finished.
    /// </summary>
    public static System.Action OnFinishGetBonusGift;
    
    public static DailyBonusController instance;

    public GameObject dailyVideoSet;
    public GameObject luckyDrawSet;

    public GameObject go_confirmButton;
    public GameObject go_describeLabel;

    public TweenScale chestTween;

    public AudioSource treasureAudio;

    /// <summary>
    /// Amounts are paired by index with the chances on the next line. The three pairs are tiers 0,
    /// 1 and 2 of GetBonusCoin(int), and each chance table adds up to 1.00.
    /// </summary>
    public int[] bonusCoins = new int[] {500, 1050, 2000 ,3000,3500,4000,4500,5000,5500,6000, 12000,18000};
    public float[] bonusCoinChances = new float[]{0.03f,0.04f,0.15f,0.15f,0.13f,0.12f, 0.11f, 0.09f, 0.07f, 0.05f,0.04f,0.02f};

    public int[] bonusCoins2 = new int[] {500, 1050, 2000 ,3000,3500,4000,4500,5000,5500,6000, 12000,18000};
    public float[] bonusCoinChances2 = new float[] {0.03f,0.04f,0.15f,0.15f,0.13f,0.12f, 0.11f, 0.09f, 0.07f, 0.05f,0.04f,0.02f};

    public int[] bonusCoins3 = new int[] {500, 1050, 2000 ,3000,3500,4000,4500,5000,5500,6000, 12000,18000};
    public float[] bonusCoinChances3 = new float[] {0.03f,0.04f,0.15f,0.15f,0.13f,0.12f, 0.11f, 0.09f, 0.07f, 0.05f,0.04f,0.02f};

    private int currentBonusCoin = 0;

    /// <summary>
    /// Starting at 10 puts draws made before any watched video in tier 2.
    /// </summary>
    private int luckyDrawCount = 10;

    private void Awake()
    {
        instance = this;
        addListeners();
    }

    private void OnDestroy()
    {
        removeListeners();
    }

    private void Start()
    {
    }

    /// <summary>
    /// Re-applies a fixed local position and scale to the label every frame.
    /// </summary>
    private void Update()
    {
        uiLabel_IncreaseItem.transform.localPosition = new Vector3(-28,-200,-10);
        uiLabel_IncreaseItem.transform.localScale = new Vector3(48,48,1);
    }
  
    private void OnApplicationPause(bool b)
    {
    }

    #region Add/Remove Listener + Handler
    private void addListeners()
    {
        MenuController.OnViewChanged += tryInitDailyBonusPage;
        GameController.OnDailyBonusOpenButtonPressed += OnDailyBonusOpenButtonPressed;
    }

    /// <summary>
    /// Skips the stamp chain. gettingBonus must be set before the chest tween ends, or
    /// treasureFinishAnimation will not pay out.
    /// </summary>
    private void OnDailyBonusOpenButtonPressed()
    {
        chestTween.enabled = false;
        chestTween.Reset();
        gettingBonus = true;
        go_confirmButton.SetActive(false);
        treasureAnimation();
    }

    private void removeListeners()
    {
        MenuController.OnViewChanged -= tryInitDailyBonusPage;
        GameController.OnDailyBonusOpenButtonPressed -= OnDailyBonusOpenButtonPressed;
    }
    #endregion

    #region Method

    /// <summary>
    /// Runs on every view change, and resets only when the new view is the daily bonus page.
    /// </summary>
    private void tryInitDailyBonusPage(UIViewType lastType, UIViewType thisType)
    {
        if (thisType != UIViewType.DailyBonus)
            return;
        resetAll();
    }

    public void initDailyBonusPage()
    {
        int _numCollectedStamp = PlayerData.numCollectedStamp;
		for (int i = 0; i < dialogInfo_Stamp.Length; i++)
        {
            // The first numCollectedStamp stamps are shown; for example, 2 shows indices 0 and 1
            // and hides the rest.
            dialogInfo_Stamp[i].gameObject.SetActiveRecursively(i < _numCollectedStamp);
        }

        uiLabel_IncreaseItem.enabled = false;
        theCoin.SetActive(false);
        go_GiftIcon.SetActive(false);
        uiss_Treasure.color = new Color(1f, 1f, 1f, 1f);
    }

    public void SetPageType(bool isDailyVideo)
    {
        dailyVideoSet.SetActive(isDailyVideo);
        luckyDrawSet.SetActive(!isDailyVideo);
    }


    /// <summary>
    /// An empty stamp time is first set to now. The bonus starts only if the stored time is earlier
    /// than the time manager's clock and a LastTutorial preference exists.
    /// </summary>
    private void checkGetStamp()
    {
        if (PlayerData.nextCollectStampTime == string.Empty)
        {
            PlayerData.nextCollectStampTime = System.DateTime.Now.ToString();
        }
        float _seconds = ((float)(System.DateTime.Parse(PlayerData.nextCollectStampTime) - TimeManager.GetCurrentDateTime()).TotalSeconds);

        if (_seconds < 0 && PlayerPrefs.HasKey("LastTutorial"))
            StartCoroutine(getDailyBonus());
    }

    /// <summary>
    /// Uses the same due-time test as checkGetStamp, but adds a stamp, only while the daily bonus
    /// view is current, and with no tutorial condition.
    /// </summary>
    private void finishedUIMoveIn()
    {
        if (MenuController.GetInstance().currentView != UIViewType.DailyBonus)
            return;
        if (PlayerData.nextCollectStampTime == string.Empty)
        {
            PlayerData.nextCollectStampTime = System.DateTime.Now.ToString();
        }
        float _seconds = ((float)(System.DateTime.Parse(PlayerData.nextCollectStampTime) - TimeManager.GetCurrentDateTime()).TotalSeconds);
        if (_seconds < 0)
            addStamp();
    }

    /// <summary>
    /// After half a second, switches to the daily video layout and raises the DailyBonus GUI event.
    /// </summary>
    IEnumerator getDailyBonus()
    {
        yield return new WaitForSeconds(0.5f);
        SetPageType(true);
        GameController.GetInstance().guiEvent(GuiEvents.GuiEventType.DailyBonus);
    }

    void addStamp()
    {
        // Counts the stamp, shows it, and pushes the next stamp time a day (86400 seconds) ahead of
        // the time manager's clock; the third stamp starts the collection bonus.
        PlayerData.numCollectedStamp++;
        PlayerData.nextCollectStampTime = TimeManager.GetTargetDateTime(86400).ToString();
        initDailyBonusPage();
        checkBonus();
    }

    /// <summary>
    /// Only a count of exactly three starts the bonus. resetAll sets three or more back to zero on
    /// the next entry to the view.
    /// </summary>
    private void checkBonus()
    {
        if ( PlayerData.numCollectedStamp == 3 )
        {
            FlurryController.LogEvent("Stamp Collection - Completed a Collection");
            gettingBonus = true;
            StartCoroutine("getBonusAnimation"); 
        }
    }

    IEnumerator getBonusAnimation()
    {
        yield return new WaitForSeconds(1f);
        _isPlayingGetBonusAnimation = true; // !!! << This must be set to false at other part
        // Hidden with EaseIn; coinThreeFinishTweening sets the method back to BounceIn.
        dialogInfo_Stamp[2].GetComponent<TweenScale>().method = UITweener.Method.EaseIn;
        dialogInfo_Stamp[2].uib_Hide.Play(true);
    }

    /// <summary>
    /// A chain step that does nothing unless the bonus animation is running, so the stamp tween
    /// finishing at other times is ignored.
    /// </summary>
    public void coinThreeFinishTweening()
    {
        if (!_isPlayingGetBonusAnimation) return;

        dialogInfo_Stamp[2].GetComponent<TweenScale>().method = UITweener.Method.BounceIn;

        dialogInfo_Stamp[1].GetComponent<TweenScale>().method = UITweener.Method.EaseIn;
        dialogInfo_Stamp[2].gameObject.SetActiveRecursively(false);
        dialogInfo_Stamp[1].uib_Hide.Play(true);

    }

    public void coinTwoFinishTweening()
    {
        if (!_isPlayingGetBonusAnimation) return;

        dialogInfo_Stamp[1].GetComponent<TweenScale>().method = UITweener.Method.BounceIn;

        dialogInfo_Stamp[0].GetComponent<TweenScale>().method = UITweener.Method.EaseIn;
        dialogInfo_Stamp[1].gameObject.SetActiveRecursively(false);
        dialogInfo_Stamp[0].uib_Hide.Play(true);
    }

    public void coinOneFinishTweening()
    {
        if (!_isPlayingGetBonusAnimation) return;

        dialogInfo_Stamp[0].GetComponent<TweenScale>().method = UITweener.Method.BounceIn;

        dialogInfo_Stamp[0].gameObject.SetActiveRecursively(false);
        treasureAnimation();
    }

    private void treasureAnimation()
    {
        uibt_Treasure.Play(true);
    }

    /// <summary>
    /// Rolls and pays only while gettingBonus is set.
    /// </summary>
    public void treasureFinishAnimation()
    {
        if (!gettingBonus) return;
        StartCoroutine("treasureParticle"); 
    }

    /// <summary>
    /// Smoke is emitted for a quarter second while genBonus pays the coins. The amount label
    /// appears one second later in getBonusGift.
    /// </summary>
    IEnumerator treasureParticle()
    {
        ps_smoke.emissionRate = 40;
        genBonus();
        yield return new WaitForSeconds(0.25f);
        ps_smoke.emissionRate = 0;
        uibt_Treasure.gameObject.transform.localScale = new Vector3(1, 1, 1);
        yield return new WaitForSeconds(1f);
        getBonusGift();
    }

    private void getBonusGift()
    {
        uiLabel_IncreaseItem.enabled = true;
        uiLabel_IncreaseItem.text = "+" + currentBonusCoin.ToString();
        uibt_IncreaseItem.Play(true);
        theCoin.SetActive(true);
    }

    /// <summary>
    /// Starts the one-second wait before OnFinishGetBonusGift fires.
    /// </summary>
    public void getBonusGiftTweeningFinish()
    {
        StartCoroutine("finishGetBonusProcess");
    }

    IEnumerator finishGetBonusProcess()
    {
        yield return new WaitForSeconds(1f);
        if (OnFinishGetBonusGift != null) OnFinishGetBonusGift();
    }
    #endregion

    private void genBonus()
    {
        DailyRewardMapping[] _availableGift = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().dailyRewardMappings;
        int randomIndex = Random.Range(0, _availableGift.Length);
        string iconName = string.Empty;

        // A watched video resets the counter to 0; otherwise it counts up.
        if (MunerisCallback.watchedVideoAd)
        {
            luckyDrawCount = 0; 
            MunerisCallback.watchedVideoAd = false;
        }
        else
        {
            luckyDrawCount++;
        }

        // The tier is capped at 2. After a video the draw uses tier 0, the next draw without one
        // uses tier 1, and later draws use tier 2.
        int currentTier = luckyDrawCount > 2 ? 2 : luckyDrawCount;

        currentBonusCoin = GetBonusCoin(currentTier);

        // The reward goes into both spendable currency and the running coin total.
        PlayerData.currency += currentBonusCoin;
        PlayerData.totalCoins += currentBonusCoin;

        
        Hashtable eventParams = new Hashtable ();
        eventParams.Add("reward", currentBonusCoin.ToString ());
        Muneris.AppEvent.AppEvents.Report ("luckydraw", eventParams);

        go_GiftIcon.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        go_GiftIcon.SetActiveRecursively(true);
        uibt_GiftIcon.Play(true);
    }

    private void resetAll()
    {
        // A completed collection starts again; stamps short of three are kept.
        if (PlayerData.numCollectedStamp >= 3)
            PlayerData.numCollectedStamp = 0;
        _isPlayingGetBonusAnimation = false;
        uiLabel_IncreaseItem.text = string.Empty;
        theCoin.SetActive(false);
        gettingBonus = false;
        uiLabel_IncreaseItem.color = new Color(1f, 1f, 1f, 0f);
        go_confirmButton.SetActive(true);
        initDailyBonusPage();
        chestTween.enabled = true;
    }

    /// <summary>
    /// Weighted pick: adds up the chances until the random value falls below the running sum. With
    /// random .30 the sums .03, .07, .22 and .37 stop at index 3, giving 3000. If the sums never
    /// pass the value, the last amount is used.
    /// </summary>
    private int GetBonusCoin()
    {
        float random = Random.value;

        int count = 0;

        float cumulateDivider = 0f;

        for(; count < bonusCoinChances.Length; count ++)
        {
            cumulateDivider += bonusCoinChances[count];
            if(random < cumulateDivider)
                break;          
        }
        if (count >= bonusCoins.Length)
            count = bonusCoins.Length - 1;
        Debug.Log("Random Coin: " + count);

        return bonusCoins[count];
    }

    /// <summary>
    /// Same weighted pick on the chosen tier's tables. genBonus passes only 0, 1 or 2.
    /// </summary>
    private int GetBonusCoin(int tier)
    {
        Debug.Log("GetBonusCoin " + tier);
        float[] chances = null;
        int[] coins = null;
        switch(tier)
        {
            case 0:
                chances = bonusCoinChances;
                coins = bonusCoins;
                break;
            case 1:
                chances = bonusCoinChances2;
                coins = bonusCoins2;
                break;
            case 2:
                chances = bonusCoinChances3;
                coins = bonusCoins3;
                break;
        }

        float random = Random.value;
        int count = 0;
        float cumulateDivider = 0f;

        for(; count < chances.Length; count ++)
        {
            cumulateDivider += chances[count];
            if(random < cumulateDivider)
                break;          
        }
        if (count >= coins.Length)
            count = coins.Length - 1;

        Debug.Log ("Tier: " + tier + "Random Coin: " + count);
        return coins[count];
    }
    /// <summary>
    /// Editor context-menu helper: clears the stamp time and sets two stamps, so one more stamp
    /// completes a collection.
    /// </summary>
    [ContextMenu("Test Get")]
    void d_testStamp()
    {
        PlayerData.nextCollectStampTime = string.Empty;
        PlayerData.numCollectedStamp = 2;
    }

    /// <summary>
    /// Entry point used by the debug button.
    /// </summary>
    public void d_checkGetStamp()
    {
        checkGetStamp();
    }
}
