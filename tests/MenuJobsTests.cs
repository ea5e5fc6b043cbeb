using System;
using UnityEngine;
using Muneris.VirtualStore;
using Xunit;
using static TestGame;
using State = GameController.gameState;
using Gui = GuiEvents.GuiEventType;

// Jobs 10-18 of DESIGN.md: game over, pause, missions, lucky draw, energy, purchases, shop, corner run.
public class MenuJobsTests
{
	/// <summary>
	/// Reads GameScene.Game again on each access, so it follows the new controller after
	/// TestGame.Start runs a second time, as in the energy test.
	/// </summary>
	internal static GameController Game { get { return GameScene.Game; } }

	// Armour carries the runner past obstacles until it holds coins, whatever the road; then the next one ends the run.
	internal static void RunWithCoinsToGameOver(Action start)
	{
		// Nine of each armour item, all equipped, are set before start runs, so the run already
		// begins armoured; start is whatever action begins the run.
		PlayerData.utilsHelmet = PlayerData.utilsShield = PlayerData.utilsBoots = 9;
		PlayerData.isUtilsHelmetEquipied = PlayerData.isUtilsShieldEquipied = PlayerData.isUtilsBootsEquipied = true;
		start();
		// Stops waiting once the run holds coins, or once it has ended without any; in that case
		// the coin assert below fails.
		Until(() => GameScene.State == State.playing && Game.currentCoins > 0 || GameScene.State == State.gameOver);
		// Zeroing the three armour healths takes the protection away, so the next obstacle ends
		// the run; up to 90 seconds are allowed for that.
		Game.HealthHelm = Game.HealthShield = Game.HealthBoots = 0;
		Until(() => GameScene.State == State.gameOver, 90f);
		Assert.Equal(State.gameOver, GameScene.State);
		Assert.True(Game.currentCoins > 0);
	}

