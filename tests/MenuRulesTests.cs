using UnityEngine;
using Xunit;
using State = GameController.gameState;
using Gui = GuiEvents.GuiEventType;
using Missions = MissionsController.MissionList;

// The rules under jobs 12-16: energy catch-up, lucky-draw tiers, mission unlock time, not-enough paths.
public class MenuRulesTests
{
	// Points charged while away are granted at the start up to five (the catch-up itself: MenuJobsTests' energy job).
	[Fact]
	public void Energy_CatchUpStopsAtFive()
	{
		TestGame.Start("EnergyAway");
		PlayerData.energy = 1;
		PlayerData.energyChargeStartTime = TimeManager.GetCurrentDateTime().AddSeconds(-36000).ToString();
		EngineHost.ApplicationQuit();
		TestGame.Start("EnergyAway", keepSave: true);
		Assert.Equal(5, PlayerData.energy);
	}

	// Tier 2 until a video is watched, then tier 0, 1, 2; each tier samples its own chance table.
	[Fact]
	public void LuckyDraw_TierTwoUntilAVideoThenRises()
	{
		TestGame.Start("LuckyDrawTiers");
		DailyBonusController draw = DailyBonusController.instance;
		draw.bonusCoins = new[] { 100 };
		draw.bonusCoinChances = new[] { 1f };
		draw.bonusCoins2 = new[] { 200, 250 };
		draw.bonusCoinChances2 = new[] { 0f, 1f };
		draw.bonusCoins3 = new[] { 300, 350 };
		draw.bonusCoinChances3 = new[] { 0f, 0f }; // short of 1: the last prize
		TestGame.Gui(Gui.WinPrize);
		System.Func<int> prize = () =>
		{
			PlayerData.currency = 500;
			TestGame.Gui(Gui.ConfirmWinPrize);
			EngineHost.Run(2f);
			return PlayerData.currency;
		};
		Assert.Equal(350, prize());
		MunerisCallback.watchedVideoAd = true;
		prize(); // tier 0 after the video: ServiceJobsTests' job 19
		Assert.Equal(250, prize());
		Assert.Equal(350, prize());
		TestGame.NoScriptErrors();
	}

	// Missions unlocked at finish are saved and rewarded only when the run ends (unlocked now: MenuJobsTests' missions job).
	[Fact]
	public void Missions_UnlockedAtFinish()
	{
		TestGame.Start("MissionsAtFinish");
		GlobalSettings.GetInstance().unlockMissionsAtFinish = true;
		PlayerData.setCharacterUnlocked("lizard", true);
		int reward = GameScene.Setting.getMissionReward(Missions.Char2).coinQuantity;
		TestGame.Gui(Gui.TapToStart);
		TestGame.Until(() => GameScene.State == State.playing);
		Assert.False(PlayerData.getMission(Missions.Char2));
		Assert.Equal(0, PlayerData.currency);
		TestGame.Until(() => GameScene.State == State.gameOver, 90f);
		Assert.True(PlayerData.getMission(Missions.Char2));
		Assert.Equal(reward + GameScene.Game.currentCoins, PlayerData.currency);
		TestGame.NoScriptErrors();
	}

	// Short of coins the not-enough-coins page opens; short of gems the not-enough-gems view; nothing is bought (the lucky draw: MenuJobsTests).
	[Theory]
	[InlineData("util", CurrencyType.Coin)]
	[InlineData("util", CurrencyType.Gem)]
	[InlineData("powerup", CurrencyType.Coin)]
	[InlineData("powerup", CurrencyType.Gem)]
	[InlineData("upgrade", CurrencyType.Coin)]
	[InlineData("upgrade", CurrencyType.Gem)]
	[InlineData("energy", CurrencyType.Gem)]
	[InlineData("button", CurrencyType.Coin)]
	public void Purchase_NotEnoughCoinsOrGems(string item, CurrencyType currency)
	{
		TestGame.Start("NotEnough" + item + currency);
		PlayerData.currency = 99;
		int cost = currency == CurrencyType.Coin ? 100 : 1, magnet = PlayerData.powerupMagnet;
		PurchaseController store = PurchaseController.GetInstance();
		switch (item)
		{
			case "util": store.tryBuyUtil(new UtilMapping { type = StoreUtil.UtilityType.Ahead1000, currency = currency, cost = cost }); break;
			case "powerup": store.tryBuyPowerup(new PowerupMapping { type = PowerupsController.PowerupType.Magnet, level = magnet + 1, currency = currency, cost = cost }); break;
			case "upgrade": Assert.False(store.tryBuyUpgrade(new UpgradeMapping { type = UpgradeBtnController.UtilityType.Helmet, level = 1, currency = currency, cost = cost })); break;
			case "energy": Assert.False(store.tryBuyEnergy()); break;
			case "button": GameScene.Game.guiEvent(Gui.NotEnoughCoins); break;
		}
		EngineHost.Frame();
		Assert.Equal(99, PlayerData.currency);
		Assert.Equal(0, PlayerData.gems);
		Assert.Equal(0, PlayerData.utilsAhead1000 + PlayerData.utilsHelmet);
		Assert.Equal(magnet, PlayerData.powerupMagnet);
		Assert.Equal(5, PlayerData.energy);
		if (currency == CurrencyType.Coin)
			Assert.Equal(State.notEnoughCoins, GameScene.State);
		else
		{
			Assert.Equal(State.startMenu, GameScene.State);
			Assert.Equal(UIViewType.NotEnoughGems, GameScene.Menu.GetTopView());
		}
		TestGame.NoScriptErrors();
	}

	// The daily stamp comes due only for a player who has been through the whole road tutorial; the
	// next is due a day later, and the third stamp on the card pays a prize.
	[Fact]
	public void DailyStamp_DueOnlyOnceTheRoadTutorialIsDone_ThreeStampsPay()
	{
		TestGame.Start("DailyStamp");
		TestGame.Click("DebugAddDay");
		EngineHost.Run(1f);
		Assert.Equal(State.startMenu, GameScene.State);

		RoadTutorialController.LatestTutorialTriggered = RoadTutorialController.LastTutorialIndex;
		TestGame.Gui(Gui.TapToStart);
		EngineHost.Run(1.5f);
		TestGame.Gui(Gui.Pause);
		TestGame.Gui(Gui.MainMenu);
		TestGame.Click("DebugAddDay");
		EngineHost.Run(1f);
		Assert.Equal(State.dailyBonus, GameScene.State);
		Assert.Equal(1, PlayerData.numCollectedStamp);
		Assert.InRange((System.DateTime.Parse(PlayerData.nextCollectStampTime) - System.DateTime.Now).TotalHours, 23.9, 24.0);

		int coins = PlayerData.currency;
		for (int day = 2; day <= 3; day++)
		{
			TestGame.Gui(Gui.MainMenu);
			TestGame.Click("DebugAddDay");
			EngineHost.Run(1f);
			Assert.Equal(day, PlayerData.numCollectedStamp);
		}
		EngineHost.Run(6f);
		Assert.True(PlayerData.currency > coins);
		TestGame.NoScriptErrors();
	}
}
