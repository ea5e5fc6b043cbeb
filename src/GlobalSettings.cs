using UnityEngine;

/// <summary>
/// The game's tuning values, set in the scene.
/// </summary>
public class GlobalSettings : MonoBehaviour
{
	public static event System.Action<float> StaminaPerGameChanged;

	private static GlobalSettings _instance;

	public float staminaPerGame = 100f;
	public float staminaDrainPerSecond = 1f;
	// A stumble costs this share of staminaPerGame.
	public float staminaPenaltyOnStumble = 0.1f;
	public bool saveStatsAtQuit = true;
	// Metres a cell counts for in the run distance.
	public int roadDistancePerCell = 10;
	public int numCellsToSwitchTheme = 50;
	// Runner speeds in cells per second.
	public float playerSpeedStart = 1.5f;
	public float playerSpeedMax = 3f;
	public float playerSpeedStart_corner = 2f;
	public float playerSpeedMax_corner = 3.5f;
	public bool unlockMissionsAtFinish = false;
	public bool saveMissionRewardsNonProgressively = false;

	public static GlobalSettings GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public float StaminaPerGame
	{
		get { return staminaPerGame; }
		set
		{
			staminaPerGame = value;
			if (StaminaPerGameChanged != null)
				StaminaPerGameChanged(value);
		}
	}
}
