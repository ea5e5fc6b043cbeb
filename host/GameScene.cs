/*
 * Builds the whole game scene in code before any game script can start. Build resets a few
 * statics, creates objects under an inactive root (prefab templates go under a separate inactive
 * holder), sets their fields and cross references, and activates the root as its last scene step.
 * Obj and New create and name every object and record the first one made under each name in Named;
 * Find and the host use that map to look objects up later. Fill then gives each still-empty widget
 * field of the listed components its own child object. Build must run before Game, Menu, Setting
 * or State are read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's scene, built in code as the engine would load it: objects are made under an inactive
/// root, their inspector values and references set, then the root comes on so that every Awake runs
/// in scene order with its values in place (InitController first). Prefabs stay under an inactive
/// holder, so only their instances run.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// Character ids in a fixed order. Index 0 is the character owned at the start, indexes 1 to 4
	/// get prices, index 2 gets the Magnet skill, and the prefab template names are built from
	/// these ids.
	/// </summary>
	public static readonly string[] Characters = { "penguin", "lizard", "rabbit", "panda", "hamster" };
	/// <summary>
	/// Game, Menu, Setting and Root are set by Build and are null until it has run.
	/// </summary>
	public static GameController Game;
	public static MenuController Menu;
	public static GameCharSceneSetting Setting;
	public static GameObject Root;
	/// <summary>
	/// Holds the first object created under each name, so later objects that reuse a name are not
	/// stored here. Build clears it before creating anything.
	/// </summary>
	public static readonly Dictionary<string, GameObject> Named = new Dictionary<string, GameObject>();

	/// <summary>
	/// The default parent for new objects, and the inactive holder that keeps templates from
	/// running.
	/// </summary>
	static Transform _root, _prefabs;

	/// <summary>
	/// Reads through Game, so Build must have run first.
	/// </summary>
	public static GameController.gameState State { get { return Game.currentGameState; } }

	/// <summary>
	/// A built object by name, else any live object of that name (instances made at run time).
	/// </summary>
	public static GameObject Find(string name)
	{
		// An entry whose object has since been destroyed fails the second test and falls through
		// to the live search by name.
		GameObject go;
		if (Named.TryGetValue(name, out go) && go) return go;
		return GameObject.Find(name);
	}

	/// <summary>
	/// Creates the scene in this order: statics, data objects, controllers, characters, widgets and
	/// views, then activation. It does not destroy an earlier root itself; the host calls
	/// EngineHost.Reset before each Build.
	/// </summary>
	public static void Build()
	{
		// statics that a new process would start with
		GameController.currentGameMode = GameMode.Normal;
		MunerisCallback.watchedVideoAd = MunerisCallback.continuedByVideo = false;
		Named.Clear();
		Root = new GameObject("Scene");
		// Deactivated before anything is added, so no component added beneath it wakes during
		// Build.
		Root.SetActive(false);
		_root = Root.transform;
		GameObject holder = new GameObject("Prefabs");
		// The holder is never activated and is not placed under Root. Templates kept in it
		// (characters, list rows, effects) therefore never run; only copies made from them do.
		holder.SetActive(false);
		_prefabs = holder.transform;

		// ---- data objects ----
		AppConfigController.AppConfig cfg = new AppConfigController.AppConfig();
		cfg.platform = Platform.DEFAULT;
		cfg.version = "1.0.0";
		cfg.productSKUPrefix = "run.";
		cfg.quitAppDesc1 = "Quit the game?";
		cfg.quitAppConfirmText = "Yes";
		cfg.quitAppCancelText = "No";
		cfg.privacyPolicyLink = "https://example.com/privacy";
		cfg.facebookPageLink = "https://example.com/page";
		// The config array holds just this one entry.
		New<AppConfigController>("AppConfigController").appConfigs = new[] { cfg };
		New<GlobalSettings>("GlobalSettings");
		Setting = New<GameCharSceneSetting>("GameCharSceneSetting");
		Setting.gameSeries = GameSeries.DC_Run;
		GameCharSceneSetting.GameCharSceneInfo info = Setting.gameCharSceneInfo;
		info.ownedChar = Characters[0];
		info.hasFacebook = true;
		info.canGooglePlayServices = true;
		info.gameControlType = GameControlType.Swipe;
		// Three store packs, each mapping a currency type and quantity to a package name.
		info.consumablePackageMappings = new[] { Pack(CurrencyType.Gem, 5, "7"), Pack(CurrencyType.Gem, 20, "8"), Pack(CurrencyType.Coin, 5000, "2") };
		info.dailyRewardMappings = new[] { new DailyRewardMapping(), new DailyRewardMapping(), new DailyRewardMapping() };
		List<MissionReward> rewards = new List<MissionReward>();
		// One reward per MissionList value below NONE, which serves as the count. Coins rise by
		// 250 every four missions, and gems are flagged on every third mission. Mission 0 gives
		// 250 coins and no gems, mission 2 gives 250 coins and 1 gem, mission 5 gives 500 coins
		// and 1 gem, and mission 11 gives 750 coins and 2 gems.
		for (int i = 0; i < (int)MissionsController.MissionList.NONE; i++)
		{
			MissionReward r = new MissionReward();
			r.mission = (MissionsController.MissionList)i;
			r.hasCoins = true;
			r.coinQuantity = 250 * (1 + i / 4);
			r.hasGems = i % 3 == 2;
			r.gemQuantity = 1 + i / 10;
			rewards.Add(r);
		}
		Setting.missionRewards = rewards.ToArray();
		// Prices for characters 1 to 4. Only the IAP entry passes an iapIndex, which makes Price
		// fill its store fields.
		Setting.charPrices = new[] {
			Price(Characters[1], CurrencyType.Coin, 5000, null), Price(Characters[2], CurrencyType.Gem, 10, null),
			Price(Characters[3], CurrencyType.IAP, 0, "6"), Price(Characters[4], CurrencyType.Coin, 15000, null) };

		AudioContainer audio = New<AudioContainer>("AudioContainer");
		// Other settings refer to these clips by name: the stamina bar's alert sounds, the cage's
		// alternate idle, AudioController's title and shop music, and the road themes' BGM.
		// Renaming a clip here breaks those references.
		audio.audioClips = Clips("generic", "mission", "ui_consumable", "ui_cool", "ui_wow", "ui_on_off_items", "opening_idle", "opening_idle_alt",
			"opening_active", "stamina_alert", "stamina_alert_low", "pu_Boost", "pu_Magnet", "pu_Invisible", "pu_ShortInvisible", "pu_MegaCoin",
			"pu_CoinValue", "pu_Stamina", "splat", "ching");
		audio.musicClips = Clips("title", "shop", "theme_city", "theme_forest", "theme_snow");
		GameObject fonts = Obj("Fonts");
		DevicesLanguageChecking dlc = fonts.AddComponent<DevicesLanguageChecking>();
		// Three fonts. The English entry below takes index 2 and the Japanese entry takes index 0.
		dlc.fontReferences = new UIFont[3];
		for (int i = 0; i < 3; i++) dlc.fontReferences[i] = New<UIFont>("Font" + i, fonts.transform);
		LocalizedFontSettings lfs = fonts.AddComponent<LocalizedFontSettings>();
		lfs.fonts = new List<UILocalizedFont>();
		foreach (string lang in new[] { "English", "Japanese" })
		{
			UILocalizedFont f = new UILocalizedFont();
			f.language = lang;
			f.font = dlc.fontReferences[lang == "English" ? 2 : 0];
			lfs.fonts.Add(f);
		}

		// ---- controllers ----
		New<InitController>("InitController");
		// The looping AudioSource, AudioController and GameController all sit on one object.
		GameObject gameGo = Obj("GameController");
		gameGo.AddComponent<AudioSource>().loop = true;
		AudioController ac = gameGo.AddComponent<AudioController>();
		ac.titleMusic = "title";
		ac.charShopMusic = "shop";
		ac.setPitchPerStage = true;
		Game = gameGo.AddComponent<GameController>();
		Menu = New<MenuController>("MenuController");
		GameObject missionsGo = Obj("MissionsController");
		missionsGo.AddComponent<AudioSource>();
		// The missions controller is given the GameController directly rather than looking it up.
		missionsGo.AddComponent<MissionsController>().gameController = Game;
		PurchaseController pc = New<PurchaseController>("PurchaseController");
		pc.purchaseAmount = new[] { 2000, 6000, 30000, 80000, 200000 };
		MunerisController mc = New<MunerisController>("MunerisController");
		mc.showPromo = true;
		New<HeyzapController>("HeyzapController").gameObject.AddComponent<DontDestroyOnLoad>();
		New<EnergyController>("EnergyController");
		InputController input = New<InputController>("InputController");
		RoadController road = New<RoadController>("RoadController");
		// Each theme names its music clip, and that clip must exist in audio.musicClips.
		road.roadThemes = new[] { Theme("City", "theme_city", new Color(0.5f, 0.7f, 0.9f)), Theme("Forest", "theme_forest", new Color(0.3f, 0.6f, 0.3f)),
			Theme("Snow", "theme_snow", new Color(0.9f, 0.9f, 1f)) };
		HardcodeAdController hac = New<HardcodeAdController>("HardcodeAdController");
		HardcodeAdController.HardcodeAd ad = new HardcodeAdController.HardcodeAd();
		ad.adID = 1;
		ad.spriteName = "ad_sequel";
		ad.link = "https://example.com/sequel";
		hac.ads = new[] { ad };
		// The ad container starts inactive. Program.Watch fetches it through Named["HardcodeAd"]
		// and reports its child sprite's name while it is active.
		hac.go_Ad = Obj("HardcodeAd", hac.transform);
		hac.go_Ad.SetActive(false);
		hac.uis_Ad = New<UISprite>("HardcodeAdSprite", hac.go_Ad.transform);
		New<FBLeaderboardController>("FBLeaderboardController");

		// ---- the runner, chaser, cameras, cage ----
		List<GameObject> chars = new List<GameObject>();
		// One template per character under the inactive holder. Each gets its animation clips, a
		// sound source, four equipment children and its run clips. Only the third character gets
		// Magnet; the others keep the enum's default value.
		foreach (string c in Characters)
		{
			GameObject p = Obj("char_" + c, _prefabs);
			AnimClips(p.AddComponent<Animation>(), "standby_0", "standby_1", "run_0", "run_1", "active_0", "jump_0", "slide_0", "stumble_0", "die_0");
			p.AddComponent<AudioSource>();
			PlayerController pl = p.AddComponent<PlayerController>();
			pl.playerCharacter = c;
			pl.skill = c == Characters[2] ? PlayerSkill.Magnet : default(PlayerSkill);
			pl.clipStandby = new AnimationClip("standby_0", 2f, WrapMode.Loop);
			pl.clipsRun = new[] { new AnimationClip("run_0", 1f, WrapMode.Loop), new AnimationClip("run_1", 1f, WrapMode.Loop) };
			pl.helmet = Obj("helmet", p.transform);
			pl.shield = Obj("shield", p.transform);
			pl.boots = Obj("boots", p.transform);
			pl.wings = Obj("wings", p.transform);
			chars.Add(p);
		}
		// The characters array keeps the order of Characters, so index i matches Characters[i].
		Game.characters = chars.ToArray();
		GameObject chaser = Obj("Chaser");
		AnimClips(chaser.AddComponent<Animation>(), "standby_0", "active_0", "run_0", "jump_0", "slide_0");
		Game.chaserController = chaser.AddComponent<ChaserController>();
		GameObject cam = Obj("MainCamera");
		// Tagged so that code searching for the main camera by tag finds it.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Game.cameraController = cam.AddComponent<CameraController>();
		// The same UI camera is later handed to the stamina bar.
		Game.ui_GAME_Camera = New<Camera>("UICamera");
		GameObject cage = Obj("Cage");
		cage.AddComponent<AudioSource>();
		CageController cc = cage.AddComponent<CageController>();
		cc.audio_player = cage.AddComponent<AudioSource>();
		cc.ani = New<Animation>("CageAnimation", cage.transform);
		AnimClips(cc.ani, "standby_0", "standby_1", "active_0");
		// The alternate idle is a pair at matching positions: an audio clip name and an animation
		// clip name.
		cc.ac_opening_standBy_alternate = new[] { "opening_idle_alt" };
		cc.ani_opening_standBy_alternate = new[] { "standby_1" };

		// ---- GameController's values and widgets ----
		Game.checkEnergy = true;
		Game.checkStamina = true;
		Game.continueCurrencyType = CurrencyType.Coin;
		Game.continuePrice = 500;
		// Both arrays have four entries and are paired by position, and the first entry of each is
		// zero.
		Game.comboBonusRequirement = new[] { 0, 30, 60, 100 };
		Game.comboGetBonusScore = new[] { 0, 500, 1000, 2000 };
		Game.flyOffCoins = new List<UISprite>();
		Game.flyOffCoinsTweenColor = new List<TweenColor>();
		Game.flyOffCoinsButtonTween = new List<UIButtonTween>();
		// Six fly-off coin widgets. Each is appended to all three lists in the same pass, which
		// keeps the lists aligned by index.
		for (int i = 0; i < 6; i++)
		{
			GameObject f = Obj("FlyOffCoin" + i, gameGo.transform);
			Game.flyOffCoins.Add(f.AddComponent<UISprite>());
			Game.flyOffCoinsTweenColor.Add(Tw<TweenColor>(f, 0.5f));
			Game.flyOffCoinsButtonTween.Add(Btn(f, null, null));
		}
		GameObject combo = Obj("ComboScoreAdd", gameGo.transform);
		Game.uiLabel_ComboSoreAdd = combo.AddComponent<UILabel>();
		Game.tc_ComboScoreAdd = Tw<TweenColor>(combo, 1f);
		Game.tt_ComboScoreAdd = Tw<TweenTransform>(combo, 1f);
		Game.ts_ComboScoreAdd = Tw<TweenScale>(combo, 1f);
		Game.uibt_ComboScoreAdd = Btn(combo, null, null);
		Game.p_openingEffect = Effect("OpeningEffect", 2f);
		// Index 0 is left null so that index 1 to 3 holds star effect 1 to 3.
		Game.go_StarUpgradeEff = new[] { null, Effect("StarEffect1", 1f), Effect("StarEffect2", 1f), Effect("StarEffect3", 1f) };
		Game.earnCoinButton = Button("EarnCoinButton", gameGo.transform);
		Game.winPrizeButton = Button("WinPrizeButton", gameGo.transform);

		// ---- MenuController's dialogs ----
		Menu.color_avaliable = Color.white;
		Menu.color_unavaliable = new Color(0.5f, 0.5f, 0.5f);
		Menu.ui_POPUP = Obj("PopUp", Menu.transform);
		Menu.uiLable_PopUp = New<UILabel>("PopUpLabel", Menu.ui_POPUP.transform);
		// Hidden only after its label exists. Program.Watch prints the label text whenever
		// ui_POPUP becomes active.
		Menu.ui_POPUP.SetActive(false);
		Menu.ui_UPDATE = Obj("UpdatePopUp", Menu.transform);
		Menu.ui_UPDATE.SetActive(false);
		// Dialog builds under Menu's object, so Menu has to be assigned before these two calls.
		Menu.ui_YESCANCEL = Dialog("YesCancel");
		Menu.ui_YESCANCEL_big = Dialog("BigYesCancel");

		// ---- views (UIViewComponent goes on last, see below) ----
		Dictionary<UIViewType, GameObject> views = new Dictionary<UIViewType, GameObject>();
		// One object per UIViewType except None, all placed under the root; their components are
		// added in the sections below.
		foreach (UIViewType t in Enum.GetValues(typeof(UIViewType)))
			if (t != UIViewType.None) views[t] = Obj("View_" + t);

		// title: energy counters, version, localised label, debug buttons
		Transform title = views[UIViewType.Title].transform;
		EnergyViewController evc = views[UIViewType.Title].AddComponent<EnergyViewController>();
		// Five counters, named EnergyCounter0 to EnergyCounter4.
		evc.counters = Objs("EnergyCounter", 5, title);
		New<VersionNum>("VersionNum", title).uiLabel_VersionNum = New<UILabel>("VersionLabel", title);
		New<UILabel>("TitleLabel", title).gameObject.AddComponent<UILocalizeWithFont>().key = "Tap to start";
		DailyBonusController dbc = New<DailyBonusController>("DailyBonusController");
		// Each debug object gets the debugdb value equal to its position in debugNames, so this
		// name order must follow that enum.
		string[] debugNames = { "DebugAddDay", "DebugResetDay", "DebugAddCoin", "DebugTutorReset" };
		for (int i = 0; i < debugNames.Length; i++)
		{
			dailyBonusDebug d = New<dailyBonusDebug>(debugNames[i]);
			d.dbc = dbc;
			d.ddb = (dailyBonusDebug.debugdb)i;
		}

		// in game: stamina bar, pad, power-up icons
		Transform inGame = views[UIViewType.InGame].transform;
		GameObject pad = Obj("GamePad", inGame);
		input.go_gamePad = pad;
		// One InputBtn per InputBtnType under the pad, and each one points back to the
		// InputController.
		foreach (InputBtnType t in Enum.GetValues(typeof(InputBtnType)))
		{
			InputBtn b = New<InputBtn>("InputBtn" + t, pad.transform);
			b.inputController = input;
			b.inputBtnType = t;
		}
		GameObject staminaGo = Obj("StaminaBar");
		staminaGo.AddComponent<AudioSource>();
		StaminaBar sb = staminaGo.AddComponent<StaminaBar>();
		sb.alertStartPercentage = 30f;
		sb.alertStartDuration = 1f;
		sb.alertEndDuration = 0.2f;
		sb.alertSound = "stamina_alert";
		sb.alertSound2 = "stamina_alert_low";
		// A straight ramp from 0 to 1 over the unit interval.
		sb.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		sb.duration = 0.5f;
		sb.ui_GAME_Camera = Game.ui_GAME_Camera;
		sb.alertScale = Tw<TweenScale>(Obj("StaminaAlert", staminaGo.transform), 0.5f);
		sb.alertScale.style = UITweener.Style.PingPong;
		// The tween is enabled, but its object is inactive, so it does not run until that object
		// is switched on.
		sb.alertScale.enabled = true;
		sb.alertScale.gameObject.SetActive(false);
		sb.addEff = Tw<TweenScale>(Obj("StaminaAddEffect", staminaGo.transform), 0.3f);
		sb.flyOff = new List<TweenTransform>();
		sb.flyOffTweenColor = new List<TweenColor>();
		sb.flyOffButtonTween = new List<UIButtonTween>();
		sb.flyOffStart = new List<Transform>();
		sb.flyOffEnd = new List<Transform>();
		// Three fly-offs. Each moves from its own start marker to its own end marker and, when it
		// finishes, sends startSliderAnimation to the bar's object. The same markers are also
		// stored in flyOffStart and flyOffEnd at the matching index.
		for (int i = 0; i < 3; i++)
		{
			GameObject f = Obj("StaminaFlyOff" + i, staminaGo.transform);
			f.AddComponent<UISprite>();
			TweenTransform tt = Tw<TweenTransform>(f, 0.6f);
			tt.from = Obj("StaminaFlyOffStart" + i, staminaGo.transform).transform;
			tt.to = Obj("StaminaFlyOffEnd" + i, staminaGo.transform).transform;
			tt.eventReceiver = staminaGo;
			tt.callWhenFinished = "startSliderAnimation";
			sb.flyOff.Add(tt);
			sb.flyOffTweenColor.Add(Tw<TweenColor>(f, 0.6f));
			sb.flyOffButtonTween.Add(Btn(f, null, null));
			sb.flyOffStart.Add(tt.from);
			sb.flyOffEnd.Add(tt.to);
		}

		// continue: countdown to game over, pay buttons
		GameObject cont = views[UIViewType.Continue];
		ResumeCountdownController rcc = cont.AddComponent<ResumeCountdownController>();
		rcc.startSeconds = 5;
		rcc.countDownLabel = New<UILabel>("CountDownLabel", cont.transform);
		// buttonContinueCoins also carries Menu's sliced sprite, so Game and Menu share this
		// object.
		Game.buttonContinue = Obj("ButtonContinueVideo", cont.transform);
		Game.buttonContinueCoins = Obj("ButtonContinueCoins", cont.transform);
		Game.continueGoldLabel = New<UILabel>("ContinueGoldLabel", cont.transform);
		Menu.uiss_continueBtn = Game.buttonContinueCoins.AddComponent<UISlicedSprite>();
		Menu.iapBtn = IAP("ContinueIAPBtn", cont.transform, IAPBtn.IAPType.Pack1);

		// resume countdown after a pause: its view tween is the countdown
		views[UIViewType.Resume].AddComponent<UISprite>();
		// The tween lasts three seconds, and at its end resumeCountDownFinished is sent to the
		// GameController's object.
		Game.d_resumeTween = Tw<TweenColor>(views[UIViewType.Resume], 3f);
		Game.d_resumeTween.eventReceiver = gameGo;
		Game.d_resumeTween.callWhenFinished = "resumeCountDownFinished";

		// black-out as a run starts: its tween ends the view
		GameObject black = views[UIViewType.BlackOut];
		black.AddComponent<UISprite>();
		black.AddComponent<UIBlackoutController>();
		// Half a second long; when it ends, onBlackOutFinished is sent to the black-out view
		// itself, where UIBlackoutController sits.
		TweenColor blackTween = Tw<TweenColor>(black, 0.5f);
		blackTween.eventReceiver = black;
		blackTween.callWhenFinished = "onBlackOutFinished";

		// daily bonus: stamps, chest, prize label
		Transform daily = views[UIViewType.DailyBonus].transform;
		// The view's move-in lasts 0.3 seconds and then calls finishedUIMoveIn on the bonus
		// controller's object.
		TweenScale dailyTween = Tw<TweenScale>(views[UIViewType.DailyBonus], 0.3f);
		dailyTween.eventReceiver = dbc.gameObject;
		dailyTween.callWhenFinished = "finishedUIMoveIn";
		dbc.dialogInfo_Stamp = new DialogInfo[3];
		string[] stampCalls = { "coinOneFinishTweening", "coinTwoFinishTweening", "coinThreeFinishTweening" };
		// Each stamp's button tween reports to the bonus controller with its own call: stamp 0
		// sends coinOneFinishTweening, and so on. Reordering stampCalls changes which stamp
		// triggers which call.
		for (int i = 0; i < 3; i++)
		{
			GameObject s = Obj("Stamp" + i, daily);
			Tw<TweenScale>(s, 0.3f);
			dbc.dialogInfo_Stamp[i] = s.AddComponent<DialogInfo>();
			dbc.dialogInfo_Stamp[i].uib_Hide = Btn(s, dbc.gameObject, stampCalls[i]);
		}
		dbc.dailyVideoSet = Obj("DailyVideoSet", daily);
		dbc.luckyDrawSet = Obj("LuckyDrawSet", daily);
		GameObject chest = Obj("Chest", daily);
		dbc.uiss_Treasure = chest.AddComponent<UISlicedSprite>();
		dbc.chestTween = Tw<TweenScale>(chest, 0.8f);
		// A ping-pong pulse that reaches 1.1 in x and y, with z held at 1.
		dbc.chestTween.to = new Vector3(1.1f, 1.1f, 1f);
		dbc.chestTween.style = UITweener.Style.PingPong;
		GameObject chestOpen = Obj("ChestOpen", chest.transform);
		Tw<TweenScale>(chestOpen, 0.6f).to = new Vector3(1.3f, 1.3f, 1f);
		dbc.uibt_Treasure = Btn(chestOpen, dbc.gameObject, "treasureFinishAnimation");
		// Set so the tween restarts from its beginning each time it is played.
		dbc.uibt_Treasure.resetOnPlay = true;
		dbc.ps_smoke = New<ParticleSystem>("ChestSmoke", chest.transform);
		dbc.uiLabel_IncreaseItem = New<UILabel>("BonusLabel", dbc.luckyDrawSet.transform);
		Tw<TweenColor>(dbc.uiLabel_IncreaseItem.gameObject, 0.5f);
		dbc.uibt_IncreaseItem = Btn(dbc.uiLabel_IncreaseItem.gameObject, dbc.gameObject, "getBonusGiftTweeningFinish");
		dbc.go_GiftIcon = Obj("GiftIcon", dbc.luckyDrawSet.transform);
		Tw<TweenScale>(dbc.go_GiftIcon, 0.4f);
		dbc.uibt_GiftIcon = Btn(dbc.go_GiftIcon, null, null);
		dbc.go_confirmButton = Obj("ConfirmWinPrize", dbc.luckyDrawSet.transform);

		// missions page, its row prefab
		GameObject missionRow = Obj("MissionRow", _prefabs);
		missionRow.AddComponent<UIDragCamera>();
		Fill(missionRow.AddComponent<Mission>());
		GameObject missionPage = views[UIViewType.Mission];
		MissionsViewController mvc = missionPage.AddComponent<MissionsViewController>();
		mvc.missionBtnList = new List<GameObject>();
		mvc.go_MissionBtn = missionRow;

		// energy views, IAP packs and prices
		GameObject addEnergy = views[UIViewType.AddEnergy];
		// Five counter objects, converted to their UISprite components in the same order.
		addEnergy.AddComponent<AddEnergyViewController>().counter = Array.ConvertAll(Objs("AddEnergyCounter", 5, addEnergy.transform), o => o.AddComponent<UISprite>());
		New<BuyEnergyButton>("BuyEnergyButton", addEnergy.transform);
		GameObject iap = views[UIViewType.IAP];
		iap.AddComponent<IAPViewController>();
		LocalizedPrice lp = iap.AddComponent<LocalizedPrice>();
		UILabel[] prices = new UILabel[5];
		// Packs 1 to 5 map by cast to IAPType values 0 to 4, and each carries its price label as a
		// child. The labels are then assigned to coin1 to coin5 in that order.
		for (int i = 0; i < 5; i++)
			prices[i] = New<UILabel>("PriceLabel" + (i + 1), IAP("Pack" + (i + 1), iap.transform, (IAPBtn.IAPType)i).transform);
		lp.coin1 = prices[0]; lp.coin2 = prices[1]; lp.coin3 = prices[2]; lp.coin4 = prices[3]; lp.coin5 = prices[4];
		// The free-coins button uses IAPType.Free and has no price label.
		IAP("FreeCoins", iap.transform, IAPBtn.IAPType.Free);

		// character store
		CharacterShopController shop = New<CharacterShopController>("CharacterShopController");
		shop.displayPoint = Obj("ShopDisplayPoint", shop.transform).transform;
		// One button per shop button type in the character store view, each with its own
		// AudioSource.
		foreach (CharacterShopBtn.CharacterShopBtnType t in Enum.GetValues(typeof(CharacterShopBtn.CharacterShopBtnType)))
		{
			GameObject b = Obj("CharacterShopBtn" + t, views[UIViewType.CharacterStore].transform);
			b.AddComponent<AudioSource>();
			b.AddComponent<CharacterShopBtn>().characterShopBtnType = t;
		}

		// facebook ranking and its row prefab
		GameObject fbRow = Obj("FacebookRow", _prefabs);
		fbRow.AddComponent<UIDragCamera>();
		Fill(fbRow.AddComponent<FacebookBtnInfo>());
		GameObject fb = views[UIViewType.Facebook];
		FacebookRankingController frc = fb.AddComponent<FacebookRankingController>();
		frc.go_FacebookBtn = fbRow;
		frc.userMaterial = new Material();
		frc.tc_Loading = Tw<TweenColor>(Obj("Loading", fb.transform), 1f);
		frc.uiLabel_Loading = frc.tc_Loading.gameObject.AddComponent<UILabel>();
		frc.facebookLoginBtn = Obj("FacebookBtn", fb.transform);
		frc.facebookLoginBtn.AddComponent<AudioSource>();
		frc.facebookLoginBtn.AddComponent<FacebookBtn>();

		// featured page: a takeover image set for one ad, and one for two
		GameObject feat = views[UIViewType.FeaturePage];
		FeatureTakeOverImageSet ftis = feat.AddComponent<FeatureTakeOverImageSet>();
		// Two takeover sets. The first sits on the view itself with one image and one button; the
		// second sits on its own child with two of each. SetCount matches the image count in each
		// set.
		ftis.SetCount = 1;
		ftis.Images = new List<UnityEngine.UI.Image> { New<UnityEngine.UI.Image>("TakeoverImage", feat.transform) };
		ftis.TakeoverButtons = new List<GameObject> { Obj("TakeoverButton", feat.transform) };
		FeatureTakeOverImageSet ftis2 = New<FeatureTakeOverImageSet>("TakeoverSet2", feat.transform);
		ftis2.SetCount = 2;
		ftis2.Images = new List<UnityEngine.UI.Image> { New<UnityEngine.UI.Image>("TakeoverImage2_1", ftis2.transform), New<UnityEngine.UI.Image>("TakeoverImage2_2", ftis2.transform) };
		ftis2.TakeoverButtons = new List<GameObject> { Obj("TakeoverButton2_1", ftis2.transform), Obj("TakeoverButton2_2", ftis2.transform) };

		// decoration with material tweens and repeated animations
		GameObject sign = Obj("ThemeSign");
		sign.AddComponent<UITexture>().material = new Material();
		TweenVertexLitColor tvc = sign.AddComponent<TweenVertexLitColor>();
		tvc.style = UITweener.Style.PingPong;
		tvc.mainColorEnd = new Color(1f, 0.9f, 0.2f);
		TweenVertexLitEmissive tve = sign.AddComponent<TweenVertexLitEmissive>();
		tve.style = UITweener.Style.PingPong;
		tve.emissiveColorEnd = Color.white;
		GameObject birds = Obj("Birds");
		AnimClips(birds.AddComponent<Animation>(), "fly_0", "fly_1", "fly_2");
		birds.AddComponent<PlayRepeatedAnimations>();

		// buttons and icons shown by bool properties
		object[] shown = { UIViewType.InGame, "Ahead1000Button", UIPropertyType.bool_Boost1000Button, UIViewType.InGame, "Ahead2500Button", UIPropertyType.bool_Boost2500Button,
			UIViewType.InGame, "ResurrectButton", UIPropertyType.bool_ResurrectButton, UIViewType.InGame, "StarTop", UIPropertyType.bool_StarTop,
			UIViewType.InGame, "StarCentre", UIPropertyType.bool_StarCentre, UIViewType.InGame, "StarBottom", UIPropertyType.bool_StarBottom,
			UIViewType.Title, "CornerRunButton", UIPropertyType.bool_isCornerModeEnabled, UIViewType.Title, "OffersButton", UIPropertyType.bool_HasMunerisOffers,
			UIViewType.Title, "RankingButton", UIPropertyType.bool_hasFacebook, UIViewType.Title, "GooglePlayButton", UIPropertyType.bool_hasGooglePlay,
			UIViewType.Continue, "ContinueAvailable", UIPropertyType.bool_HasContinues, UIViewType.Continue, "ContinueWithGems", UIPropertyType.bool_ContinueUseGems };
		// shown is read as flat triples of view, object name and property, and this loop steps by
		// three. The array length must stay a multiple of three, and each triple must keep that
		// order.
		for (int i = 0; i < shown.Length; i += 3)
			New<UIEnable>((string)shown[i + 1], views[(UIViewType)shown[i]].transform).property = (UIPropertyType)shown[i + 2];

		// every remaining widget field gets a fresh object named after it
		foreach (Component c in new Component[] { Game, Menu, dbc, sb, rcc, mvc, frc, evc, shop, ftis, ftis2, Menu.ui_YESCANCEL, Menu.ui_YESCANCEL_big })
			Fill(c);
		// The Fill loop runs after all the explicit setup, so fields already assigned are kept and
		// only null ones get new children, dialogs included. UIViewComponent is then added to
		// every view, and three views receive the tween whose finish callback was wired above.
		foreach (KeyValuePair<UIViewType, GameObject> v in views) v.Value.AddComponent<UIViewComponent>().viewType = v.Key;
		views[UIViewType.BlackOut].GetComponent<UIViewComponent>().tween = blackTween;
		views[UIViewType.DailyBonus].GetComponent<UIViewComponent>().tween = dailyTween;
		views[UIViewType.Resume].GetComponent<UIViewComponent>().tween = Game.d_resumeTween;
		// Every component added under the root wakes from this point on.
		Root.SetActive(true);
		// Set only after the scene is active, and taken from the saved tutorial progress.
		RoadTutorialController.LatestTutorialTriggered = PlayerData.currentRoadTutorialProgress;
	}

	// ---- helpers ----

	static GameObject Obj(string name, Transform parent = null)
	{
		// Parent defaults to the scene root, so unparented objects start running when Root is
		// activated.
		GameObject go = new GameObject(name);
		go.transform.parent = parent != null ? parent : _root;
		// Only the first object made under a name is recorded. For example, every character
		// template has a child called helmet, and Named keeps only the first character's.
		if (!Named.ContainsKey(name)) Named[name] = go;
		return go;
	}

	static T New<T>(string name, Transform parent = null) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// Names are suffixed 0 to n-1. For example, ("EnergyCounter", 5) yields EnergyCounter0 to
	/// EnergyCounter4.
	/// </summary>
	static GameObject[] Objs(string name, int n, Transform parent)
	{
		GameObject[] a = new GameObject[n];
		for (int i = 0; i < n; i++) a[i] = Obj(name + i, parent);
		return a;
	}

	/// <summary>
	/// A tween that waits for Play.
	/// </summary>
	static T Tw<T>(GameObject go, float duration) where T : UITweener
	{
		// Disabled after setup so it does not start on its own; a button tween or other code has
		// to play it.
		T t = go.AddComponent<T>();
		t.duration = duration;
		t.enabled = false;
		return t;
	}

	/// <summary>
	/// The button tweens its own object. receiver and call may be null, in which case nothing is
	/// notified when it finishes.
	/// </summary>
	static UIButtonTween Btn(GameObject go, GameObject receiver, string call)
	{
		UIButtonTween b = go.AddComponent<UIButtonTween>();
		b.tweenTarget = go;
		b.eventReceiver = receiver;
		b.callWhenFinished = call;
		return b;
	}

	/// <summary>
	/// Bundles a sprite, a SpriteRenderer, a BoxCollider and a UIButton on one new object.
	/// </summary>
	static UIButton Button(string name, Transform parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<UISprite>();
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<BoxCollider>();
		return go.AddComponent<UIButton>();
	}

	static IAPBtn IAP(string name, Transform parent, IAPBtn.IAPType type)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<AudioSource>();
		IAPBtn b = go.AddComponent<IAPBtn>();
		b.iapType = type;
		return b;
	}

	/// <summary>
	/// Built under Menu's object and hidden only after its description, yes and no children exist.
	/// </summary>
	static UIYesCancel Dialog(string name)
	{
		GameObject go = Obj(name, Menu.transform);
		UIYesCancel d = go.AddComponent<UIYesCancel>();
		d.uiLabel_YesCancel_desc = New<UILabel>(name + "Desc", go.transform);
		// The out parameters write the option labels straight into the dialog's fields.
		d.yesButton = DialogButton(name + "Yes", go, out d.uiLabel_Yes);
		d.cancelButton = DialogButton(name + "No", go, out d.uiLabel_No);
		go.SetActive(false);
		return d;
	}

	static UIButtonTween DialogButton(string name, GameObject dialog, out UILabel label)
	{
		GameObject go = Obj(name, dialog.transform);
		label = go.AddComponent<UILabel>();
		go.AddComponent<DialogController>().uiLabel_Option = label;
		return Btn(go, null, null);
	}

	/// <summary>
	/// Effects are templates under the inactive holder; a copy carries DestroyAfter with lifeTime
	/// set to life seconds.
	/// </summary>
	static GameObject Effect(string name, float life)
	{
		GameObject go = Obj(name, _prefabs);
		go.AddComponent<DestroyAfter>().lifeTime = life;
		go.AddComponent<EffectParticle>().particleSystems = new[] { go.AddComponent<ParticleSystem>() };
		return go;
	}

	static void AnimClips(Animation a, params string[] names)
	{
		// Clips named run_ or standby_ loop, and all others use Default. The first name becomes
		// the default clip, so at least one name is required.
		foreach (string n in names) a.AddClip(new AnimationClip(n, 1f, n.StartsWith("run_") || n.StartsWith("standby_") ? WrapMode.Loop : WrapMode.Default), n);
		a.clip = a[names[0]].clip;
	}

	static AudioClip[] Clips(params string[] names)
	{
		// Each clip is given a length of two seconds.
		return Array.ConvertAll(names, n => new AudioClip(n, 2f));
	}

	static RoadTheme Theme(string name, string bgm, Color bg)
	{
		RoadTheme t = new RoadTheme();
		t.themeName = name;
		t.BGM = bgm;
		t.backGroundColor = bg;
		return t;
	}

	static ConsumablePackageMapping Pack(CurrencyType type, int quantity, string package)
	{
		ConsumablePackageMapping m = new ConsumablePackageMapping();
		m.type = type;
		m.quantity = quantity;
		m.packageName = package;
		return m;
	}

	/// <summary>
	/// The store fields are filled only when iapIndex is non-null. The index is reused as
	/// packageId, and the character id becomes productId; otherwise these fields keep their
	/// defaults.
	/// </summary>
	static GameCharSceneSetting.CharPrice Price(string character, CurrencyType currency, int price, string iapIndex)
	{
		GameCharSceneSetting.CharPrice p = new GameCharSceneSetting.CharPrice();
		p.character = character;
		p.currency = currency;
		p.price = price;
		if (iapIndex != null)
		{
			p.iapIndex = iapIndex;
			p.iapPrice = "USD 2.99";
			p.packageId = iapIndex;
			p.productId = character;
		}
		return p;
	}

	/// <summary>
	/// Fills each still-empty public field of an engine or widget type with a fresh child object
	/// named after the field (tweens wait for Play).
	/// </summary>
	static void Fill(Component c)
	{
		// Only public instance fields are considered.
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// A field declared as the UITweener base gets a TweenScale instead.
			Type t = f.FieldType == typeof(UITweener) ? typeof(TweenScale) : f.FieldType;
			// Fields that are already set are skipped, as are abstract types and types outside
			// GameObject's assembly. Value-type fields are never null, so they are always skipped.
			if (f.GetValue(c) != null || t.Assembly != typeof(GameObject).Assembly || t.IsAbstract) continue;
			// GameObject and Transform fields get a new child named after the field. Other engine
			// types that are not components are left unset.
			if (t == typeof(GameObject)) f.SetValue(c, Obj(f.Name, c.transform));
			else if (t == typeof(Transform)) f.SetValue(c, Obj(f.Name, c.transform).transform);
			else if (typeof(Component).IsAssignableFrom(t))
			{
				Component nc = Obj(f.Name, c.transform).AddComponent(t);
				// Disabled so it waits for Play, the same as tweens made by Tw.
				if (nc is UITweener) ((UITweener)nc).enabled = false;
				f.SetValue(c, nc);
			}
		}
	}
}
