/*
 * Shows energy as five counter icons plus a label. Below 5 the label is a countdown refreshed
 * every second from EnergyController; at 5 or more it shows the surplus. It is redrawn whenever
 * PlayerData.OnEnergyChanged fires.
 */
using UnityEngine;

public class EnergyViewController : MonoBehaviour 
{
    public GameObject energyBtn;
    public UILabel timer;
    public GameObject buyBtn;
    public GameObject[] counters;
    private int _cachedEnergy;

    void Awake()
    {
        PlayerData.OnEnergyChanged += setElements;
        _cachedEnergy = PlayerData.energy;
        setElements(_cachedEnergy);
    }

    void OnDestroy()
    {
        PlayerData.OnEnergyChanged -= setElements;
    }

    void setElements(int energy)
    {
        _cachedEnergy = energy;
        ResetCounter(_cachedEnergy);
        if (_cachedEnergy < 5)
        {
			InvokeRepeating("updateTimer", 0, 1);
        }
        else
        {
            CancelInvoke("updateTimer");
            // Shows the amount above 5, so 7 displays "+2" and 5 displays "+0".
            timer.text = "+" + (_cachedEnergy - 5);
        }
        // At exactly 5 the buy button shows, and the energy button shows only above 5.
        buyBtn.SetActive(_cachedEnergy <= 5);
        energyBtn.SetActive(_cachedEnergy > 5);
    }

    void ResetCounter(int c)
    {
        int l = c;
        // Lights counters[0..4] up to c, so counters must hold at least five entries.
        for (int i = 1; i <= 5; i++)
        {
            counters[i - 1].gameObject.SetActive(i <= l);
        }
    }

    void updateTimer()
    {
        float remainingSeconds = EnergyController.GetInstance().getChargeRemainingSeconds();
        // Formats minutes and seconds; 125.7 s shows as "02:05".
        timer.text = ((int)(remainingSeconds / 60)).ToString("D2") + ":" + ((int)remainingSeconds % 60).ToString("D2");
    }
}
