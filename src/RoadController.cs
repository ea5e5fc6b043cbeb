/*
 * Builds the road at run time as a chain of RoadCell objects, each placed where the previous one
 * ended and facing the way it left. Past the safe start, cells come first from a queue of planned
 * tutorial cells. After that they come from a random mix of obstacles with plain cells between
 * them, and coins or power-ups are added to some. The runner pulls cells through getCell and
 * runnerEntered. These keep cellsAhead cells built in front, destroy cells more than cellsBehind
 * behind, and step the theme. resetRoad clears everything and starts again at this object's
 * position, heading north.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

// Scene: one object with RoadController and its roadThemes (at least one: themeName, BGM music
// name, backGroundColor). Cells, their CellColliders, coins and power-ups are made here at run time,
// starting at this object's position and heading north.
public class RoadController : MonoBehaviour
{
	/// <summary>
	/// A queued cell: its type, its tutorial index (-1 for none, -2 for a stamina power-up on the
	/// cell) and an optional message.
	/// </summary>
	private struct Plan
	{
		public RoadCell.cellType type;
		public int tutorial;
		public string message;
	}

	private static RoadController _instance;

	public bool initialized;
	public RoadTheme[] roadThemes;
	/// <summary>
	/// Advanced by runnerEntered and set back to 0 by resetRoad.
	/// </summary>
	public int roadThemesIndex;

	public static event Action<RoadTheme> OnThemeChangeCompleted;

	/// <summary>
	/// The start cell has this index, so cells 0 to 2 lie behind the runner at the start.
	/// </summary>
	private const int cellsBehind = 3;
	private const int cellsAhead = 20;
	/// <summary>
	/// The first run cells after the start are plain and never take planned cells.
	/// </summary>
	private const int safeStartCells = 8;

	/// <summary>
	/// Jump, broken and tunnel tiles appear twice among the 17 entries, so each is twice as likely
	/// as a single entry.
	/// </summary>
	private static readonly RoadCell.cellType[] obstacleMix = {
		RoadCell.cellType.I_Tile_Jump, RoadCell.cellType.I_Tile_Jump, RoadCell.cellType.I_Tile_Broken, RoadCell.cellType.I_Tile_Broken,
		RoadCell.cellType.I_Tile_Switch, RoadCell.cellType.I_Tile_Half_L, RoadCell.cellType.I_Tile_Half_R,
		RoadCell.cellType.I_Tile_Half_Front_L, RoadCell.cellType.I_Tile_Half_Front_R, RoadCell.cellType.I_Tile_Half_Rear_L,
		RoadCell.cellType.I_Tile_Half_Rear_R, RoadCell.cellType.I_Tile_Half_Wide_L, RoadCell.cellType.I_Tile_Half_Wide_R,
		RoadCell.cellType.I_Tile_Tunnel, RoadCell.cellType.I_Tile_Tunnel, RoadCell.cellType.L_Tile_Left, RoadCell.cellType.L_Tile_Right
	};

	/// <summary>
	/// Ordered by index with no gaps, so a cell's list position is its index minus the first cell's
	/// index.
	/// </summary>
	private List<RoadCell> _cells = new List<RoadCell>();
	private Queue<Plan> _plan = new Queue<Plan>();
	private int _nextIndex;
	private int _plainToGo;
	private int _tunnelToGo;
	private Vector3 _nextPos;
	/// <summary>
	/// _nextPos and _nextFrom are where the next cell goes and which way it faces on entry.
	/// </summary>
	private RoadCell.cellDirection _nextFrom;

	public static RoadController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		// the tutorial's static constructor hooks GameController.OnGameInit, raised in GameController.Start
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(RoadTutorialController).TypeHandle);
	}

	void Start()
	{
		for (int i = 0; i < roadThemes.Length; i++) roadThemes[i].themeIndex = i;
		resetRoad();
		initialized = true;
	}

	/// <summary>
	/// Builds a new road: a few plain cells behind the start, plain cells first, then the road
	/// tutorial steps not shown yet, then random obstacles with plain cells between them.
	/// </summary>
	public void resetRoad()
	{
		// Coins and power-ups are children of their cells, so they go along with them.
		foreach (RoadCell c in _cells) Destroy(c.gameObject);
		_cells.Clear();
		_plan.Clear();
		roadThemesIndex = 0;
		_nextIndex = 0;
		_plainToGo = 0;
		_tunnelToGo = 0;
		_nextPos = transform.position;
		_nextFrom = RoadCell.cellDirection.north;

		// Corner runs skip the road tutorial.
		if (!GameController.isCornerRun)
		{
			// Plans only steps after the last tutorial shown, starting at 1; e.g. with
			// LatestTutorialTriggered 2 and LastTutorialIndex 4, steps 3 and 4.
			for (int i = Mathf.Max(1, RoadTutorialController.LatestTutorialTriggered + 1); i <= RoadTutorialController.LastTutorialIndex; i++)
			{
				// Each step is a message cell, a plain cell, that step's obstacle if it has one,
				// then three plain cells.
				plan(RoadCell.cellType.I_Tile, i, tutorialMessage(i));
				plan(RoadCell.cellType.I_Tile, -1, null);
				if (i == 1) plan(RoadCell.cellType.I_Tile_Jump, -1, null);
				if (i == 2)
				{
					plan(RoadCell.cellType.I_Tile_Tunnel, -1, null);
					plan(RoadCell.cellType.I_Tile_TunnelInterior, -1, null);
				}
				if (i == 3) plan(RoadCell.cellType.I_Tile_Half_L, -1, null);
				// -2 puts a stamina power-up on this cell instead of a tutorial trigger.
				if (i == 4) plan(RoadCell.cellType.I_Tile, -2, null);
				for (int k = 0; k < 3; k++) plan(RoadCell.cellType.I_Tile, -1, null);
			}
		}
		while (_nextIndex < cellsBehind + cellsAhead) generate();
	}

	private static string tutorialMessage(int i)
	{
		switch (i)
		{
			case 1: return "Swipe up to jump";
			case 2: return "Swipe down to slide";
			case 3: return "Swipe left or right to lean";
		}
		// Every step after 3 uses this message.
		return "Collect stamina";
	}

	private void plan(RoadCell.cellType type, int tutorial, string message)
	{
		Plan p = new Plan();
		p.type = type;
		p.tutorial = tutorial;
		p.message = message;
		_plan.Enqueue(p);
	}

	public RoadCell getStartCell()
	{
		return getCell(cellsBehind);
	}

	/// <summary>
	/// The cell with this index, built when still ahead; null when already recycled.
	/// </summary>
	public RoadCell getCell(int index)
	{
		while (_nextIndex <= index) generate();
		// An index below the oldest kept cell gives a negative offset and so null.
		int i = index - _cells[0].index;
		return i >= 0 ? _cells[i] : null;
	}

	/// <summary>
	/// Called by the runner on entering a cell: keeps the road built ahead, destroys cells far
	/// behind and moves to the next theme every numCellsToSwitchTheme cells.
	/// </summary>
	public void runnerEntered(RoadCell cell)
	{
		while (_nextIndex <= cell.index + cellsAhead) generate();
		// Keeps exactly cellsBehind cells behind the one entered.
		while (_cells[0].index < cell.index - cellsBehind)
		{
			Destroy(_cells[0].gameObject);
			_cells.RemoveAt(0);
		}
		int n = GlobalSettings.GetInstance().numCellsToSwitchTheme;
		// Example: with numCellsToSwitchTheme 50, the theme changes on entering run cells 50, 100
		// and so on, wrapping round the themes.
		int run = cell.index - cellsBehind;
		if (n > 0 && run > 0 && run % n == 0 && roadThemes.Length > 0)
		{
			roadThemesIndex = (roadThemesIndex + 1) % roadThemes.Length;
			if (OnThemeChangeCompleted != null) OnThemeChangeCompleted(roadThemes[roadThemesIndex]);
		}
	}

	private void generate()
	{
		int run = _nextIndex - cellsBehind;
		// Once the safe start is over, planned cells take priority until the queue is empty.
		if (run >= safeStartCells && _plan.Count > 0)
		{
			Plan p = _plan.Dequeue();
			RoadCell tc = makeCell(p.type);
			// -2 becomes -1 here, so a stamina cell triggers no tutorial.
			tc.tutorialIndex = p.tutorial >= 0 ? p.tutorial : -1;
			if (p.message != null) tc.cellMessage = p.message;
			if (p.tutorial == -2) addPowerup(tc, PowerupsController.PowerupType.Stamina, 0f);
			else if (p.type == RoadCell.cellType.I_Tile) addCoins(tc, 0f);
			return;
		}

		RoadCell.cellType t = RoadCell.cellType.I_Tile;
		// The interior cells follow their tunnel entrance before anything else.
		if (_tunnelToGo > 0)
		{
			_tunnelToGo--;
			t = RoadCell.cellType.I_Tile_TunnelInterior;
		}
		else if (run < safeStartCells || _plainToGo > 0)
		{
			_plainToGo--;
		}
		else
		{
			t = obstacleMix[Random.Range(0, obstacleMix.Length)];
			// Random.Range with ints excludes the upper bound, so 3 or 4 plain cells follow in the
			// first 80 run cells and 2 to 4 after that.
			_plainToGo = Random.Range(run < 80 ? 3 : 2, 5);
			// One or two interior cells follow the entrance.
			if (t == RoadCell.cellType.I_Tile_Tunnel) _tunnelToGo = Random.Range(1, 3);
		}
		RoadCell cell = makeCell(t);
		// The two cells nearest the start and all corners get no items.
		if (run < 2 || cell.isCorner) return;

		if (t == RoadCell.cellType.I_Tile || t == RoadCell.cellType.I_Tile_TunnelInterior)
		{
			float lane = (Random.Range(0, 3) - 1) * .5f;
			// Power-ups appear only past the safe start once the plan is empty, on 6% of eligible
			// cells; otherwise 60% get coins.
			if (run >= safeStartCells && _plan.Count == 0 && Random.value < .06f) addPowerup(cell, randomPowerup(), lane);
			else if (Random.value < .6f) addCoins(cell, lane);
		}
		else if (t.ToString().Contains("_Half_") && !t.ToString().Contains("Front"))
		{
			// the far lane is the safe one: coins show the way
			addCoins(cell, t.ToString().EndsWith("_R") ? -.5f : .5f);
		}
	}

	private RoadCell makeCell(RoadCell.cellType t)
	{
		GameObject go = new GameObject("cell_" + _nextIndex + "_" + t);
		go.transform.position = _nextPos;
		RoadCell cell = go.AddComponent<RoadCell>();
		cell.type = t;
		cell.index = _nextIndex++;
		cell.fromDirection = _nextFrom;
		// Corners turn the heading left or right; every other cell keeps it.
		cell.direction = t == RoadCell.cellType.L_Tile_Left ? RoadCell.turn(_nextFrom, false) : t == RoadCell.cellType.L_Tile_Right ? RoadCell.turn(_nextFrom, true) : _nextFrom;
		cell.cellCollider = go.AddComponent<CellCollider>();
		configure(cell.cellCollider, t);
		// A corner moves the next position half a cell, 5 units, along each of its two headings.
		_nextPos += cell.getCellProgressPosition(1f, cell.fromDirection, cell.direction);
		_nextFrom = cell.direction;
		_cells.Add(cell);
		return cell;
	}

	/// <summary>
	/// Collision zones per tile type, in progress along the cell and tilt across it (lanes at
	/// -0.5, 0 and 0.5). Half tiles are given as left-hand data; CellCollider mirrors the _R ones.
	/// </summary>
	private static void configure(CellCollider c, RoadCell.cellType t)
	{
		// Types not listed here, namely plain, tunnel interior and corners, get no zones.
		switch (t)
		{
			case RoadCell.cellType.I_Tile_Jump:
				c.jumpActive = true;
				c.jumpStart = .45f;
				c.jumpEnd = .55f;
				break;
			case RoadCell.cellType.I_Tile_Broken:
				gap(c, .35f);
				break;
			case RoadCell.cellType.I_Tile_Switch:
				gap(c, .55f);
				break;
			case RoadCell.cellType.I_Tile_Half_L:
			case RoadCell.cellType.I_Tile_Half_R:
				lean1(c, .15f, .85f, .35f);
				break;
			case RoadCell.cellType.I_Tile_Half_Front_L:
			case RoadCell.cellType.I_Tile_Half_Front_R:
				lean1(c, 0f, .25f, .15f);
				c.lean2Active = true;
				c.lean2Start = .8f;
				c.lean2End = 1f;
				c.lean2Left = -.35f;
				c.lean2Right = 1.5f;
				c.lean2EdgeWidth = .15f;
				break;
			case RoadCell.cellType.I_Tile_Half_Rear_L:
			case RoadCell.cellType.I_Tile_Half_Rear_R:
				lean1(c, .55f, .85f, .35f);
				break;
			case RoadCell.cellType.I_Tile_Half_Wide_L:
			case RoadCell.cellType.I_Tile_Half_Wide_R:
				lean1(c, .1f, .9f, .3f);
				break;
			case RoadCell.cellType.I_Tile_Tunnel:
				c.duckActive = true;
				c.duckStart = .4f;
				c.duckEnd = .6f;
				break;
		}
	}

	private static void gap(CellCollider c, float start)
	{
		c.jumpActive = true;
		c.jumpStart = start;
		// Example: a broken tile at 0.35 has its splat at 0.5, its stumble at 0.6 and its end at
		// 0.65.
		c.jumpSplat = start + .15f;
		c.jumpStumble = start + .25f;
		c.jumpEnd = start + .3f;
	}

	private static void lean1(CellCollider c, float start, float end, float right)
	{
		c.lean1Active = true;
		c.lean1Start = start;
		c.lean1End = end;
		// The blocked part runs from -1.5, beyond the left lane, across to right.
		c.lean1Left = -1.5f;
		c.lean1Right = right;
		c.lean1EdgeWidth = .15f;
	}

	private void addCoins(RoadCell cell, float lane)
	{
		// the coin-values level (the magnifier in a corner run) makes higher coins likelier
		int level = GameController.PowerupCoinsValue;
		float r = Random.value;
		// Example: at level 1 an r below 0.04 gives Three, below 0.2 Two, else One; at level 0
		// only One and Two occur.
		CoinController.CoinValue v = r < .04f * level ? CoinController.CoinValue.Three : r < .1f + .1f * level ? CoinController.CoinValue.Two : CoinController.CoinValue.One;
		// Five coins, at progress 0.1, 0.3, 0.5, 0.7 and 0.9.
		for (float p = .1f; p < 1f; p += .2f)
		{
			CoinController coin = place<CoinController>(cell, "coin", p, lane);
			coin.value = v;
			coin.progress = p;
			coin.lane = lane;
			cell.coins.Add(coin);
		}
	}

	private PowerupsController.PowerupType randomPowerup()
	{
		List<PowerupsController.PowerupType> types = new List<PowerupsController.PowerupType>();
		types.Add(PowerupsController.PowerupType.Boost);
		types.Add(PowerupsController.PowerupType.Magnet);
		types.Add(PowerupsController.PowerupType.Invisible);
		types.Add(PowerupsController.PowerupType.ShortInvisible);
		// MegaCoin is offered only once its level is above 0, and Stamina only while stamina is
		// checked.
		if (GameController.PowerupMagaCoin > 0) types.Add(PowerupsController.PowerupType.MegaCoin);
		if (GameController.GetInstance().checkStamina) types.Add(PowerupsController.PowerupType.Stamina);
		return types[Random.Range(0, types.Count)];
	}

	private void addPowerup(RoadCell cell, PowerupsController.PowerupType type, float lane)
	{
		PowerupsController pu = place<PowerupsController>(cell, "powerup_" + type, .5f, lane);
		pu.type = type;
		// A stamina power-up gives a quarter of staminaPerGame; any other type carries 0.
		pu.value = type == PowerupsController.PowerupType.Stamina ? GlobalSettings.GetInstance().staminaPerGame * .25f : 0f;
		pu.progress = .5f;
		pu.lane = lane;
		cell.powerups.Add(pu);
	}

	private static T place<T>(RoadCell cell, string name, float progress, float lane) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = cell.transform;
		// Half a unit above the road point; being parented to the cell, it is destroyed together
		// with the cell.
		go.transform.position = cell.worldPosition(progress, lane) + Vector3.up * .5f;
		return go.AddComponent<T>();
	}
}
