/*
 * Moves the runner each frame along the road that RoadController builds, while the game is
 * playing. Each frame it advances progress through cells, tests the current cell's collider, picks
 * up coins and power-ups, and then sets the transform. Swipes from InputController start a jump or
 * a slide, lean one lane over, or mark a corner as turned. hit decides whether a stumble,
 * equipment or wings absorb a collision, or whether the runner dies. Timers for actions, stumbles,
 * grace, boost, magnet and invisibility count down in Update and switch their effects off when
 * they run out. Only the copy that is its GameController's playerController acts.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

// Scene: each prefab in GameController.characters is an object with PlayerController
// (playerCharacter, clipStandby and clipsRun set; helmet/shield/boots/wings objects optional), an
// Animation holding its clips and an AudioSource. Only the copy that GameController made its
// playerController runs. Also needed: RoadController, InputController, GlobalSettings and
// GameController.chaserController.
public class PlayerController : MonoBehaviour
{
	/// <summary>
	/// Jumping and sliding end on their own when _actionTime runs out; dying becomes dead after
	/// dyingTime.
	/// </summary>
	public enum playerAction { running, jumping, sliding, dying, dead }

	/// <summary>
	/// noLeanStumble and NoJumpGapOnlyJust only make the runner stumble, noTurn comes from a missed
	/// corner, and hit matches the other results against equipment.
	/// </summary>
	public enum playerCollisionResult { none, noJumpGap, noJumpGapAlmost, NoJumpGapOnlyJust, noJumpObstacle, noDuck, noLean, noLeanStumble, noTurn, hitBomb, noStamina }

	public enum playerEventType { stateChange, playerStumbled, CellMessage, stopped }

	public delegate void PlayerEventHandler(playerEventType eventType, PlayerController player);
	/// <summary>
	/// Raised with stateChange when the whole-unit distance changes, with playerStumbled, with
	/// CellMessage on entering a cell that has a message, and with stopped when dying ends.
	/// </summary>
	public static event PlayerEventHandler PlayerEvent;
	/// <summary>
	/// Raised with the clip name each time playAnimation starts a clip.
	/// </summary>
	public static event Action<string> OnStartAnimation;

	public string playerCharacter;
	public PlayerSkill skill;
	public AnimationClip[] clipsRun;
	public AnimationClip clipStandby;
	public GameObject helmet;
	public GameObject shield;
	public GameObject boots;
	public GameObject wings;

	[HideInInspector]
	public GameController gameController;

	public playerAction currentAction;
	public playerCollisionResult deathReason;
	public RoadCell currentCell;
	/// <summary>
	/// Position within currentCell, from 0 up to but below 1; move carries whole units over into
	/// the following cells.
	/// </summary>
	public float cellProgress;
	public float cellProgressLastFrame;
	/// <summary>
	/// True only in a frame in which move entered at least one new cell.
	/// </summary>
	public bool cellProgressAdvancedThisFrame;
	/// <summary>
	/// Lateral offset of the runner, eased toward _lane times laneWidth, so it is -0.5, 0 or 0.5
	/// once settled.
	/// </summary>
	public float tilt;
	public float playerSpeed;
	public int distanceTravelled;

	// times in seconds, speeds in cells per second; lanes at -0.5, 0, 0.5 of tilt
	public const float jumpTime = .7f;
	public const float slideTime = .8f;
	private const float dyingTime = 1f;
	private const float stumbleTime = .6f;
	private const float laneWidth = .5f;
	private const float tiltSpeed = 8f;
	/// <summary>
	/// Seconds over which playerSpeed ramps from start to max speed; after that Mathf.Lerp holds it
	/// at max.
	/// </summary>
	private const float speedRampTime = 120f;
	/// <summary>
	/// How close an item's lane must be to the runner's tilt for the item to be collected.
	/// </summary>
	private const float reach = .3f;

	private float _actionTime;
	private float _dyingTime;
	private float _stumbleTime;
	private float _graceTime;
	private float _boostTime;
	private float _magnetTime;
	private float _invisibleTime;
	private float _runTime;
	private float _posLast;
	/// <summary>
	/// Distance at which the ahead boost ends; 0 while no ahead boost is on.
	/// </summary>
	private int _aheadTarget;
	/// <summary>
	/// Bit flags of ahead boosts already used this run: 1 for the 1000 one, 2 for the 2500 one.
	/// </summary>
	private int _aheadUsed;
	private int _lane;
	private int _cellsRun;
	/// <summary>
	/// Index of the corner already turned or passed, so that corner is judged only once.
	/// </summary>
	private int _turnedCell = -1;
	/// <summary>
	/// Set once a hit in this cell is handled, so the collider is not tested again until the next
	/// cell.
	/// </summary>
	private bool _cellCleared;
	private bool _wings;

	public bool magnetActive { get { return _magnetTime > 0 || skill == PlayerSkill.Magnet; } }
	public bool isInvisible { get { return _invisibleTime > 0; } }
	public bool isBoosting { get { return _boostTime > 0 || _aheadTarget > 0; } }

	/// <summary>
	/// Every character copy subscribes to input, but only the one GameController runs reacts.
	/// </summary>
	private bool isRunner { get { return gameController != null && gameController.playerController == this; } }

	void OnEnable()
	{
		InputController.InputEvent += onInput;
	}

	void OnDisable()
	{
		UnHook();
	}

	public void UnHook()
	{
		InputController.InputEvent -= onInput;
	}

	/// <summary>
	/// A new run on a new road: back to the start cell at start speed, every effect off.
	/// </summary>
	public void reset()
	{
		RoadController road = RoadController.GetInstance();
		road.resetRoad();
		currentCell = road.getStartCell();
		cellProgress = 0;
		cellProgressLastFrame = 0;
		cellProgressAdvancedThisFrame = false;
		// The first collect sweep starts at the start cell.
		_posLast = currentCell.index;
		currentAction = playerAction.running;
		deathReason = playerCollisionResult.none;
		tilt = 0;
		_lane = 0;
		distanceTravelled = 0;
		_cellsRun = 0;
		_runTime = 0;
		_actionTime = _dyingTime = _stumbleTime = _graceTime = _boostTime = _magnetTime = _invisibleTime = 0;
		_aheadTarget = 0;
		_aheadUsed = 0;
		_turnedCell = -1;
		_cellCleared = false;
		playerSpeed = startSpeed;
		place();
	}

	public void resurrect()
	{
		currentAction = playerAction.running;
		deathReason = playerCollisionResult.none;
		_actionTime = 0;
		// The current cell's obstacle and corner count as already passed, and one second of grace
		// covers what follows.
		_cellCleared = true;
		_turnedCell = currentCell.index;
		_graceTime = 1f;
		playRandomAnimation(clipsRun, -1);
	}

	public void killPlayer(playerCollisionResult reason)
	{
		// A further hit while dying or dead keeps the first death reason.
		if (currentAction == playerAction.dying || currentAction == playerAction.dead) return;
		deathReason = reason;
		currentAction = playerAction.dying;
		_dyingTime = dyingTime;
		_actionTime = 0;
		playAnimation("die_0", 1f);
	}

	private float startSpeed { get { return GameController.isCornerRun ? GlobalSettings.GetInstance().playerSpeedStart_corner : GlobalSettings.GetInstance().playerSpeedStart; } }
	private float maxSpeed { get { return GameController.isCornerRun ? GlobalSettings.GetInstance().playerSpeedMax_corner : GlobalSettings.GetInstance().playerSpeedMax; } }

	void Update()
	{
		// Nothing runs outside the playing state, so pausing also stops every timer.
		if (!isRunner || gameController.currentGameState != GameController.gameState.playing || currentAction == playerAction.dead) return;
		float dt = Time.deltaTime;
		if (currentAction == playerAction.dying)
		{
			// While dying, only this timer runs; at zero the runner is dead and stopped is raised,
			// once, since later frames return early.
			if ((_dyingTime -= dt) <= 0)
			{
				currentAction = playerAction.dead;
				raise(playerEventType.stopped);
			}
			return;
		}
		// expire returns true only in the frame in which a running timer crosses zero.
		if (expire(ref _actionTime, dt))
		{
			currentAction = playerAction.running;
			playRandomAnimation(clipsRun, -1);
		}
		expire(ref _stumbleTime, dt);
		expire(ref _graceTime, dt);
		// The boost effect ends only when neither a timed boost nor an ahead boost remains.
		if (expire(ref _boostTime, dt) && !isBoosting) endBoost();
		// The magnet icon stays on while the Magnet skill keeps the magnet active.
		if (expire(ref _magnetTime, dt) && !magnetActive) gameController.puMagnet.gameObject.SetActive(false);
		if (expire(ref _invisibleTime, dt)) gameController.puInvis.gameObject.SetActive(false);

		_runTime += dt;
		// Example: 60 seconds into a run the speed lies halfway between start and max.
		playerSpeed = Mathf.Lerp(startSpeed, maxSpeed, _runTime / speedRampTime);
		// An ahead boost runs at four times max speed and a timed boost at 1.5 times; e.g. a max
		// of 20 gives 80 or 30 cells per second.
		float speed = _aheadTarget > 0 ? maxSpeed * 4f : _boostTime > 0 ? maxSpeed * 1.5f : playerSpeed;
		if (_stumbleTime > 0) speed *= .7f;
		// Moving first lets collision and collection judge the new position; place then shows the
		// result.
		move(speed * dt);
		checkCollision();
		collect();
		place();
	}

	/// <summary>
	/// A timer already at or below zero is left as it is and returns false.
	/// </summary>
	private static bool expire(ref float t, float dt)
	{
		if (t <= 0) return false;
		t -= dt;
		return t <= 0;
	}

	private void move(float advance)
	{
		RoadController road = RoadController.GetInstance();
		// Keeps the position from before this move, so collect can sweep the stretch just run.
		_posLast = currentCell.index + cellProgress;
		cellProgressLastFrame = cellProgress;
		cellProgressAdvancedThisFrame = false;
		cellProgress += advance;
		// A large step can cross several cells in one frame; each entered cell is announced to the
		// road, which builds ahead and recycles cells behind.
		while (cellProgress >= 1f)
		{
			cellProgress -= 1f;
			currentCell = road.getCell(currentCell.index + 1);
			_cellsRun++;
			_cellCleared = false;
			cellProgressAdvancedThisFrame = true;
			road.runnerEntered(currentCell);
			if (!string.IsNullOrEmpty(currentCell.cellMessage)) raise(playerEventType.CellMessage);
			if (currentCell.tutorialIndex >= 0) RoadTutorialController.TriggerTutorialIfNotShownYet(currentCell.tutorialIndex, currentCell.direction);
		}
		// Distance counts cells run since reset, not cell indices; e.g. 12 cells plus 0.5 progress
		// at 10 per cell gives 125.
		int d = (int)((_cellsRun + cellProgress) * GlobalSettings.GetInstance().roadDistancePerCell);
		if (d != distanceTravelled)
		{
			distanceTravelled = d;
			raise(playerEventType.stateChange);
		}
		// Reaching the target ends the ahead boost and clears both ahead flags.
		if (_aheadTarget > 0 && distanceTravelled >= _aheadTarget)
		{
			_aheadTarget = 0;
			gameController.ahead1000Active = false;
			gameController.ahead2500Active = false;
			if (!isBoosting) endBoost();
		}
		// At tiltSpeed 8, a move of 0.5 to the next lane takes 1/16 of a second.
		tilt = Mathf.MoveTowards(tilt, _lane * laneWidth, tiltSpeed * Time.deltaTime);
	}

	private void checkCollision()
	{
		// Invisibility, any boost and grace all prevent damage, but a corner still gets marked as
		// passed.
		bool safe = isInvisible || isBoosting || _graceTime > 0;
		// Reaching the middle of a corner without having turned counts as a missed turn.
		if (currentCell.isCorner && cellProgress >= .5f && _turnedCell != currentCell.index)
		{
			_turnedCell = currentCell.index;
			if (!safe) hit(playerCollisionResult.noTurn);
			return;
		}
		if (safe || _cellCleared) return;
		playerCollisionResult r = currentCell.cellCollider.getCollisionResult(this);
		if (r != playerCollisionResult.none) hit(r);
	}

	/// <summary>
	/// A brushed edge or a gap only just missed is a stumble; any other hit is taken by the
	/// matching equipment while it has health (helmet: duck, shield: obstacle and lean, boots:
	/// gaps), then by the wings once, else it kills.
	/// </summary>
	private void hit(playerCollisionResult r)
	{
		if (r == playerCollisionResult.noLeanStumble || r == playerCollisionResult.NoJumpGapOnlyJust)
		{
			// A gap missed by only a little is marked cleared so it cannot hit again; after a
			// brushed edge the cell can still hit later.
			if (r == playerCollisionResult.NoJumpGapOnlyJust) _cellCleared = true;
			_stumbleTime = stumbleTime;
			playAnimation("stumble_0", 1f);
			raise(playerEventType.playerStumbled);
			return;
		}
		// Each absorbed hit marks the cell cleared, so one obstacle cannot cost a second piece of
		// health.
		_cellCleared = true;
		GameController g = gameController;
		if (r == playerCollisionResult.noDuck && g.HealthHelm > 0)
		{
			// Example: with HealthHelm at 1, a missed duck lowers it to 0 and hides the helmet.
			if (--g.HealthHelm <= 0) enableHelmet(false);
		}
		else if ((r == playerCollisionResult.noJumpObstacle || r == playerCollisionResult.noLean || r == playerCollisionResult.hitBomb) && g.HealthShield > 0)
		{
			if (--g.HealthShield <= 0) enableShield(false);
		}
		else if ((r == playerCollisionResult.noJumpGap || r == playerCollisionResult.noJumpGapAlmost) && g.HealthBoots > 0)
		{
			if (--g.HealthBoots <= 0) enableBoots(false);
		}
		else if (_wings)
		{
			enableWings(false);
			// Losing the wings gives a second of grace.
			_graceTime = 1f;
		}
		else
		{
			// The pickup sound below plays only for absorbed hits.
			killPlayer(r);
			return;
		}
		audio.PlayOneShot(AudioContainer.getAudioClip("ui_consumable"));
	}

	/// <summary>
	/// Coins and power-ups whose spot the runner passed this frame in its lane; with the magnet
	/// every coin within a few units along the road.
	/// </summary>
	private void collect()
	{
		RoadController road = RoadController.GetInstance();
		float now = currentCell.index + cellProgress;
		// Magnet range in progress units: (4 + magnet level) / cellLength, e.g. level 2 gives 0.6
		// of a cell; -1 turns the distance test off.
		float range = magnetActive ? (4f + GameController.PowerupMagnet) / RoadCell.cellLength : -1f;
		// Checks the cell behind, this cell and the next one, because the sweep can reach across a
		// cell boundary.
		for (int i = -1; i <= 1; i++)
		{
			RoadCell c = road.getCell(currentCell.index + i);
			if (c == null) continue;
			// Runs backwards so that RemoveAt does not skip an item.
			for (int k = c.coins.Count - 1; k >= 0; k--)
			{
				CoinController coin = c.coins[k];
				if (passed(c.index + coin.progress, coin.lane, now) || Mathf.Abs(c.index + coin.progress - now) <= range)
				{
					c.coins.RemoveAt(k);
					coin.collect();
				}
			}
			// The magnet never attracts power-ups.
			for (int k = c.powerups.Count - 1; k >= 0; k--)
			{
				PowerupsController pu = c.powerups[k];
				if (passed(c.index + pu.progress, pu.lane, now))
				{
					c.powerups.RemoveAt(k);
					pu.collect();
				}
			}
		}
	}

	private bool passed(float at, float lane, float now)
	{
		// Between last frame's position and this one, each widened by 0.01, and in a lane within
		// reach of the current tilt.
		return at >= _posLast - .01f && at <= now + .01f && Mathf.Abs(lane - tilt) < reach;
	}

	private void place()
	{
		Vector3 p = currentCell.worldPosition(cellProgress, tilt);
		// _actionTime counts down from jumpTime, so the sine arc peaks at 1.2 halfway through the
		// jump and lands at 0.
		if (currentAction == playerAction.jumping) p.y += Mathf.Sin(Mathf.PI * (1f - _actionTime / jumpTime)) * 1.2f;
		transform.position = p;
		// The facing switches to the new heading halfway through a corner.
		transform.rotation = Quaternion.LookRotation(RoadCell.directionVector(currentCell.headingAt(cellProgress)));
	}

	private void raise(playerEventType t)
	{
		if (PlayerEvent != null) PlayerEvent(t, this);
	}

	private void onInput(InputController.inputAction action)
	{
		if (!isRunner || gameController.currentGameState != GameController.gameState.playing) return;
		if (currentAction == playerAction.dying || currentAction == playerAction.dead) return;
		switch (action)
		{
			case InputController.inputAction.swipeUp:
				// A swipe up during a jump is ignored; during a slide it replaces the slide.
				if (currentAction != playerAction.jumping) setAction(playerAction.jumping, jumpTime, "jump_0");
				break;
			case InputController.inputAction.swipeDown:
				if (currentAction != playerAction.sliding) setAction(playerAction.sliding, slideTime, "slide_0");
				break;
			case InputController.inputAction.swipeLeft:
				steer(false);
				break;
			case InputController.inputAction.swipeRight:
				steer(true);
				break;
		}
	}

	private void setAction(playerAction a, float time, string clipName)
	{
		currentAction = a;
		_actionTime = time;
		playAnimation(clipName, 1f);
	}

	/// <summary>
	/// A swipe toward a corner in the runner's cell (before its turn point) or the next one (in the
	/// second half of this cell) turns there; otherwise it leans one lane over.
	/// </summary>
	private void steer(bool right)
	{
		// A corner counts before its turn point in this cell, or in the next cell once the runner
		// is in the second half of this one.
		RoadCell corner = currentCell.isCorner && cellProgress < .5f ? currentCell : null;
		if (corner == null && cellProgress >= .5f)
		{
			RoadCell next = RoadController.GetInstance().getCell(currentCell.index + 1);
			if (next.isCorner) corner = next;
		}
		// The swipe must match the corner's side. Setting _turnedCell makes checkCollision treat
		// the corner as passed. A swipe to the wrong side leans instead.
		if (corner != null && corner.index != _turnedCell && (corner.type == RoadCell.cellType.L_Tile_Right) == right)
		{
			_turnedCell = corner.index;
			return;
		}
		// Example: in the right lane a further right swipe leaves _lane at 1.
		_lane = Mathf.Clamp(_lane + (right ? 1 : -1), -1, 1);
	}

	public void startBoost()
	{
		int ahead = 0;
		// Each ahead boost applies once per run.
		if (gameController.ahead1000Active && (_aheadUsed & 1) == 0) { _aheadUsed |= 1; ahead += 1000; }
		if (gameController.ahead2500Active && (_aheadUsed & 2) == 0) { _aheadUsed |= 2; ahead += 2500; }
		// Example: at distance 300 with both active the target is 3800; a running ahead boost
		// extends from its target. Otherwise a timed boost of at least 3 seconds plus the boost
		// level.
		if (ahead > 0) _aheadTarget = Mathf.Max(_aheadTarget, distanceTravelled) + ahead;
		else _boostTime = Mathf.Max(_boostTime, 3f + GameController.PowerupBoost);
	}

	private void endBoost()
	{
		// A grace second lets the runner get through the moment it slows down.
		_graceTime = 1f;
		gameController.puBoost.gameObject.SetActive(false);
	}

	public void startMagnet()
	{
		// Never shortens a running magnet: 8 seconds plus 2 per level, e.g. level 3 gives 14.
		_magnetTime = Mathf.Max(_magnetTime, 8f + 2f * GameController.PowerupMagnet);
	}

	/// <summary>
	/// Long invisibility is the power-up (its level adds time); short is the grace after a continue.
	/// </summary>
	public void makeInvisible(bool isLong)
	{
		// Example: at level 2 this gives 10 seconds when long, or 3 seconds when short.
		float t = isLong ? 6f + 2f * GameController.PowerupInvisibility : 2f + .5f * GameController.PowerupInvisibility;
		_invisibleTime = Mathf.Max(_invisibleTime, t);
	}

	public void pickPowerup(PowerupsController.PowerupType type)
	{
		audio.PlayOneShot(AudioContainer.getAudioClip("pu_" + type));
	}

	public void enableWings(bool on)
	{
		_wings = on;
		if (wings != null) wings.SetActive(on);
	}

	public void enableHelmet(bool on)
	{
		if (helmet != null) helmet.SetActive(on);
	}

	public void enableShield(bool on)
	{
		if (shield != null) shield.SetActive(on);
	}

	public void enableBoots(bool on)
	{
		if (boots != null) boots.SetActive(on);
	}

	public void checkAndEnableUpgrades()
	{
		// An upgrade shows only when it is both owned and equipped.
		enableHelmet(PlayerData.utilsHelmet > 0 && PlayerData.isUtilsHelmetEquipied);
		enableShield(PlayerData.utilsShield > 0 && PlayerData.isUtilsShieldEquipied);
		enableBoots(PlayerData.utilsBoots > 0 && PlayerData.isUtilsBootsEquipied);
	}

	public void playAnimation(string clipName, float speed = 1f)
	{
		animation.CrossFade(clipName);
		AnimationState s = animation[clipName];
		// The speed applies only when the Animation holds a state of that name.
		if (s != null) s.speed = speed;
		if (OnStartAnimation != null) OnStartAnimation(clipName);
	}

	/// <summary>
	/// One of the clips at random; a negative speed follows the run speed.
	/// </summary>
	public void playRandomAnimation(AnimationClip[] clips, float speed)
	{
		if (clips == null || clips.Length == 0) return;
		// Example: at twice the start speed, a negative speed plays the clip at 2x.
		playAnimation(clips[Random.Range(0, clips.Length)].name, speed < 0 ? playerSpeed / startSpeed : speed);
	}
}
