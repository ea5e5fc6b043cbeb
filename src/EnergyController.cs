/*
 * Tracks energy that recharges one unit per rechargeSec up to 5. The recharge window's start time
 * is persisted as a string in PlayerData and cached as a DateTime. Start credits recharges earned
 * while the game was closed. A once-per-second check then adds more, and consumeEnergy opens a new
 * window when energy drops from full.
 */
using UnityEngine;
using System;

public class EnergyController : MonoBehaviour
{
	private static EnergyController _instance;
	
	public float rechargeSec = 1080f;

    private DateTime _cachedChargeStartTime;
    /// <summary>
    /// Energy as last set by Start or consumeEnergy; gates the per-second recharge check.
    /// </summary>
    private int _cachedEnergy;
	
	public static EnergyController GetInstance()
	{
		if (_instance == null)
			Debug.LogError ("EnergyController instace == null");
		
		return _instance;
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		if (!string.IsNullOrEmpty(PlayerData.energyChargeStartTime))
        {
            DateTime oldDate = DateTime.Parse(PlayerData.energyChargeStartTime);
            float rechargeFrontierSeconds = (float)(TimeManager.GetCurrentDateTime() - oldDate).TotalSeconds;
            // Credits each whole recharge period that has elapsed. With 1080 s, 2500 s elapsed and
            // energy 2: 1420 > 0 gives 3, 340 > 0 gives 4, then -740 stops. The start moves
            // forward 2160 s, so the leftover 340 s counts toward the next unit.
            while (PlayerData.energy < 5)
            {
                rechargeFrontierSeconds -= rechargeSec;
                // Strictly greater than zero, so a period that has just ended exactly is left to
                // the per-second check.
                if (rechargeFrontierSeconds > 0)
                {
                    PlayerData.energy++;
                    oldDate = oldDate.AddSeconds(rechargeSec);
                }
                else
                    break;
            }
            PlayerData.energyChargeStartTime = oldDate.ToString();
            _cachedChargeStartTime = oldDate;
        }
        else
        {
            DateTime now = TimeManager.GetCurrentDateTime();
            PlayerData.energyChargeStartTime = now.ToString();
            _cachedChargeStartTime = now;
        }
        _cachedEnergy = PlayerData.energy;
        // Starts the per-second check right away, then repeats it every second.
        InvokeRepeating("updateEnergyCharge", 0, 1);
	}

    void Update()
    {
        
    }

    void updateEnergyCharge()
    {
        if (_cachedEnergy < 5)
        {
            float remainingSeconds = 0;
            
            if ((remainingSeconds = getChargeRemainingSeconds()) <= 0)
            {
                // Each credited unit restarts the window at the current time rather than advancing
                // it by rechargeSec. Any time past the end of the window is therefore dropped.
                while (remainingSeconds < 0 && PlayerData.energy < 5)
                {
                    remainingSeconds += rechargeSec;
                    PlayerData.energy++;
                    PlayerData.energyChargeStartTime = TimeManager.GetCurrentDateTime().ToString();
                    _cachedChargeStartTime = TimeManager.GetCurrentDateTime();
                }
            }
        }
    }

    public float getChargeRemainingSeconds()
    {
        // Equals start + rechargeSec - now. A window that began 1000 s ago with 1080 s gives 80; a
        // negative result means the window has passed.
        return (float)((_cachedChargeStartTime - TimeManager.GetCurrentDateTime()).TotalSeconds + rechargeSec);
    }

    public void consumeEnergy()
    {
        int lastEnergy = PlayerData.energy;
        PlayerData.energy--;
        _cachedEnergy = lastEnergy - 1;
        // A new window starts only when dropping from exactly 5. Below that, the running timer
        // continues.
        if (lastEnergy == 5)
        {
            PlayerData.energyChargeStartTime = TimeManager.GetCurrentDateTime().ToString();
            _cachedChargeStartTime = TimeManager.GetCurrentDateTime();
        }
    }
}
