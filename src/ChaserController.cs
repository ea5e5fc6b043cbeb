/*
 * Places the chaser each frame a set number of cells behind the runner along the road, easing that
 * gap between normal, close and boost values. A stumble event from PlayerController starts a
 * three-second close spell. Update runs only while the game is in the playing state and the runner
 * is alive. It eases the gap, ends any timed jump or slide, repositions the chaser, then asks the
 * current cell's collider whether to jump or slide.
 */
using UnityEngine;

/// <summary>
/// The chaser runs a little behind the runner on the same cells, closer after a stumble and far
/// back while the runner boosts. It jumps or slides where its CellCollider check says it must.
/// </summary>
public class ChaserController : MonoBehaviour
{
	public enum chaserAction { running, jumping, sliding }

	public chaserAction currentAction;
	public RoadCell currentCell;
	public float cellProgress;

	private const float lagNormal = .6f;
	private const float lagClose = .3f;
	private const float lagBoost = 2.5f;

	/// <summary>
	/// The gap is in cells, so 0.6 means just over half a cell behind the runner.
	/// </summary>
	private float _lag = lagNormal;
	private float _actionTime;
	private float _closeTime;
	private bool _running;

	void Awake()
	{
		PlayerController.PlayerEvent += onPlayerEvent;
	}

	void OnDestroy()
	{
		PlayerController.PlayerEvent -= onPlayerEvent;
	}

	private void onPlayerEvent(PlayerController.playerEventType eventType, PlayerController player)
	{
		if (eventType == PlayerController.playerEventType.playerStumbled) _closeTime = 3f;
	}

	public void reset()
	{
		_lag = lagNormal;
		_actionTime = 0;
		_closeTime = 0;
		_running = false;
		currentAction = chaserAction.running;
		follow(GameController.GetInstance().playerController);
	}

	void Update()
	{
		GameController gc = GameController.GetInstance();
		if (gc == null || gc.playerController == null || gc.playerController.currentCell == null || gc.currentGameState != GameController.gameState.playing) return;
		PlayerController p = gc.playerController;
		if (p.currentAction == PlayerController.playerAction.dying || p.currentAction == PlayerController.playerAction.dead) return;
		float dt = Time.deltaTime;
		if (!_running)
		{
			_running = true;
			animation.CrossFade("run_0");
		}
		_closeTime -= dt;
		// Eases at half a cell per second, so dropping back from 0.6 to the boost gap of 2.5 takes
		// about 3.8 seconds; boosting outranks the close spell.
		_lag = Mathf.MoveTowards(_lag, p.isBoosting ? lagBoost : _closeTime > 0 ? lagClose : lagNormal, .5f * dt);
		// Counts down a jump or slide; the decrement runs only while time is left, and reaching
		// zero switches back to running.
		if (_actionTime > 0 && (_actionTime -= dt) <= 0)
		{
			currentAction = chaserAction.running;
			animation.CrossFade("run_0");
		}
		follow(p);
		PlayerController.playerCollisionResult r = currentCell.cellCollider.getCollisionResult(this);
		if (r == PlayerController.playerCollisionResult.noDuck) act(chaserAction.sliding, PlayerController.slideTime, "slide_0");
		else if (r != PlayerController.playerCollisionResult.none) act(chaserAction.jumping, PlayerController.jumpTime, "jump_0");
	}

	private void act(chaserAction a, float time, string clipName)
	{
		currentAction = a;
		_actionTime = time;
		animation.CrossFade(clipName);
	}

	private void follow(PlayerController p)
	{
		// Road position in cell units. A runner on cell 10 at progress 0.2 with a gap of 0.6 gives
		// 9.6, which is cell 9 at progress 0.6. When getCell yields null, the chaser sits at the
		// start of the runner's cell.
		float at = p.currentCell.index + p.cellProgress - _lag;
		int i = Mathf.FloorToInt(at);
		RoadCell c = RoadController.GetInstance().getCell(i);
		currentCell = c != null ? c : p.currentCell;
		cellProgress = c != null ? at - i : 0f;
		Vector3 pos = currentCell.worldPosition(cellProgress, 0f);
		// Jump height follows half a sine wave over jumpTime and peaks at 1.2 units halfway
		// through.
		if (currentAction == chaserAction.jumping) pos.y += Mathf.Sin(Mathf.PI * (1f - _actionTime / PlayerController.jumpTime)) * 1.2f;
		transform.position = pos;
	}
}
