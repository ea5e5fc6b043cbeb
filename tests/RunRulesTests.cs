using UnityEngine;
using Xunit;
using R = PlayerController.playerCollisionResult;
using A = PlayerController.playerAction;

// The rules a run rests on: collision zones, swipe thresholds and the blocked region, the road
// tutorial's progress, the continue price.
public class RunRulesTests
{
	static PlayerController P { get { return RunDriver.P; } }

	// The first road cell of this type, built and configured by the road (the title screen's road).
	static RoadCell Cell(RoadCell.cellType type)
	{
		for (int i = 3; i < 3000; i++)
		{
			RoadCell c = RoadController.GetInstance().getCell(i);
			if (c.type == type) return c;
		}
		throw new Xunit.Sdk.XunitException("no " + type);
	}

	// What the zones say for the runner at this point of the cell (the runner stands still on the title screen).
	static R Hit(RoadCell cell, CellCollider zones, float progress, float last, A action, float tilt = 0f)
	{
		P.currentCell = cell;
		P.cellProgress = progress;
		P.cellProgressLastFrame = last;
		P.cellProgressAdvancedThisFrame = false;
		P.currentAction = action;
		P.tilt = tilt;
		return zones.getCollisionResult(P);
	}

	static R Hit(RoadCell.cellType type, float progress, float last, A action, float tilt = 0f)
	{
		RoadCell c = Cell(type);
		return Hit(c, c.cellCollider, progress, last, action, tilt);
	}

	// A broken tile as the road makes it: gap from .35, splat at .5, stumble at .6, end at .65.
	[Theory]
	[InlineData(.30f, .25f, A.running, R.none)]
	[InlineData(.40f, .35f, A.running, R.noJumpGap)]
	[InlineData(.50f, .45f, A.running, R.noJumpGapAlmost)]
	[InlineData(.62f, .57f, A.running, R.NoJumpGapOnlyJust)]
	[InlineData(.62f, .57f, A.jumping, R.none)]
	[InlineData(.70f, .64f, A.running, R.noJumpGap)]
	[InlineData(.75f, .70f, A.running, R.none)]
	public void CellCollider_GapBandsAndTheCrossedEnd(float progress, float last, A action, R expected)
	{
		RunDriver.Start("rule-gap");
		Assert.Equal(expected, Hit(RoadCell.cellType.I_Tile_Broken, progress, last, action));
	}

	// Jump obstacle .45-.55 (its end is caught when a frame steps over it); tunnel bar .4-.6.
	[Theory]
	[InlineData(RoadCell.cellType.I_Tile_Jump, .50f, .45f, A.running, R.noJumpObstacle)]
	[InlineData(RoadCell.cellType.I_Tile_Jump, .50f, .45f, A.jumping, R.none)]
	[InlineData(RoadCell.cellType.I_Tile_Jump, .60f, .40f, A.running, R.noJumpObstacle)]
	[InlineData(RoadCell.cellType.I_Tile_Tunnel, .50f, .45f, A.sliding, R.none)]
	[InlineData(RoadCell.cellType.I_Tile_Tunnel, .50f, .45f, A.jumping, R.noDuck)]
	public void CellCollider_JumpObstacleAndDuckBar(RoadCell.cellType type, float progress, float last, A action, R expected)
	{
		RunDriver.Start("rule-obstacle");
		Assert.Equal(expected, Hit(type, progress, last, action));
	}