	[Fact]
	public void GameOver_SavesStatsShowsDeathAndLeadsOn()
	{
		TestGame.Start("GameOver");
		RunWithCoinsToGameOver(() => TestGame.Gui(Gui.TapToStart));
		// The asserts expect a save with no earlier games or coins: the run's score becomes the
		// best score, and its coins become both the currency and the lifetime total.
		int score = Game.currentScore, coins = Game.currentCoins;
		Assert.Equal(score, PlayerData.highestScore);
		Assert.Equal(coins, PlayerData.currency);
		Assert.Equal(coins, PlayerData.totalCoins);
		Assert.Equal(1, PlayerData.totalGames);
		Assert.Equal(Game.playerController.distanceTravelled, PlayerData.longestRun);
		// The labels are checked after one more frame. The score label is the score padded to four
		// digits, so 57 shows as "0057".
		EngineHost.Frame();
		Assert.Contains(Game.playerController.deathReason.ToString(), Game.gameoverDeathReason.text);
		Assert.Equal(score.ToString("D4"), Game.gameOverTopScoreLabel.text);
		// From game over, Next leads to the character store and Back leads to the start menu; a
		// tap there then begins the opening of a new run.
		TestGame.Gui(Gui.GameOverNext);
		Assert.Equal(State.characterStore, GameScene.State);
		TestGame.Gui(Gui.BackMenuFromCharacterStore);
		Assert.Equal(State.startMenu, GameScene.State);
		TestGame.Gui(Gui.TapToStart);
		Assert.Equal(State.opening, GameScene.State);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void PauseResumeBackKeyAndQuitDialog()
	{
		TestGame.Start("Pause");
		TestGame.Gui(Gui.TapToStart);
		Until(() => GameScene.State == State.playing);
		// Escape during play pauses the game and puts the Pause view on top.
		Key(KeyCode.Escape);
		Assert.Equal(State.pauseMenu, GameScene.State);
		Assert.Equal(UIViewType.Pause, GameScene.Menu.GetTopView());
		// Two seconds of engine time pass while paused and the distance must stay the same, which
		// shows the run is frozen.
		int distance = Game.playerController.distanceTravelled;
		EngineHost.Run(2f);
		Assert.Equal(distance, Game.playerController.distanceTravelled);
		Key(KeyCode.Escape);
		Assert.Equal(State.playing, GameScene.State);
		Assert.False(GameScene.Menu.ContainsView(UIViewType.Pause));
		// Losing and regaining application focus while playing leaves the game paused.
		EngineHost.ApplicationFocus(false);
		EngineHost.ApplicationFocus(true);
		Assert.Equal(State.pauseMenu, GameScene.State);
		TestGame.Gui(Gui.Resume);

		// with the countdown on, play goes on when the Resume view's countdown ends
		GameController.d_setPauseMode(2);
		TestGame.Gui(Gui.Pause);
		TestGame.Gui(Gui.Resume);
		Assert.Equal(State.resumeCountDown, GameScene.State);
		Assert.Equal(UIViewType.Resume, GameScene.Menu.currentView);
		// Until returns whether its condition came true in time, so the countdown must end within
		// 1 second.
		Assert.True(TestGame.Until(() => GameScene.State == State.playing, 1f));

		// restart from the pause menu saves the run's stats and shows the game-over page
		TestGame.Gui(Gui.Pause);
		TestGame.Gui(Gui.Restart);
		Assert.Equal(State.gameOver, GameScene.State);
		// totalGames is 1, so the pauses and resumes before this did not count a game; only
		// Restart counted one.
		Assert.Equal(1, PlayerData.totalGames);
		TestGame.Gui(Gui.BackMenuFromGameOver);
		Assert.Equal(State.startMenu, GameScene.State);

		// Escape on the start menu opens the yes/cancel dialog with the quit question.
		Key(KeyCode.Escape);
		Assert.True(MenuController.isShowingYesCancelDialog);
		Assert.Equal("Quit the game?", GameScene.Menu.ui_YESCANCEL.uiLabel_YesCancel_desc.text);
		TestGame.Gui(Gui.Options); // menu buttons do nothing under the dialog
		Assert.Equal(State.startMenu, GameScene.State);
		// Yes on the dialog requests quitting, which shows up as Application.quitRequested.
		Click("YesCancelYes");
		Assert.True(Application.quitRequested);
		// Another Escape closes the dialog again.
		Key(KeyCode.Escape);
		Assert.False(MenuController.isShowingYesCancelDialog);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Missions_ProgressRewardMultiplierAndPage()
	{
		TestGame.Start("Missions");
		// With the lizard unlocked, reaching play completes the Char2 mission. Its coin reward
		// then makes up the whole currency, the multiplier becomes 2, and the menu shows the
		// multiplier as "x2".
		PlayerData.setCharacterUnlocked("lizard", true);
		TestGame.Gui(Gui.TapToStart);
		Until(() => GameScene.State == State.playing);
		MissionReward reward = GameScene.Setting.getMissionReward(MissionsController.MissionList.Char2);
		Assert.True(PlayerData.getMission(MissionsController.MissionList.Char2));
		Assert.Equal(reward.coinQuantity, PlayerData.currency);
		Assert.Equal(2, Game.currentMultiplier);
		Assert.Equal("x2", GameScene.Menu.GetProperty(UIPropertyType.string_Multiplier));
		TestGame.Gui(Gui.Pause);
		TestGame.Gui(Gui.MainMenu);
		TestGame.Gui(Gui.Mission);
		Assert.Equal(State.missions, GameScene.State);
		// missionBtnList holds one row per mission, as many as the value of NONE, and each row
		// sits at the index of its MissionList value.
		var rows = GameScene.Find("View_Mission").GetComponent<MissionsViewController>().missionBtnList;
		Assert.Equal((int)MissionsController.MissionList.NONE, rows.Count);
		Mission row = rows[(int)MissionsController.MissionList.Char2].GetComponent<Mission>();
		// The Char2 row shows its done mark, its name and the reward as "<n> coins", while the
		// Score100M row is still not done.
		Assert.True(row.go_Done.activeSelf);
		Assert.Equal("A Companion", row.uiLabel_Name.text);
		Assert.Equal(reward.coinQuantity + " coins", row.uiLabel_Reward.text);
		Assert.False(rows[(int)MissionsController.MissionList.Score100M].GetComponent<Mission>().go_Done.activeSelf);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void LuckyDraw_Pays500AndCreditsAPrize()
	{
		TestGame.Start("LuckyDraw");
		// The draw starts from 1000 coins; the 500 that confirming takes shows in the currency at
		// once.
		PlayerData.currency = 1000;
		TestGame.Gui(Gui.WinPrize);
		Assert.Equal(State.dailyBonus, GameScene.State);
		TestGame.Gui(Gui.ConfirmWinPrize);
		Assert.Equal(500, PlayerData.currency);
		DailyBonusController draw = DailyBonusController.instance;
		// The prize appears later in the label as "+N". The test waits up to 5 seconds, then trims
		// the plus sign before parsing, so "+250" gives 250.
		Until(() => draw.uiLabel_IncreaseItem.text.Length > 0, 5f);
		int prize = int.Parse(draw.uiLabel_IncreaseItem.text.TrimStart('+'));
		// The prize must be one of bonusCoins3. totalCoins equals the prize alone, because the
		// 1000 set directly on currency never counted as earned.
		Assert.Contains(prize, draw.bonusCoins3);
		Assert.Equal(500 + prize, PlayerData.currency);
		Assert.Equal(prize, PlayerData.totalCoins);
		// the chest done, the prize button is used up
		Until(() => !Game.winPrizeButton.collider.enabled, 5f);
		Assert.Equal("egg04Preview", Game.winPrizeButton.GetComponent<UISprite>().spriteName);

		// With 499 coins, one short of the 500 price, confirming takes nothing and switches to
		// notEnoughCoins.
		PlayerData.currency = 499;
		TestGame.Gui(Gui.ConfirmWinPrize);
		Assert.Equal(499, PlayerData.currency);
		Assert.Equal(State.notEnoughCoins, GameScene.State);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Energy_SpendRechargeViewsAndBuy()
	{
		TestGame.Start("Energy");
		GameObject[] icons = GameScene.Find("View_Title").GetComponent<EnergyViewController>().counters;
		// Starting a run spends one energy point, leaving 4, and 4 counter icons are active.
		TestGame.Gui(Gui.TapToStart);
		Assert.Equal(4, PlayerData.energy);
		Assert.Equal(4, Array.FindAll(icons, o => o.activeSelf).Length);

		// points charged while the game was closed are granted at the next start, and the part of a period already run is kept
		TestGame.Gui(Gui.Pause);
		TestGame.Gui(Gui.MainMenu);
		PlayerData.energy = 2;
		// The charge start is set 2400 s back, and the game is quit and restarted on the same
		// save. The asserts imply 1080 s per point: 2400 s covers two points (2160 s) plus 240 s,
		// so energy goes from 2 to 4 and about 1080 − 240 = 840 s remain. The 837–840 range allows
		// for time spent restarting.
		PlayerData.energyChargeStartTime = TimeManager.GetCurrentDateTime().AddSeconds(-2400).ToString();
		EngineHost.ApplicationQuit();
		TestGame.Start("Energy", keepSave: true);
		Assert.Equal(4, PlayerData.energy);
		EnergyController charger = EnergyController.GetInstance();
		Assert.InRange(charger.getChargeRemainingSeconds(), 837f, 840f);
		// while the game runs, the next point comes once its period has passed (240 s of it are already run)
		charger.rechargeSec = 200f;
		EngineHost.Run(1.5f);
		Assert.Equal(5, PlayerData.energy);

		// With no energy, a tap stays on the start menu and opens the AddEnergy view instead of
		// starting a run.
		PlayerData.energy = 0;
		TestGame.Gui(Gui.TapToStart);
		Assert.Equal(State.startMenu, GameScene.State);
		Assert.Equal(UIViewType.AddEnergy, GameScene.Menu.GetTopView());
		// One gem buys the refill up to 5 energy and closes the AddEnergy view.
		PlayerData.gems = 1;
		Click("BuyEnergyButton");
		Assert.Equal(5, PlayerData.energy);
		Assert.Equal(0, PlayerData.gems);
		Assert.False(GameScene.Menu.ContainsView(UIViewType.AddEnergy));
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void InAppPurchase_UnpaidClosesLoadingAndPaidMessagesGrant()
	{
		TestGame.Start("Purchase");
		TestGame.Gui(Gui.IAP);
		Assert.Equal(State.IAP, GameScene.State);
		// The handler records whether the StoreLoading view is showing at the moment
		// OnPurchaseLoading is raised. It is removed in finally because the event is static, so it
		// cannot carry over into later tests even if Click throws.
		bool loading = false;
		Action onLoading = () => loading = GameScene.Menu.ContainsView(UIViewType.StoreLoading);
		PurchaseController.OnPurchaseLoading += onLoading;
		try { Click("Pack2"); }
		finally { PurchaseController.OnPurchaseLoading -= onLoading; }
		// By the time Click returns, the unpaid purchase has already failed. The loading view is
		// gone, back is unblocked, and a "Purchase Failed" pop-up shows with no coins granted.
		Assert.True(loading);
		Assert.False(GameScene.Menu.ContainsView(UIViewType.StoreLoading));
		Assert.False(Game.blockBackBtn);
		Assert.True(GameScene.Menu._isPopUp);
		Assert.Equal("Purchase Failed", GameScene.Menu.uiLable_PopUp.text);
		Assert.Equal(0, PlayerData.currency);
		MenuController.ClosePopUp();

		// DeliverProductMessageForTest feeds in a product message as if it had been paid. Coins
		// are added to the currency, and the pop-up shows the amount followed by the message text
		// on a second line.
		VirtualStore.DeliverProductMessageForTest("coins", 6000, "Thanks");
		Assert.Equal(6000, PlayerData.currency);
		Assert.Equal("You've received 6000 Coins!\nThanks", GameScene.Menu.uiLable_PopUp.text);
		VirtualStore.DeliverProductMessageForTest("Gem", 5);
		Assert.Equal(5, PlayerData.gems);
		VirtualStore.DeliverProductMessageForTest("panda", 1);
		Assert.True(PlayerData.getCharacterUnlocked("panda"));
		// A product the game does not know changes neither coins nor gems.
		VirtualStore.DeliverProductMessageForTest("unknown", 1);
		Assert.Equal(6000, PlayerData.currency);
		Assert.Equal(5, PlayerData.gems);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void CharacterShop_BrowseSelectBuyAndNotEnough()
	{
		TestGame.Start("Shop");
		TestGame.Gui(Gui.CharacterStore);
		Assert.Equal(State.characterStore, GameScene.State);
		CharacterShopController shop = CharacterShopController.GetInstance();
		// Next shows the lizard at 5000 coins; choosing it with no coins leads to notEnoughCoins
		// and leaves it locked.
		Click("CharacterShopBtnNext");
		Assert.Equal("lizard", shop.uiLabel_Name.text);
		Assert.Equal("5000", shop.uiLabel_Price.text);
		Click("CharacterShopBtnthisChar");
		Assert.Equal(State.notEnoughCoins, GameScene.State);
		Assert.False(PlayerData.getCharacterUnlocked("lizard"));
		TestGame.Gui(Gui.ToPreviousState);
		Assert.Equal(State.characterStore, GameScene.State);
		// With 6000 coins the purchase costs 5000 and leaves 1000. The lizard becomes the current
		// character and is marked as selected.
		PlayerData.currency = 6000;
		Click("CharacterShopBtnthisChar");
		Assert.Equal(1000, PlayerData.currency);
		Assert.Equal("lizard", PlayerData.currentCharacter);
		Assert.True(shop.go_Selected.activeSelf);

		// The rabbit costs gems. With none, the NotEnoughGems view opens; with 10 gems, buying it
		// spends all 10.
		Click("CharacterShopBtnNext");
		Assert.Equal("rabbit", shop.uiLabel_Name.text);
		Click("CharacterShopBtnthisChar");
		Assert.Equal(UIViewType.NotEnoughGems, GameScene.Menu.GetTopView());
		TestGame.Gui(Gui.RemoveView);
		PlayerData.gems = 10;
		Click("CharacterShopBtnthisChar");
		Assert.Equal(0, PlayerData.gems);
		Assert.Equal("rabbit", PlayerData.currentCharacter);

		// The panda is priced in money. Choosing it neither unlocks it nor leaves a loading view;
		// only the delivered product message unlocks it and makes it current.
		Click("CharacterShopBtnNext");
		Assert.Equal("USD 2.99", shop.uiLabel_Price.text);
		Click("CharacterShopBtnthisChar");
		Assert.False(PlayerData.getCharacterUnlocked("panda"));
		Assert.False(GameScene.Menu.ContainsView(UIViewType.StoreLoading));
		MenuController.ClosePopUp();
		VirtualStore.DeliverProductMessageForTest("panda", 1);
		Assert.Equal("panda", PlayerData.currentCharacter);

		// Two steps back lead to the owned lizard, and choosing it makes it current again. Leaving
		// the store hands that choice to the player controller.
		Click("CharacterShopBtnPrevious");
		Click("CharacterShopBtnPrevious");
		Click("CharacterShopBtnthisChar");
		Assert.Equal("lizard", PlayerData.currentCharacter);
		TestGame.Gui(Gui.BackMenuFromCharacterStore);
		Assert.Equal("lizard", Game.playerController.playerCharacter);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void StorePublicCalls_BuyWithEnoughMoney()
	{
		TestGame.Start("Store");
		// Coins go 1000 − 100 (resurrect) − 300 (shield) − 500 (win prize) = 100, and gems go 10 −
		// 2 (magnet) − 1 (energy) = 7, as asserted at the end.
		PlayerData.currency = 1000;
		PlayerData.gems = 10;
		PurchaseController store = PurchaseController.GetInstance();
		store.tryBuyUtil(new UtilMapping { type = StoreUtil.UtilityType.Resurrect, currency = CurrencyType.Coin, cost = 100 });
		Assert.Equal(1, PlayerData.utilsResurrect);
		int magnet = PlayerData.powerupMagnet;
		store.tryBuyPowerup(new PowerupMapping { type = PowerupsController.PowerupType.Magnet, level = magnet + 1, currency = CurrencyType.Gem, cost = 2 });
		Assert.Equal(magnet + 1, PlayerData.powerupMagnet);
		Assert.True(store.tryBuyUpgrade(new UpgradeMapping { type = UpgradeBtnController.UtilityType.Shield, level = 1, currency = CurrencyType.Coin, cost = 300 }));
		Assert.Equal(1, PlayerData.utilsShield);
		// Buying shield level 1 a second time is refused, so only one 300 is taken.
		Assert.False(store.tryBuyUpgrade(new UpgradeMapping { type = UpgradeBtnController.UtilityType.Shield, level = 1, currency = CurrencyType.Coin, cost = 300 }));
		Assert.True(store.tryBuyEnergy());
		Assert.Equal(10, PlayerData.energy);
		Assert.True(store.tryBuyWinPrize());
		Assert.Equal(100, PlayerData.currency);
		Assert.Equal(7, PlayerData.gems);
		// Calling the store methods directly leaves the menu on the start menu.
		Assert.Equal(State.startMenu, GameScene.State);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void CornerRun_VideoCreditsAnHourAndRunsWithMagnifiedCoins()
	{
		// The config passed in settings turns corner run on, with a coin magnifier of 3 and 2
		// credit hours, and it lists the playcornermodebyvideo takeover.
		TestGame.Start("Corner", settings: ("MUNERIS_CONFIG", "{\"cargo\": {\"IsCornerRunEnabled\": true, \"CornerCoinMagnifier\": 3, "
			+ "\"CornerCoinCreditHour\": 2, \"NextButtonHeyzap\": false}, \"takeovers\": [\"playcornermodebyvideo\"]}"));
		try
		{
			Assert.True(GameScene.Find("CornerRunButton").activeSelf);
			TestGame.Gui(Gui.CornerRun);
			Assert.Contains("3x", GameScene.Menu.ui_Corner_desc2.text);
			Assert.NotEqual(string.Empty, GameScene.Menu.ui_Corner_desc4.text);
			// The run starts from Yes on the big dialog. That closes the dialog, grants a
			// corner-run credit lasting 2 hours (checked as 1.9–2.0 hours left), switches to
			// corner mode and enters the opening.
			RunWithCoinsToGameOver(() =>
			{
				Click("BigYesCancelYes");
				Assert.False(MenuController.isShowingYesCancelDialog);
				Assert.True(PlayerData.hasCornerRunCredit);
				Assert.InRange((PlayerData.cornerRunCreditTimeLimit - DateTime.Now).TotalHours, 1.9, 2.0);
				Assert.True(GameController.isCornerRun);
				Assert.Equal(State.opening, GameScene.State);
			});
			// With the magnifier at 3, the coin total must be a multiple of 3; for example, 4
			// coins picked up give 12.
			Assert.Equal(0, Game.currentCoins % 3);
			// The corner run's score goes to its own best score, while the normal best score stays
			// 0.
			Assert.Equal(Game.currentScore, PlayerData.highestScore_CornerRun);
			Assert.Equal(0, PlayerData.highestScore);
			TestGame.NoScriptErrors();
		}
		finally { GameController.currentGameMode = GameMode.Normal; }
	}
}
