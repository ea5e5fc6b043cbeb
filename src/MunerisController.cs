/*
 * Connects the game to the Muneris SDK through one component that persists across scenes. It
 * reports app events for offers, support, videos, featured content and coin purchases, reads cargo
 * values that turn ads and corner mode on, and checks takeover availability. Game-state changes
 * and UI transitions reach it through static events it subscribes to in Awake. A state change may
 * report a promo or featured event and puts queued reports on hold. A finished UI transition lifts
 * the hold and starts the coroutine that drains the queues, while pause and quit drain them at
 * once without waiting.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Muneris;
using Muneris.Takeover;
using Muneris.VirtualStore;

public class MunerisController : MonoBehaviour {
	
	public static Action OnPurchaseBegan;
	public static Action OnPurchaseFinished;
	
	static MunerisController _instance;
	/// <summary>
	/// Cleared in OnApplicationPause when the app goes into pause.
	/// </summary>
	public bool isShowingAD = false;
	MunerisCallback _callback;
	/// <summary>
	/// Gates the Show methods and RequestPurchase, which report nothing while it is false; they
	/// read it through GetInstance rather than this.
	/// </summary>
	public bool enabled = true;
	/// <summary>
	/// showPromo turns promos on; promoFrequency sets how many qualifying state changes pass per
	/// promo report and must be nonzero, as the modulo in AttemptShowPromo would throw.
	/// </summary>
	public bool showPromo;
	public int promoFrequency = 3;
	int promoCount = 0;
	
	/// <summary>
	/// Plain event names waiting for reportEvents; drained from the end, so the newest goes out
	/// first.
	/// </summary>
	ArrayList appEvents = new ArrayList();
	/// <summary>
	/// AppEventParams entries (name plus Hashtable), sent only after appEvents is empty.
	/// </summary>
	ArrayList appEventParams = new ArrayList();
	
	public int cornerRunCoinMagnifier;
	public int cornerRunCreditHour;
	public bool isNextButtonHeyzap;
	
	/// <summary>
	/// The three key lists line up by position: the i-th has_ads flag turns on the i-th image and
	/// link entries.
	/// </summary>
	readonly List<string> HasAdsCargos = new List<string>{"has_ads", "has_ads2", "has_ads3","has_ads4"};
    readonly List<string> AdsImageCargos = new List<string>{"ads_image_url", "ads_image_url2", "ads_image_url3", "ads_image_url4"};
	readonly List<string> AdsUrlLinkCargos = new List<string>{"ads_link_url", "ads_link_url2", "ads_link_url3", "ads_link_url4"};

	/// <summary>
	/// The hold is set on each game-state change and cleared when a UI transition finishes;
	/// reportEventsWaitFrames is false only during a pause or quit flush and makes reportEvents
	/// skip every wait; reportEventsRunning stops a second run from draining the same queues.
	/// </summary>
	private bool reportEventsOnHold = true;
	private bool reportEventsWaitFrames = true;
	private bool reportEventsRunning;
	/// <summary>
	/// Last state from OnGameStateChanged; reportEvents holds sends back while it is one of the
	/// busy states.
	/// </summary>
	GameController.gameState currentGameState;
	/// <summary>
	/// Counter seeded from PlayerData.totalGames on game init, raised on entering missions or
	/// stats, or on returning to the start menu from pause or game over.
	/// </summary>
	int sf;
	
	/// <summary>
	/// Logs an error but still returns null if no instance has run Awake yet.
	/// </summary>
	public static MunerisController GetInstance() {
		if(_instance == null) {
			Debug.LogError("MunerisController not yet initialized");
		}
		return _instance;
	}
	
	void Awake() {
		// A second copy destroys itself before adding listeners, so only the first instance
		// handles events and survives scene loads.
		if(FindObjectsOfType(typeof(MunerisController)).Length > 1) {
			
			Debug.LogWarning("More than 1 MunerisController?");
			
			DestroyImmediate(gameObject);
			return;
		}
		
		addListeners();
		
		init();
		
		DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// These identifiers match what RequestPurchase builds for package numbers 1 to 5.
	/// </summary>
	public void LocalizeCurrency()
	{
		string[] identifiers = new string[]{"coins1","coins2","coins3","coins4","coins5"};
		
		Muneris.VirtualStore.VirtualStore.QueryProductPackages(identifiers);  
		
	}
	
	void OnDestroy() {
		removeListeners();
	}
	
	void init() {
		
		_callback = new MunerisCallback();
		
		_instance = this;
	}
        
	/// <summary>
	/// Each Show method only reports a named app event here, and only while enabled is true.
	/// </summary>
	public void ShowOffers() {
		if(GetInstance().enabled) {
			Muneris.AppEvent.AppEvents.Report("offers");
			
		}
	}
	
	public void ShowCustomerSupport() {
		if(GetInstance().enabled) {
			Muneris.AppEvent.AppEvents.Report("customersupport");
		}
	}
	
	public void ShowMoreApps() {
		if(GetInstance().enabled) {
			Muneris.AppEvent.AppEvents.Report("moreapps");
		}
	}
	
	/// <summary>
	/// True only when CheckAvailability returns a result whose AvailableCount is above zero; the
	/// SDK is queried twice per call.
	/// </summary>
	public bool HasOffers() {
		return (Muneris.Takeover.Takeovers.CheckAvailability("offers") != null && Muneris.Takeover.Takeovers.CheckAvailability("offers").AvailableCount.Value>0);
	}
	
	public bool HasCornerVideo(){
		return (Muneris.Takeover.Takeovers.CheckAvailability("playcornermodebyvideo") != null && Muneris.Takeover.Takeovers.CheckAvailability("playcornermodebyvideo").AvailableCount.Value>0);
	}
	
	public void ShowCornerVideo(){
		Debug.Log("ShowCornerVideo");
		if(GetInstance().enabled) {
			Muneris.AppEvent.AppEvents.Report("playcornermodebyvideo");
		}
	}
	
	public bool HasAnyAds() {
		return HasAdsCount() > 0;
	}

	public int HasAdsCount() {
		return HasAdsIndices().Count;
	}
	/// <summary>
	/// Returns the positions of has_ads keys whose value parses as true, e.g. has_ads and has_ads3
	/// true give [0, 2]. A null cargo gives an empty list; a value that isn't true or false text
	/// makes bool.Parse throw FormatException.
	/// </summary>
	public List<int> HasAdsIndices() {
		List<int> ret = new List<int>();
		Hashtable cargo = Muneris.Muneris.GetCargo();
		for (int i = 0; cargo != null && i < HasAdsCargos.Count; i++) {
			if (cargo.ContainsKey(HasAdsCargos[i]) && bool.Parse(cargo[HasAdsCargos[i]].ToString()))
				ret.Add(i);
		}
		return ret;
	}
	
	public List<string> GetAdsImageUrls() {
		return GetAdsCargos(AdsImageCargos);
	}
	
	public List<string> GetAdsLinkUrls() {
		return GetAdsCargos(AdsUrlLinkCargos);
	}

	// The cargo values under keys, one for each ad that has_ads turns on.
	List<string> GetAdsCargos(List<string> keys) {
		List<string> ret = new List<string>();
		Hashtable cargo = Muneris.Muneris.GetCargo();
		// With a null cargo there are no indices, so cargo is only indexed when it exists; each
		// turned-on index needs its key present, since a missing key gives null and ToString
		// throws.
		foreach (int i in HasAdsIndices())
			ret.Add(cargo[keys[i]].ToString());
		return ret;
	}
	
	/// <summary>
	/// HasEarnCoinVideo and HasContinueVideo are static, so they work without GetInstance; each
	/// logs its check and then applies the same positive AvailableCount test as HasOffers.
	/// </summary>
	public static bool HasEarnCoinVideo(){
		Debug.Log("Tester: Muneris.Takeover.Takeovers.CheckAvailability(\"earncoinswithvideo\") != null "+(Muneris.Takeover.Takeovers.CheckAvailability("earncoinswithvideo") != null));
		Debug.Log("Tester: 1223");
		if(Muneris.Takeover.Takeovers.CheckAvailability("earncoinswithvideo") != null)
			Debug.Log("Tester: (int)Muneris.Takeover.Takeovers.CheckAvailability(\"earncoinswithvideo\").AvailableCount>0 "+(int)Muneris.Takeover.Takeovers.CheckAvailability("earncoinswithvideo").AvailableCount);
		return (Muneris.Takeover.Takeovers.CheckAvailability("earncoinswithvideo") != null && Muneris.Takeover.Takeovers.CheckAvailability("earncoinswithvideo").AvailableCount.Value>0);
	}
	
	public static bool HasContinueVideo(){
		Debug.Log("Tester: Muneris.Takeover.Takeovers.CheckAvailability(\"continuebyvideo\") != null "+(Muneris.Takeover.Takeovers.CheckAvailability("continuebyvideo") != null));
		Debug.Log("Tester: 1223");
		if(Muneris.Takeover.Takeovers.CheckAvailability("continuebyvideo") != null)
			Debug.Log("Tester: (int)Muneris.Takeover.Takeovers.CheckAvailability(\"continuebyvideo\").AvailableCount>0 "+(int)Muneris.Takeover.Takeovers.CheckAvailability("continuebyvideo").AvailableCount);
		return (Muneris.Takeover.Takeovers.CheckAvailability("continuebyvideo") != null && Muneris.Takeover.Takeovers.CheckAvailability("continuebyvideo").AvailableCount.Value>0);
	}
	
	public void ShowFeatured(){
		Debug.Log("ShowFeatured");
		if(GetInstance().enabled) {
			Muneris.AppEvent.AppEvents.Report("featured");
		}
	}

	/// <summary>
	/// Counts every call while showPromo is on and reports only every promoFrequency-th: with 3,
	/// calls 3, 6 and 9 report. The count is shared by all promo names, so the promo sent is
	/// whichever state lands on the multiple.
	/// </summary>
	void AttemptShowPromo(string ev) {
		if (showPromo) {
			promoCount++;
			if (promoCount % promoFrequency == 0) {
				Muneris.AppEvent.AppEvents.Report(ev);
			}
		}
	}

	/// <summary>
	/// The package is a number as text: "3" becomes "coins3".
	/// </summary>
	public void RequestPurchase(string packageName) {
		Debug.Log("Tester "+packageName);
		if(GetInstance().enabled) {
			Muneris.VirtualStore.VirtualStore.Purchase("coins"+packageName);
		}
	}
	
	public bool IsFacebookLoggedIn() {
		return Muneris.Facebook.Facebook.IsLoggedIn();
	}
	
	/// <summary>
	/// Both corner values are reset to 1 first, so a null cargo or a missing IsCornerRunEnabled key
	/// leaves them at 1 and returns false. Once that key exists, CornerCoinMagnifier,
	/// CornerCoinCreditHour and NextButtonHeyzap must be present with integer and bool values, or
	/// the parse and casts throw.
	/// </summary>
	public bool IsCornerModeEnabled() {
		cornerRunCoinMagnifier = 1;
		cornerRunCreditHour = 1;
		Hashtable cargo = Muneris.Muneris.GetCargo();
		if (cargo == null) {
			Debug.Log("No Cargo");
	        return false;
	    }
	    if (!cargo.ContainsKey("IsCornerRunEnabled"))
		{
			Debug.Log("No Cargo Key");
			return false;
		}
		Debug.Log("Cargo "+((bool)cargo["IsCornerRunEnabled"]));
		cornerRunCoinMagnifier = int.Parse(cargo["CornerCoinMagnifier"].ToString());
		cornerRunCreditHour = int.Parse(cargo["CornerCoinCreditHour"].ToString());
		isNextButtonHeyzap = (bool)cargo["NextButtonHeyzap"];
		return (bool) cargo["IsCornerRunEnabled"];
	}
	
	/// <summary>
	/// Queues the name instead of sending it; it goes out when reportEvents next drains after a UI
	/// transition, pause or quit.
	/// </summary>
	public void Report(string name) {
		appEvents.Add(name);
	}
	
	public void Report(string name, Hashtable param) {
		AppEventParams temp = new AppEventParams();
		temp.name = name;
		temp.param = param;
		
		appEventParams.Add(temp);
	}
	
	/// <summary>
	/// Sends queued events one per frame, newest first, then the events with parameters. Before
	/// each send it waits while the game is in the start menu, opening, playing, character store or
	/// ask-for-continue state, or the MissionClear view is open, then while the hold is set. With
	/// reportEventsWaitFrames false none of these yields run, so the whole body completes inside
	/// the StartCoroutine call.
	/// </summary>
	IEnumerator reportEvents() {
		// A start while another run is in progress ends at once; the running one also sends
		// anything queued since it began.
		if(!reportEventsRunning) {
		
			reportEventsRunning = true;
			
			// Waits one fixed step so a state change raised in the same frame can set
			// reportEventsOnHold again before anything is sent; a pause or quit flush sends at once,
			// as no later frame may run.
			if(reportEventsWaitFrames)
				yield return new WaitForFixedUpdate();
				
			while(appEvents.Count > 0) {
				
				while(
					(
						currentGameState == GameController.gameState.startMenu ||
						currentGameState == GameController.gameState.opening ||
						currentGameState == GameController.gameState.playing ||
						currentGameState == GameController.gameState.characterStore ||
						currentGameState == GameController.gameState.askForContinue ||
						MenuController.GetInstance().ContainsView(UIViewType.MissionClear)
					) && 
					reportEventsWaitFrames
				) {
					yield return null;
				}

				while(reportEventsOnHold && reportEventsWaitFrames) {
					yield return null;
				}

				// The last entry is read, sent and removed, so events leave in reverse order of
				// their Report calls.
				LogController.Log("Reporting app event: " + (appEvents[appEvents.Count-1] as string));
				
				Muneris.AppEvent.AppEvents.Report((string) (appEvents[appEvents.Count-1]));
			
				appEvents.RemoveAt(appEvents.Count-1);
					
				if(reportEventsWaitFrames)
					yield return null;
			}
			
			// Same waits and newest-first order as above, for the entries with parameters.
			while(appEventParams.Count > 0) {
				
				while(
					(
						currentGameState == GameController.gameState.startMenu ||
						currentGameState == GameController.gameState.opening ||
						currentGameState == GameController.gameState.playing ||
						currentGameState == GameController.gameState.characterStore ||
						currentGameState == GameController.gameState.askForContinue ||
						MenuController.GetInstance().ContainsView(UIViewType.MissionClear)
					) && 
					reportEventsWaitFrames
				) {
					yield return null;
				}
					
				while(reportEventsOnHold && reportEventsWaitFrames) {
					yield return null;
				}
				
				LogController.Log("Reporting app event: " + (appEventParams[appEventParams.Count-1] as AppEventParams).name);
				
				Muneris.AppEvent.AppEvents.Report(
					(appEventParams[appEventParams.Count-1] as AppEventParams).name,
					(appEventParams[appEventParams.Count-1] as AppEventParams).param
				);
			
				appEventParams.RemoveAt(appEventParams.Count-1);
					
				if(reportEventsWaitFrames)
					yield return null;
			}
			
			// Waiting is turned back on for the next run, as a pause or quit flush sets it false.
			reportEventsWaitFrames = true;
			reportEventsRunning = false;
		}
	}
	
	/// <summary>
	/// Every state change puts reports on hold until the next UI transition finishes, then may
	/// report a promo: missionReport gives promo4, store promo1, pauseMenu promo3, and
	/// characterStore promo5 when coming from store and promo2 from anywhere else.
	/// </summary>
	void OnGameStateChanged(GameController.gameState lastgameState, GameController.gameState gameState) {
		currentGameState = gameState;
		reportEventsOnHold = true;
		
		if(gameState == GameController.gameState.missionReport) {
			AttemptShowPromo("promo4");
		}
		else if (gameState == GameController.gameState.store) {
			AttemptShowPromo("promo1");
		} else if (gameState == GameController.gameState.characterStore) {
			if (lastgameState == GameController.gameState.store) {
				AttemptShowPromo("promo5");
			} else if (lastgameState == GameController.gameState.startMenu) {
				AttemptShowPromo("promo2");
			} else {
				AttemptShowPromo("promo2");				
			}
		} else if (gameState == GameController.gameState.pauseMenu) {
			AttemptShowPromo("promo3");
		}
		
		// Any int modulo 1 is 0, so ShowFeatured is reported on every entry into missions or
		// stats.
		if(gameState == GameController.gameState.missions || gameState == GameController.gameState.stats) {
			sf++;
			
			if(sf % 1 == 0) {
				ShowFeatured();
			}
		}
		
		if(gameState == GameController.gameState.startMenu) {
			if(lastgameState == GameController.gameState.pauseMenu || lastgameState == GameController.gameState.gameOver) {
				
				sf++;
			}
		}
	}
	
	/// <summary>
	/// Transitions to Title or None leave the hold set and start nothing.
	/// </summary>
	void onUITransFinished(UIViewType type) {
		if(type != UIViewType.Title && type != UIViewType.None) {
			reportEventsOnHold = false;
			StartCoroutine(reportEvents());
		}
	}
	
	void OnApplicationQuit() {
		// Drains with no waits, as no later frame may run; a run already in progress also stops
		// waiting from its next check on.
		reportEventsWaitFrames = false;
		if(!reportEventsRunning)
			StartCoroutine(reportEvents());
	}
	
	void OnApplicationPause(bool b) {
		// Same flush on both pause and resume; b is true when the app is going into pause.
		reportEventsWaitFrames = false;
		if(!reportEventsRunning)
			StartCoroutine(reportEvents());
		
		if (b == true) {
			isShowingAD = false;
		}
	}

	/// <summary>
	/// Paired with removeListeners in OnDestroy, so a destroyed instance leaves no handlers on the
	/// static events.
	/// </summary>
	void addListeners() {
		PPAController.OnPPACompleted += onPPACompleted;
		GameController.OnGameStateChanged += OnGameStateChanged;
		GameController.OnGameInit += onGameInit;
		
		UIViewComponent.OnTransitionFinished_on += onUITransFinished;
	}
	
	void removeListeners() {
		PPAController.OnPPACompleted -= onPPACompleted;
		GameController.OnGameStateChanged -= OnGameStateChanged;
		GameController.OnGameInit -= onGameInit;
		
		UIViewComponent.OnTransitionFinished_on -= onUITransFinished;
	}
	
	/// <summary>
	/// Re-registers the same callback object with Muneris on each game init and has takeovers use
	/// the SDK's built-in UI.
	/// </summary>
	void onGameInit() {
		Muneris.Muneris.RemoveCallback(_callback);
		Muneris.Muneris.AddCallback(_callback);
		
		Takeovers.ShowBuiltinUI = true;
		
		sf = PlayerData.totalGames;
	}

	IEnumerator ShowFeaturedDelayed() {
		yield return new WaitForSeconds(1.5f);

		ShowFeatured();
	}

	/// <summary>
	/// Reports the same number under three names, e.g. "5" sends "5", "PPA: 5" and "ppa5".
	/// </summary>
	void onPPACompleted(string number) {
		Muneris.AppEvent.AppEvents.Report(number);
		Muneris.AppEvent.AppEvents.Report("PPA: " + number);
		Muneris.AppEvent.AppEvents.Report("ppa" + number);
	}
}