	// Half tiles block one side (right-hand tiles mirror the left-hand data); a jump clears them
	// except on rear half tiles; the front tile's second zone gives the lean failure; a late lean,
	// one frame's tilt short of the lane, brushes the inner edge and stumbles.
	[Theory]
	[InlineData(RoadCell.cellType.I_Tile_Half_L, .5f, -.5f, A.running, R.noJumpGap)]
	[InlineData(RoadCell.cellType.I_Tile_Half_L, .5f, .5f, A.running, R.none)]
	[InlineData(RoadCell.cellType.I_Tile_Half_L, .5f, -.5f, A.jumping, R.none)]
	[InlineData(RoadCell.cellType.I_Tile_Half_R, .5f, .5f, A.running, R.noJumpGap)]
	[InlineData(RoadCell.cellType.I_Tile_Half_R, .5f, -.5f, A.running, R.none)]
	[InlineData(RoadCell.cellType.I_Tile_Half_Rear_L, .7f, -.5f, A.jumping, R.noJumpObstacle)]
	[InlineData(RoadCell.cellType.I_Tile_Half_Rear_R, .3f, .5f, A.jumping, R.noJumpObstacle)]
	[InlineData(RoadCell.cellType.I_Tile_Half_Rear_R, .7f, .5f, A.jumping, R.none)]
	[InlineData(RoadCell.cellType.I_Tile_Half_Front_L, .9f, .5f, A.running, R.noLean)]
	[InlineData(RoadCell.cellType.I_Tile_Half_Front_L, .9f, .5f, A.jumping, R.none)]
	[InlineData(RoadCell.cellType.I_Tile_Half_L, .5f, .27f, A.running, R.noLeanStumble)]
	[InlineData(RoadCell.cellType.I_Tile_Half_Front_L, .9f, -.27f, A.running, R.noLeanStumble)]
	public void CellCollider_LeanZonesMirroredAndJumpedOverExceptOnRearTiles(RoadCell.cellType type, float progress, float tilt, A action, R expected)
	{
		RunDriver.Start("rule-lean");
		Assert.Equal(expected, Hit(type, progress, progress - .05f, action, tilt));
	}

	// All zones over one stretch of a jump tile: the lean zone beats the duck bar, which beats the jump.
	[Theory]
	[InlineData(A.running, 0f, R.noJumpGap)]
	[InlineData(A.jumping, 0f, R.noDuck)]
	[InlineData(A.sliding, .5f, R.noJumpObstacle)]
	public void CellCollider_LaterZonesOverrideEarlierOnes(A action, float tilt, R expected)
	{
		RunDriver.Start("rule-order");
		CellCollider zones = new GameObject("zones").AddComponent<CellCollider>();
		zones.jumpActive = zones.duckActive = zones.lean1Active = true;
		zones.jumpStart = zones.duckStart = zones.lean1Start = .4f;
		zones.jumpEnd = zones.duckEnd = zones.lean1End = .6f;
		zones.lean1Left = -1f;
		zones.lean1Right = .2f;
		Assert.Equal(expected, Hit(Cell(RoadCell.cellType.I_Tile_Jump), zones, .5f, .45f, action, tilt));
	}

	// Brushing the inner edge strip of a lean zone is a stumble, once for each of the two zones.
	[Fact]
	public void CellCollider_LeanEdgeStumblesOncePerZone()
	{
		RunDriver.Start("rule-edge");
		CellCollider zones = new GameObject("zones").AddComponent<CellCollider>();
		zones.lean1Active = zones.lean2Active = true;
		zones.lean1End = .4f;
		zones.lean2Start = .6f;
		zones.lean2End = 1f;
		zones.lean1Left = zones.lean2Left = -1f;
		zones.lean1Right = zones.lean2Right = .3f;
		zones.lean1EdgeWidth = zones.lean2EdgeWidth = .3f;
		RoadCell cell = Cell(RoadCell.cellType.I_Tile);
		Assert.Equal(R.noLeanStumble, Hit(cell, zones, .2f, .15f, A.running, .2f));
		Assert.Equal(R.none, Hit(cell, zones, .3f, .25f, A.running, .2f));
		Assert.Equal(R.noLeanStumble, Hit(cell, zones, .8f, .75f, A.running, .2f));
		Assert.Equal(R.none, Hit(cell, zones, .9f, .85f, A.running, .2f));
	}

	// 480 px wide, no dpi: 24 px a unit, 0.3 units to act at full sensitivity (7.2 px; 9 px sideways);
	// a lifted finger needs a fifth of that; half sensitivity needs 1.5 times as much.
	[Theory]
	[InlineData(0f, 8f, 1f, false, "up")]
	[InlineData(0f, -8f, 1f, false, "down")]
	[InlineData(8f, 3f, 1f, false, "none")]
	[InlineData(8f, 3f, 1f, true, "right")]
	[InlineData(-10f, 5f, 1f, false, "left")]
	[InlineData(1f, 1f, 1f, true, "none")]
	[InlineData(0f, 8f, .5f, false, "none")]
	public void Swipe_ThresholdsByDirectionLiftAndSensitivity(float dx, float dy, float sensitivity, bool lift, string expected)
	{
		RunDriver.Start("rule-swipe");
		PlayerData.settingsSensitivity = sensitivity;
		RunDriver.Play();
		Vector2 from = new Vector2(240f, 400f);
		Touch(TouchPhase.Began, from);
		Touch(TouchPhase.Moved, from + new Vector2(dx, dy));
		for (int i = 0; i < 2; i++)
			if (lift) EngineHost.Frame();
			else Touch(TouchPhase.Stationary, from + new Vector2(dx, dy));
		string got = P.currentAction == A.jumping ? "up" : P.currentAction == A.sliding ? "down" : P.tilt < 0 ? "left" : P.tilt > 0 ? "right" : "none";
		Assert.Equal(expected, got);
	}

