/*
 * Plays whole runs in a hosted game scene and checks the rules of a run: the title, energy,
 * distance and score, steering, coins and combo, power-ups, utilities, stamina, and death with
 * continue. RunDriver wraps the scene: its properties read the live controller and player on each
 * access, Start opens a fresh game with a seed and settings, and Play taps to start and waits for
 * the playing state. Reach, JumpNext and StopAt then advance frames until the runner reaches a
 * road position or the run stops. Each test opens its own named game, plays through RunDriver and
 * ends by checking for script errors.
 */
using System;
using UnityEngine;
using Xunit;
using static TestGame;

// Playing a run through the scene: the runner, its road and what the player does.
static class RunDriver
{
	public static GameController G { get { return GameScene.Game; } }
	public static PlayerController P { get { return GameScene.Game.playerController; } }
	public static GameController.gameState State { get { return GameScene.State; } }
	/// <summary>
	/// Counts dying as well as dead, so waits that stop on Dead end as soon as a death begins, not
	/// after its animation.
	/// </summary>
	public static bool Dead { get { return P.currentAction == PlayerController.playerAction.dying || P.currentAction == PlayerController.playerAction.dead; } }
	/// <summary>
	/// Road position as one number, the cell index plus the fraction of that cell covered: cell 12
	/// at progress .4 gives 12.4.
	/// </summary>
	public static float At { get { return P.currentCell.index + P.cellProgress; } }

	/// <summary>
	/// The seed defaults to 1, so each test gets the same road every time; the stamina test passes
	/// 8 to get a road with a suitable gap.
	/// </summary>
	public static void Start(string name, int seed = 1, params (string, string)[] settings)
	{
		TestGame.Start(name, false, seed, settings);
	}

	// The road of a player who has seen the road tutorial: random obstacles from the start.
	public static void SkipTutorials()
	{
		// Sets both the saved progress and the session's latest step to the last tutorial index,
		// so no tutorial step is due.
		PlayerData.currentRoadTutorialProgress = RoadTutorialController.LatestTutorialTriggered = RoadTutorialController.LastTutorialIndex;
	}

	public static void Play()
	{
		TestGame.Gui(GuiEvents.GuiEventType.TapToStart);
		// Fails the test if the opening has not reached the playing state within three seconds.
		Assert.True(Until(() => State == GameController.gameState.playing, 3f));
	}


	// Runs until the runner is at this road position (cell index + progress) or stopped.
	public static void Reach(float at) { Until(() => At >= at || Dead, 60f); }

	public static RoadCell Next(RoadCell.cellType type)
	{
		// Scans forward from the cell after the runner's and returns only once a match is found,
		// so the type must occur ahead on the generated road.
		for (int i = 1; ; i++)
		{
			RoadCell c = RoadController.GetInstance().getCell(P.currentCell.index + i);
			if (c.type == type) return c;
		}
	}


	/// <summary>
	/// The extra frame lets the scene handle the press before the caller goes on.
	/// </summary>
	public static void Press(string button) { GameScene.Find(button).SendMessage("OnPress", true); EngineHost.Frame(); }

	// Jumps just before the next jump obstacle and runs past it.
	public static RoadCell JumpNext()
	{
		RoadCell c = Next(RoadCell.cellType.I_Tile_Jump);
		// Jumps a quarter cell before the obstacle's cell, then runs to that cell's end: for cell
		// 40 the jump comes at 39.75 and the call returns at 41.
		Reach(c.index - .25f);
		Key(KeyCode.UpArrow);
		Reach(c.index + 1f);
		return c;
	}

	// Runs into the next cell of this type without avoiding it; true when the run stopped there.
	public static bool StopAt(RoadCell.cellType type)
	{
		RoadCell c = Next(type);
		// Waits up to 60 s for the run to leave the playing state; it counts only when the runner
		// stands on the cell found, so a stop anywhere else gives false.
		return Until(() => State != GameController.gameState.playing, 60f) && P.currentCell == c;
	}

	// A power-up on the runner's lane some cells ahead, on a cell without coins.
	public static PowerupsController Put(PowerupsController.PowerupType type, int cellsAhead)
	{
		RoadCell c = RoadController.GetInstance().getCell(P.currentCell.index + cellsAhead);
		// The cell's coins are removed so that a pickup does not change the coin counts the tests
		// compare.
		foreach (CoinController coin in c.coins) UnityEngine.Object.Destroy(coin.gameObject);
		c.coins.Clear();
		PowerupsController pu = new GameObject("powerup").AddComponent<PowerupsController>();
		pu.transform.parent = c.transform;
		pu.type = type;
		// Halfway along the cell and on the runner's current tilt, so it lies in the runner's
		// path.
		pu.progress = .5f;
		pu.lane = P.tilt;
		c.powerups.Add(pu);
		return pu;
	}
}

