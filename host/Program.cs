/*
 * Drives the game from a line-based script. Main hooks printers onto the game's static events,
 * builds the scene and runs half a second of frames, then reads commands until input ends, quit is
 * given, or the game requests quit. Every command except quit and restart queues input or calls
 * into the game and then advances at least one frame with Step (restart's frames come from Start).
 * Step also runs Watch, which prints widget changes that raise no event, and Reported prints
 * analytics events from a running index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The engine player's part: builds the scene, runs frames and takes one command a line from
/// standard input. What the game does is printed to standard output as it happens; engine logs go
/// to standard error.
/// </summary>
static class Program
{
	/// <summary>
	/// The last text printed for the popup, dialog, lucky-draw prize and ad; Changed compares new
	/// text against these.
	/// </summary>
	static string _popUp, _dialog, _bonus, _ad;
	/// <summary>
	/// Set after the tutorial handler is added so that a restart does not add it a second time.
	/// </summary>
	static bool _tutorialHooked;
	/// <summary>
	/// The number of analytics events already printed, used as the next index into the reported
	/// list.
	/// </summary>
	static int _reported;

	static void Main()
	{
		// Subscribed before Start so that state and view changes during the first build and frames
		// are printed too.
		Listen();
		Start();
		string line;
		// Reaching the end of input ends the loop the same way quit does.
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			// Blank lines and lines starting with # are skipped without printing or stepping.
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Out("> " + line);
			try
			{
				// Split on any whitespace with empty parts dropped. The loop ends after this
				// command if it returns false or if the game asked to quit during its frames.
				if (!Command(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) || Application.quitRequested) break;
			}
			catch (Exception e)
			{
				// a call the host made itself threw (the engine catches those inside frames)
				Out("exception: " + e.GetType().Name + ": " + e.Message);
				Console.Error.WriteLine(e);
			}
		}
		// On leaving the loop, the engine's quit handlers run, and any analytics events they
		// report are printed before the final line.
		if (Application.quitRequested) Out("the game quit");
		EngineHost.ApplicationQuit();
		Reported();
		Out("quit");
	}

	static void Start()
	{
		// The engine is reset before Build so the new scene starts from a cleared engine.
		EngineHost.Reset();
		GameScene.Build();
		// its static constructor reads the saves, so it is first touched once they are ready
		if (!_tutorialHooked) RoadTutorialController.OnRoadTutorialTriggered += (i, d) => Out("road tutorial " + i);
		_tutorialHooked = true;
		GPGManager.authenticationSucceededEvent += id => Out("play games signed in: " + id);
		// Half a second of frames lets the scene finish starting up before the first command is
		// read.
		Run(0.5f);
	}

	static void Out(string s)
	{
		Console.WriteLine(s);
	}

	static void Step()
	{
		EngineHost.Frame();
		Watch();
	}

	static void Run(float seconds)
	{
		// Always steps at least once, so wait 0 runs exactly one frame. The 1e-4 margin treats a
		// time within 0.0001 s of the end as already reached.
		double end = Time.time + seconds;
		do Step(); while (Time.time < end - 1e-4);
	}

	/// <summary>
	/// What one object shows: active or not, its label, sprite, colour, sound and animation.
	/// </summary>
	static void ShowObject(string name)
	{
		GameObject go = GameScene.Find(name);
		// Inactive objects are still described, as long as Find returns them.
		if (go == null) { Out("no object: " + name); return; }
		string s = name + (go.activeInHierarchy ? " (active)" : " (inactive)");
		UILabel label = go.GetComponent<UILabel>();
		if (label != null) s += ", text \"" + label.text + "\"" + (label.font != null ? ", font " + label.font.name : "");
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null) s += ", sprite " + sprite.spriteName;
		UnityEngine.UI.Image image = go.GetComponent<UnityEngine.UI.Image>();
		if (image != null) s += ", image " + (image.sprite != null ? image.sprite.name : "-");
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget != null) s += ", colour " + widget.color;
		AudioSource source = go.GetComponent<AudioSource>();
		if (source != null) s += ", sound " + (source.clip != null ? source.clip.name : "-") + " at volume " + source.volume.ToString("0.00") + " pitch " + source.pitch.ToString("0.00");
		Animation animation = go.GetComponent<Animation>();
		// Lists every enabled animation state, so more than one clip can appear.
		if (animation != null)
			foreach (AnimationState state in animation)
				if (state.enabled) s += ", playing " + state.name;
		Out(s);
	}

	/// <summary>
	/// The value for send: none, an int, a text, or a record (such as a store mapping) whose public
	/// fields take the values in order.
	/// </summary>
	static object Arg(GameObject go, string[] a)
	{
		// Fewer than four words (send, object, method) means the method is called with no
		// argument.
		if (a.Length < 4) return null;
		Type p = null;
		// Searches every behaviour for a public method of that name with one parameter; a later
		// match overrides an earlier one.
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			System.Reflection.MethodInfo m = mb.GetType().GetMethod(a[2]);
			if (m != null && m.GetParameters().Length == 1) p = m.GetParameters()[0].ParameterType;
		}
		// Class parameters other than string and object are built as records. Each public field,
		// in the order GetFields returns them, takes the next word: enums are parsed ignoring
		// case, and other values are converted with the invariant culture. Fields left without a
		// word keep their defaults, and extra words are ignored.
		if (p != null && p.IsClass && p != typeof(string) && p != typeof(object))
		{
			object record = Activator.CreateInstance(p);
			System.Reflection.FieldInfo[] fields = p.GetFields();
			for (int i = 0; i < fields.Length && i + 3 < a.Length; i++)
				fields[i].SetValue(record, fields[i].FieldType.IsEnum ? Enum.Parse(fields[i].FieldType, a[i + 3], true)
					: Convert.ChangeType(a[i + 3], fields[i].FieldType, System.Globalization.CultureInfo.InvariantCulture));
			return record;
		}
		int n;
		// Otherwise, a whole number is passed as an int even when the method takes text. Anything
		// else is passed as the remaining words joined with single spaces, so "send Obj setText
		// hello  world" passes "hello world".
		return int.TryParse(a[3], out n) ? (object)n : string.Join(" ", a, 3, a.Length - 3);
	}

	/// <summary>
	/// One command; false to stop.
	/// </summary>
	static bool Command(string[] a)
	{
		// Only the command word is lower-cased; arguments keep their case for object names and
		// method names.
		string cmd = a[0].ToLowerInvariant(), arg = a.Length > 1 ? a[1] : null;
		switch (cmd)
		{
			case "left": Key(KeyCode.LeftArrow); break;
			case "right": Key(KeyCode.RightArrow); break;
			case "up": Key(KeyCode.UpArrow); break;
			case "down": Key(KeyCode.DownArrow); break;
			case "back": Key(KeyCode.Escape); break;
			case "tap":
				// A tap queues a mouse press plus a Began and an Ended touch. Each touch takes its
				// own frame, so a tap spends two frames.
				Input.QueueMouseButtonDown(0);
				Touch(TouchPhase.Began, Vector2.zero);
				Touch(TouchPhase.Ended, Vector2.zero);
				break;
			case "swipe":
				// The index picks a direction: left gives (-1,0), right (1,0), up (0,1) and down
				// (0,-1). The touch then moves 150 units from the screen centre over three frames.
				int dir = Array.IndexOf(new[] { "left", "right", "up", "down" }, arg);
				Vector2 d = dir < 0 ? Vector2.zero : new Vector2(dir == 0 ? -1f : dir == 1 ? 1f : 0f, dir == 2 ? 1f : dir == 3 ? -1f : 0f);
				if (dir < 0) { Out("swipe left|right|up|down"); Step(); break; }
				Touch(TouchPhase.Began, Vector2.zero);
				Touch(TouchPhase.Moved, d * 150f);
				Touch(TouchPhase.Ended, d * 150f);
				break;
			case "gui":
				GuiEvents.GuiEventType ev;
				// This only prints a notice; the event is still sent to the game.
				if (GameScene.Menu._isPopUp || MenuController.isShowingYesCancelDialog) Out("(a popup or dialog is open: the game ignores menu events until it closes)");
				if (arg != null && Enum.TryParse(arg, true, out ev)) GameScene.Game.guiEvent(ev);
				else Out("unknown gui event: " + arg);
				Step();
				break;
			case "click":
			case "send":
				// click and send share the lookup and checks. On an InputBtn, click sends
				// OnPress(true) instead of OnClick.
				GameObject go = arg == null ? null : GameScene.Find(arg);
				if (go == null) Out("no object: " + arg);
				else if (!go.activeInHierarchy) Out(arg + " is not active");
				else if (cmd == "send" && a.Length < 3) Out("send <object> <method> [arg]");
				else if (cmd == "send")
				{
					go.SendMessage(a[2], Arg(go, a));
				}
				else if (go.GetComponent<InputBtn>() != null) go.SendMessage("OnPress", true);
				else go.SendMessage("OnClick");
				Step();
				break;
			case "wait":
				float s;
				// Parsed with the invariant culture, so the decimal point is always a dot;
				// negative values fall through to the usage line.
				if (arg != null && float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out s) && s >= 0) Run(s);
				else { Out("wait <seconds>"); Step(); }
				break;
			case "show": if (arg == null) Show(); else ShowObject(arg); Step(); break;
			case "missions":
				foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Mission)))
				{
					Mission r = (Mission)o;
					Out((r.go_Done.activeSelf ? "[done] " : "[    ] ") + r.uiLabel_Name.text + ": " + r.uiLabel_Info.text + " (" + r.uiLabel_Reward.text + ")");
				}
				Step();
				break;
			case "ranking":
				foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(FacebookBtnInfo)))
				{
					FacebookBtnInfo r = (FacebookBtnInfo)o;
					Out(r.uiLabel_Rank.text + ". " + r.uiLabel_UserName.text + " " + r.uiLabel_Score.text);
				}
				Step();
				break;
			case "pausemode":
				int mode;
				// A missing argument fails the parse and prints the usage line.
				if (int.TryParse(arg, out mode)) GameController.d_setPauseMode(mode);
				else Out("pausemode 1 (resume at once) | 2 (after a countdown)");
				Step();
				break;
			case "close": MenuController.ClosePopUp(); Step(); break;
			case "pause": EngineHost.ApplicationFocus(false); EngineHost.ApplicationPause(true); Step(); break;
			case "resume": EngineHost.ApplicationPause(false); EngineHost.ApplicationFocus(true); Step(); break;
			case "control":
				GameControlType ct;
				if (arg != null && Enum.TryParse(arg, true, out ct)) GameScene.Setting.gameCharSceneInfo.gameControlType = ct;
				else Out("control Swipe|Button|Tilt");
				Step();
				break;
			// Runs the quit handlers and prints pending analytics, then rebuilds the scene;
			// Start's own frames replace the usual single Step.
			case "restart": EngineHost.ApplicationQuit(); Reported(); Start(); break;
			case "quit": return false;
			case "help":
				Out("left right up down back tap | swipe <dir> | gui <GuiEventType> | click <object> | send <object> <method> [arg ...] | wait <s> | show [object] | missions | ranking"
					+ " | pausemode 1|2 | close (popup) | pause | resume | control Swipe|Button|Tilt | restart | quit");
				Step();
				break;
			default: Out("unknown command: " + a[0] + " (help lists them)"); Step(); break;
		}
		return true;
	}

	static void Key(KeyCode k)
	{
		Input.QueueKeyDown(k);
		Step();
	}

	/// <summary>
	/// A touch from the middle of the screen, offset by d, for one frame.
	/// </summary>
	static void Touch(TouchPhase phase, Vector2 d)
	{
		Touch t = new Touch();
		t.phase = phase;
		// Touches are placed relative to the middle of the screen.
		t.position = new Vector2(Screen.width / 2f, Screen.height / 2f) + d;
		Input.QueueTouch(t);
		Step();
	}

	static void Show()
	{
		GameController g = GameScene.Game;
		PlayerController p = g.playerController;
		// Lists owned views in brackets only when there are any.
		Out("state " + g.currentGameState + ", view " + GameScene.Menu.currentView + ", top view " + GameScene.Menu.GetTopView()
			+ (GameScene.Menu.ownedViews.Count > 0 ? " [" + string.Join(",", GameScene.Menu.ownedViews) + "]" : ""));
		Out("score " + g.currentScore + ", run coins " + g.currentCoins + ", distance " + (p != null ? p.distanceTravelled : 0)
			+ ", speed " + (p != null ? p.playerSpeed.ToString("0.00") : "-") + ", action " + (p != null ? p.currentAction.ToString() : "-")
			+ ", stamina " + g._CurrentStamina.ToString("0.0") + "/" + GlobalSettings.GetInstance().staminaPerGame + ", multiplier x" + g.currentMultiplier + ", music " + (g.audio.clip != null ? g.audio.clip.name : "-"));
		if (p != null && p.currentCell != null)
		{
			string road = "";
			// Looks at the three cells ahead of the player's cell and skips any that getCell
			// returns as null.
			for (int i = 1; i <= 3; i++)
			{
				RoadCell c = RoadController.GetInstance().getCell(p.currentCell.index + i);
				road += c == null ? "" : ", " + c.type;
			}
			Out("cell " + p.currentCell.type + " at " + p.cellProgress.ToString("0.00") + ", tilt " + p.tilt.ToString("0.0") + ", ahead" + road.TrimStart(','));
		}
		Out("currency " + PlayerData.currency + ", gems " + PlayerData.gems + ", energy " + PlayerData.energy + ", high score " + PlayerData.highestScore
			+ ", character " + PlayerData.currentCharacter + ", analytics sent " + Muneris.AppEvent.AppEvents.Reported.Count + ", time " + Time.time.ToString("0.0"));
		if (g.currentGameState == GameController.gameState.characterStore) Out("shop: " + CharacterShopController.GetInstance().uiLabel_Name.text + ", " + CharacterShopController.GetInstance().uiLabel_Price.text);
		if (g.currentGameState == GameController.gameState.gameOver) Out("game over: " + g.gameoverDeathReason.text + ", top score " + g.gameOverTopScoreLabel.text);
	}

	/// <summary>
	/// The static events the game raises, printed one line each.
	/// </summary>
	static void Listen()
	{
		// Each handler prints one line per event as it happens during a frame.
		GameController.OnGameStateChanged += (a, b) => Out("state " + a + " -> " + b);
		GameController.OnNewHighscore += s => Out("new high score " + s);
		GameController.OnStarSegmentLevelChanged += n => Out("star combo level " + n);
		MenuController.OnViewAdded += v => Out("view + " + v);
		MenuController.OnViewRemoved += v => Out("view - " + v);
		MissionsController.OnMissionCompleted += m => Out("mission completed: " + m + " (" + MissionsController.getMissionName(m) + ")");
		RoadController.OnThemeChangeCompleted += t => Out("theme " + t.themeName + " (music " + t.BGM + ")");
		PlayerController.PlayerEvent += (e, p) =>
		{
			// Ignores events from any PlayerController other than the current game's player.
			if (!GameScene.Game || p != GameScene.Game.playerController) return;
			if (e == PlayerController.playerEventType.playerStumbled) Out("stumble");
			if (e == PlayerController.playerEventType.CellMessage) Out("message: " + p.currentCell.cellMessage);
			if (e == PlayerController.playerEventType.stopped) Out("death: " + p.deathReason);
		};
		PowerupsController.PowerupEvent += (t, pos, v) => Out("power-up " + t);
		// a hit taken by the equipment shows only in its health
		GameController.OnHealthHelmChanged += h => { if (GameScene.State == GameController.gameState.playing && h < PlayerData.utilsHelmet) Out("helmet took a hit, health " + h); };
		GameController.OnHealthShieldChanged += h => { if (GameScene.State == GameController.gameState.playing && h < PlayerData.utilsShield) Out("shield took a hit, health " + h); };
		GameController.OnHealthBootsChanged += h => { if (GameScene.State == GameController.gameState.playing && h < PlayerData.utilsBoots) Out("boots took a hit, health " + h); };
		PurchaseController.OnPurchaseLoading += () => Out("purchase started");
		PurchaseController.OnPurchaseFinished += () => Out("purchase finished");
		PurchaseController.OnPurchaseCancelled += () => Out("purchase cancelled");
		PurchaseController.OnPurchaseFailed += () => Out("purchase failed");
		PurchaseController.OnFinishPurchaseChar += c => Out("character unlocked: " + c);
		PlayerData.OnEnergyChanged += n => Out("energy " + n);
		FBLeaderboardController.OnScoresGet += ls =>
		{
			// Rank numbers come from list position, and the current player's entry is marked
			// "(you)".
			for (int i = 0; i < ls.Count; i++)
				Out("ranking " + (i + 1) + ". " + ls[i].name + " " + ls[i].score + (FBLeaderboardController.GetInstance().isCurrentPlayer(ls[i].fbID) ? " (you)" : ""));
		};
	}

	/// <summary>
	/// Popups, dialogs and the lucky-draw prize have no event: their widgets are watched.
	/// </summary>
	static void Watch()
	{
		MenuController m = GameScene.Menu;
		// Returns early until a scene has been built.
		if (!m) return;
		_popUp = Changed(_popUp, m.ui_POPUP.activeSelf ? m.uiLable_PopUp.text : null, "popup: ");
		// If both dialogs are active, the normal one takes precedence. The big one's text is made
		// from the four corner labels, with newlines turned into spaces.
		UIYesCancel d = m.ui_YESCANCEL.gameObject.activeSelf ? m.ui_YESCANCEL : m.ui_YESCANCEL_big.gameObject.activeSelf ? m.ui_YESCANCEL_big : null;
		string text = d == null ? null : (d == m.ui_YESCANCEL ? d.uiLabel_YesCancel_desc.text : string.Join(" / ", new[] { m.ui_Corner_desc1.text, m.ui_Corner_desc2.text, m.ui_Corner_desc3.text, m.ui_Corner_desc4.text }).Replace("\n", " "))
			+ " [" + d.uiLabel_Yes.text + " | " + d.uiLabel_No.text + "]";
		_dialog = Changed(_dialog, text, "dialog: ");
		// Looks the ad up by the name GameScene gave it, which only works while that name stays
		// the first one registered.
		GameObject ad = GameScene.Named["HardcodeAd"];
		_ad = Changed(_ad, ad.activeSelf ? ad.GetComponentInChildren<UISprite>().spriteName : null, "hard-coded ad: ");
		// Runs every frame, so analytics events appear right after the frame that reported them.
		Reported();
		DailyBonusController b = DailyBonusController.instance;
		// The prize is printed only while its label is enabled and not empty.
		_bonus = Changed(_bonus, b && b.uiLabel_IncreaseItem.enabled && b.uiLabel_IncreaseItem.text.Length > 0 ? b.uiLabel_IncreaseItem.text : null, "lucky draw prize: ");
	}

	/// <summary>
	/// The analytics events reported since the last call.
	/// </summary>
	static void Reported()
	{
		List<Muneris.AppEvent.AppEvents.ReportedEvent> sent = Muneris.AppEvent.AppEvents.Reported;
		// If the list has become shorter than the count, printing starts again from the first
		// entry.
		if (sent.Count < _reported) _reported = 0;
		for (; _reported < sent.Count; _reported++)
			Out("muneris event: " + sent[_reported].Name + (Muneris.Takeover.Takeovers.CheckAvailability(sent[_reported].Name) != null ? " (takeover shown)" : ""));
	}

	static string Changed(string old, string now, string prefix)
	{
		// Prints only changes. Going from text to null prints "closed", except for the lucky-draw
		// prize. For example, a popup showing "A" and then hidden prints "popup: A" and then
		// "popup: closed".
		if (now != null && now != old) Out(prefix + now);
		if (now == null && old != null && prefix != "lucky draw prize: ") Out(prefix + "closed");
		return now;
	}
}