	// A touch that begins between the two markers (top-left and bottom-right on the screen, where y
	// grows upward) is not followed.
	[Fact]
	public void Swipe_StartedInsideTheBlockedRegionIsIgnored()
	{
		RunDriver.Start("rule-swipe-blocked");
		RunDriver.Play();
		InputController input = InputController.GetInstance();
		input.checkInvalidBounds = true;
		input.TLInvalid = new GameObject("TL").transform;
		input.TLInvalid.position = Camera.main.ScreenToWorldPoint(new Vector3(200f, 420f, 10f));
		input.BRInvalid = new GameObject("BR").transform;
		input.BRInvalid.position = Camera.main.ScreenToWorldPoint(new Vector3(280f, 380f, 10f));
		input.init();
		Touch(TouchPhase.Began, new Vector2(240f, 400f));
		Touch(TouchPhase.Moved, new Vector2(240f, 408f));
		Touch(TouchPhase.Stationary, new Vector2(240f, 408f));
		Assert.NotEqual(A.jumping, P.currentAction);
	}

	// A corner run shows its tutorial step whatever the progress, and a lower step leaves the
	// saved progress where it was.
	[Fact]
	public void RoadTutorial_CornerRunKeepsTheSavedProgress()
	{
		RunDriver.Start("rule-tutorial-corner");
		RoadTutorialController.LatestTutorialTriggered = 3;
		GameController.currentGameMode = GameMode.CornerRun;
		try
		{
			RoadTutorialController.SaveTutorialsDone();
			Assert.True(RoadTutorialController.TriggerTutorialIfNotShownYet(1, RoadCell.cellDirection.north));
			RoadTutorialController.SaveTutorialsDone();
			Assert.Equal(3, PlayerData.currentRoadTutorialProgress);
		}
		finally { GameController.currentGameMode = GameMode.Normal; }
	}

	static void Touch(TouchPhase phase, Vector2 at)
	{
		Touch t = new Touch();
		t.phase = phase;
		t.position = at;
		Input.QueueTouch(t);
		EngineHost.Frame();
	}

	// The continue prompt after a death: its price and whether it can be paid, per currency (coins: RunJobsTests' job 9).
	[Theory]
	[InlineData(CurrencyType.Gem, 1, 1, true)]
	[InlineData(CurrencyType.Gem, 0, 1, false)]
	[InlineData(CurrencyType.IAP, 5, 500, false)]
	public void Continue_PriceAndAvailabilityPerCurrency(CurrencyType currency, int gems, int price, bool payable)
	{
		RunDriver.Start("rule-continue");
		RunDriver.G.continueCurrencyType = currency;
		PlayerData.currency = 600;
		PlayerData.gems = gems;
		RunDriver.Play();
		Assert.True(RunDriver.StopAt(RoadCell.cellType.I_Tile_Jump));
		Assert.Equal(GameController.gameState.askForContinue, RunDriver.State);
		Assert.Equal(price.ToString(), GameScene.Menu.GetProperty(UIPropertyType.string_ContinuePrice));
		Assert.Equal(payable, GameScene.Find("ContinueAvailable").activeSelf);
		if (currency == CurrencyType.Gem && !payable)
			Assert.Equal("7", GameScene.Menu.iapBtn.packageName);
	}

	// A new theme's title and map labels show for three seconds, then clear.
	[Fact]
	public void ThemeTitle_ShownThenCleared()
	{
		RunDriver.Start("rule-theme-title");
		GlobalSettings.GetInstance().numCellsToSwitchTheme = 6;
		RunDriver.Play();
		Assert.True(TestGame.Until(() => RunDriver.G.uiLabel_ThemeName.text == "Forest", 10f));
		Assert.True(RunDriver.G.isShowingMap);
		EngineHost.Run(3.1f);
		Assert.Equal(string.Empty, RunDriver.G.uiLabel_ThemeName.text);
		Assert.False(RunDriver.G.isShowingMap);
	}
}