public class RunJobsTests
{
	static GameController G { get { return RunDriver.G; } }
	static PlayerController P { get { return RunDriver.P; } }

	[Fact]
	public void Start_ShowsTitleWithOwnedCharacterAndSeededProperties()
	{
		RunDriver.Start("job1");
		Assert.Equal(GameController.gameState.startMenu, RunDriver.State);
		Assert.Equal(UIViewType.Title, GameScene.Menu.currentView);
		Assert.True(PlayerData.getCharacterUnlocked("penguin"));
		Assert.Equal("penguin", P.playerCharacter);
		Assert.Equal(5, PlayerData.energy);
		Assert.Equal(5, GameScene.Menu.GetProperty(UIPropertyType.int_energy));
		Assert.Equal(100f, GameScene.Menu.GetProperty(UIPropertyType.float_TotalStamina));
		Assert.True(GameScene.Find("RankingButton").activeSelf);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void StartRun_AsksForEnergyWhenNoneElseSpendsOneAndOpensToPlaying()
	{
		RunDriver.Start("job2");
		PlayerData.energy = 0;
		TestGame.Gui(GuiEvents.GuiEventType.TapToStart);
		Assert.Equal(UIViewType.AddEnergy, GameScene.Menu.GetTopView());
		Assert.Equal(GameController.gameState.startMenu, RunDriver.State);

		PlayerData.energy = 2;
		TestGame.Gui(GuiEvents.GuiEventType.TapToStart);
		// The tap takes the one energy at once, so 2 drops to 1 while the run is still opening.
		Assert.Equal(GameController.gameState.opening, RunDriver.State);
		Assert.Equal(1, PlayerData.energy);
		Assert.True(TestGame.Until(() => RunDriver.State == GameController.gameState.playing, 2f));
		Assert.Equal(UIViewType.InGame, GameScene.Menu.currentView);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Run_DistanceScoreAndSpeedGrowThemesChangeTutorialShowsChaserFollowsAndJumps()
	{
		RunDriver.Start("job3");
		// The theme switches after four cells, so within four seconds the road is on theme 1,
		// whose label reads Forest.
		GlobalSettings.GetInstance().numCellsToSwitchTheme = 4;
		RunDriver.Play();
		EngineHost.Run(4f);
		Assert.True(P.distanceTravelled >= 50);
		Assert.True(G.currentScore >= P.distanceTravelled);
		Assert.True(P.playerSpeed > GlobalSettings.GetInstance().playerSpeedStart);
		Assert.Equal(1, RoadController.GetInstance().roadThemesIndex);
		Assert.Equal("Forest", G.uiLabel_ThemeName.text);
		Assert.Equal(0, RoadTutorialController.LatestTutorialTriggered);
		ChaserController chaser = G.chaserController;
		// The chaser trails the runner by between a tenth of a cell and one cell.
		Assert.InRange(RunDriver.At - (chaser.currentCell.index + chaser.cellProgress), .1f, 1f);

		RoadCell jump = RunDriver.JumpNext();
		Assert.Equal(1, RoadTutorialController.LatestTutorialTriggered);
		// The chaser jumps on the same obstacle cell the runner jumped.
		Assert.True(TestGame.Until(() => chaser.currentAction == ChaserController.chaserAction.jumping, 1f));
		Assert.Equal(jump, chaser.currentCell);
		TestGame.NoScriptErrors();
	}

	[Theory]
	[InlineData(GameControlType.Swipe, false, true)]
	[InlineData(GameControlType.Button, true, true)]
	[InlineData(GameControlType.Button, false, false)]
	public void Steer_ObstacleAvoidedWithTheControlsOfTheTypeElseItEndsTheRun(GameControlType type, bool pad, bool survives)
	{
		// Arrow key with swipe controls survives; the on-screen pad with button controls survives;
		// the arrow key with button controls does not jump, so the obstacle ends the run.
		RunDriver.Start("job4" + type + pad);
		GameScene.Setting.gameCharSceneInfo.gameControlType = type;
		RunDriver.Play();
		Assert.Equal(type == GameControlType.Button, GameScene.Find("GamePad").activeSelf);
		RoadCell jump = RunDriver.Next(RoadCell.cellType.I_Tile_Jump);
		RunDriver.Reach(jump.index - .25f);
		if (pad) RunDriver.Press("InputBtnUp");
		else TestGame.Key(KeyCode.UpArrow);
		TestGame.Until(() => RunDriver.At > jump.index + 1f || RunDriver.State != GameController.gameState.playing, 5f);
		if (survives) Assert.Equal(GameController.gameState.playing, RunDriver.State);
		else
		{
			Assert.Equal(GameController.gameState.gameOver, RunDriver.State);
			Assert.Equal(PlayerController.playerCollisionResult.noJumpObstacle, P.deathReason);
			// One frame lets the game-over screen fill in its death-reason label.
			EngineHost.Frame();
			Assert.StartsWith("gameover_noJumpObstacle", G.gameoverDeathReason.text);
		}
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Coins_CollectedCountAndScoreAndFillTheStarCombo()
	{
		RunDriver.Start("job5");
		// With thresholds 0, 4, 8 and 12, the fourth coin lifts the star combo to level 1.
		G.comboBonusRequirement = new[] { 0, 4, 8, 12 };
		RunDriver.Play();
		TestGame.Until(() => G.currentCoins >= 4, 8f);
		Assert.Equal(1, G.starSegmentLevel);
		Assert.True(GameScene.Find("StarTop").activeSelf);
		EngineHost.Frame();
		// The score covers the distance, five points a coin, and the level-1 combo bonus.
		Assert.True(G.currentScore >= P.distanceTravelled + 5 * G.currentCoins + G.comboGetBonusScore[1]);
		Assert.Equal("+" + G.comboGetBonusScore[1], G.uiLabel_ComboSoreAdd.text);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Powerups_MegaCoinAndBoostActByTheirLevels()
	{
		RunDriver.Start("job6");
		PlayerData.powerupMegaCoin = 3;
		PlayerData.powerupBoost = 2;
		RunDriver.Play();
		PowerupsController mega = RunDriver.Put(PowerupsController.PowerupType.MegaCoin, 2);
		PowerupsController boost = RunDriver.Put(PowerupsController.PowerupType.Boost, 3);
		int coins = 0;
		// Each frame the power-up still exists, the coin count is noted; once it is gone, coins
		// holds the count from just before the pickup, and level 3 Mega Coin adds exactly 100.
		Assert.True(TestGame.Until(() => { if (mega) coins = G.currentCoins; return !mega; }, 3f));
		Assert.Equal(coins + 100, G.currentCoins);
		Assert.True(TestGame.Until(() => !boost, 3f));
		Assert.True(P.isBoosting && G.puBoost.gameObject.activeSelf);
		// Still boosting 4.8 s after the pickup and stopped 0.4 s later: level 2 boost lasts
		// between 4.8 and 5.2 s.
		EngineHost.Run(4.8f);
		Assert.True(P.isBoosting);
		EngineHost.Run(.4f);
		Assert.False(P.isBoosting || G.puBoost.gameObject.activeSelf);
		Assert.Equal(PlayerController.playerAction.running, P.currentAction);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Utilities_AheadCarriesOnResurrectAndEquipmentTakeHits()
	{
		RunDriver.Start("job7");
		PlayerData.utilsAhead1000 = 1;
		PlayerData.utilsResurrect = 1;
		PlayerData.utilsHelmet = PlayerData.utilsShield = PlayerData.utilsBoots = 1;
		PlayerData.isUtilsHelmetEquipied = PlayerData.isUtilsShieldEquipied = PlayerData.isUtilsBootsEquipied = true;
		RunDriver.Play();
		Assert.True(GameScene.Find("Ahead1000Button").activeSelf && GameScene.Find("ResurrectButton").activeSelf);
		Assert.True(P.helmet.activeSelf && P.shield.activeSelf && P.boots.activeSelf);
		// The ahead utility carries the runner at least 1000 distance without dying, uses up the
		// one held and hides its button.
		G.boost1000();
		Assert.True(TestGame.Until(() => !P.isBoosting, 15f));
		Assert.True(P.distanceTravelled >= 1000 && !RunDriver.Dead);
		Assert.Equal(0, PlayerData.utilsAhead1000);
		Assert.False(GameScene.Find("Ahead1000Button").activeSelf);

		// Resurrect uses up the one held and shows wings; after the run ends, wings, shield and
		// boots are all gone and their health is zero.
		G.resurrect();
		Assert.Equal(0, PlayerData.utilsResurrect);
		Assert.True(P.wings.activeSelf);
		Assert.True(TestGame.Until(() => RunDriver.State != GameController.gameState.playing, 60f));
		Assert.False(P.wings.activeSelf || P.shield.activeSelf || P.boots.activeSelf);
		Assert.Equal(0f, G.HealthShield + G.HealthBoots);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Stamina_DrainsStumbleCostsAndEndsComboLowStaminaAlertsAndNoneKills()
	{
		RunDriver.Start("job8", 8);
		RunDriver.SkipTutorials();
		G.comboBonusRequirement = new[] { 0, 2, 50, 100 };
		// slow enough to land in the gap's narrow far band, where a jump only just misses
		GlobalSettings.GetInstance().playerSpeedStart = GlobalSettings.GetInstance().playerSpeedMax = .75f;
		RunDriver.Play();
		float start = Time.time;
		RoadCell gap = RunDriver.Next(RoadCell.cellType.I_Tile_Broken);
		// At speed .75 a .7 s jump covers .525 cells, so jumping at gap.index + jumpStumble + .02
		// - .525 lands .02 past the stumble mark, in the far band.
		RunDriver.Reach(gap.index + gap.cellCollider.jumpStumble + .02f - .75f * .7f); // a jump lasts .7 s
		float stamina = G._CurrentStamina;
		// Stamina drains about one point a second from 100, allowing .1 either way.
		Assert.InRange(stamina, 99.9f - (Time.time - start), 100.1f - (Time.time - start));
		Assert.Equal(1, G.starSegmentLevel);
		TestGame.Key(KeyCode.UpArrow);
		TestGame.Until(() => P.currentAction != PlayerController.playerAction.jumping, 1f);
		EngineHost.Frame();
		Assert.Equal(1, G.numStumbles);
		// The stumble costs 10 to 11 stamina and drops the combo from level 1, reached at two
		// coins, back to 0.
		Assert.InRange(stamina - G._CurrentStamina, 10f, 11f);
		Assert.Equal(0, G.starSegmentLevel);
		Assert.False(GameScene.Find("StaminaAlert").activeSelf);

		// At 60 a second the low-stamina alert shows within 1.5 s and the run ends for lack of
		// stamina.
		GlobalSettings.GetInstance().staminaDrainPerSecond = 60f;
		Assert.True(TestGame.Until(() => GameScene.Find("StaminaAlert").activeSelf, 1.5f));
		Assert.True(TestGame.Until(() => RunDriver.State != GameController.gameState.playing, 2f));
		Assert.Equal(PlayerController.playerCollisionResult.noStamina, P.deathReason);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void DeathAndContinue_ByVideoThenFor500Then1000CoinsElseCountdownToGameOver()
	{
		// The takeover setting makes the video offer available, so the first death offers a
		// continue by video.
		RunDriver.Start("job9", 1, ("MUNERIS_CONFIG", "{\"takeovers\": [\"continuebyvideo\"]}"));
		PlayerData.currency = 1600;
		GlobalSettings.GetInstance().unlockMissionsAtFinish = true; // no mission reward during the run
		RunDriver.Play();
		// First death: only the video button shows, and the price shown is 500.
		Assert.True(RunDriver.StopAt(RoadCell.cellType.I_Tile_Jump));
		Assert.Equal(GameController.gameState.askForContinue, RunDriver.State);
		Assert.True(G.buttonContinue.activeSelf && !G.buttonContinueCoins.activeSelf);
		Assert.Equal("500", GameScene.Menu.GetProperty(UIPropertyType.string_ContinuePrice));
		Assert.True(GameScene.Find("ContinueAvailable").activeSelf);
		TestGame.Gui(GuiEvents.GuiEventType.VideoContinue);
		Assert.Equal(GameController.gameState.playing, RunDriver.State);
		Assert.Contains(Muneris.AppEvent.AppEvents.Reported, e => e.Name == "continuebyvideo");
		// Continuing by video costs no coins.
		Assert.Equal(1600, PlayerData.currency);

		// Second death: only the coin button shows at 500, and paying takes exactly 500.
		Assert.True(RunDriver.StopAt(RoadCell.cellType.I_Tile_Tunnel));
		Assert.True(!G.buttonContinue.activeSelf && G.buttonContinueCoins.activeSelf);
		Assert.Equal("500", G.continueGoldLabel.text);
		int coins = PlayerData.currency;
		TestGame.Gui(GuiEvents.GuiEventType.pay2continue);
		Assert.Equal(coins - 500, PlayerData.currency);
		Assert.Equal(GameController.gameState.playing, RunDriver.State);
		Assert.False(RunDriver.Dead);

		Assert.True(RunDriver.StopAt(RoadCell.cellType.I_Tile_Half_L));
		Assert.Equal(GameController.gameState.askForContinue, RunDriver.State);
		// Third death: the price rises to 1000.
		Assert.Equal("1000", G.continueGoldLabel.text);
		// Left alone, the prompt is still up at 4.5 s and has ended the run by 5.5 s.
		EngineHost.Run(4.5f);
		Assert.Equal(GameController.gameState.askForContinue, RunDriver.State);
		EngineHost.Run(1f);
		Assert.Equal(GameController.gameState.gameOver, RunDriver.State);
		TestGame.NoScriptErrors();
	}
}
