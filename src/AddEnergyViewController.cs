/*
 * Shows the player's energy as up to five sprites. It subscribes to the static energy-changed
 * event in Awake, draws the current value at once, and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class AddEnergyViewController : MonoBehaviour {

    public UISprite[] counter;
    void Awake()
    {
        PlayerData.OnEnergyChanged += ResetCounter;
        ResetCounter(PlayerData.energy);
    }

    void OnDestroy()
    {
        PlayerData.OnEnergyChanged -= ResetCounter;
    }

    void ResetCounter(int c)
    {
        int unsetCount = c;
        // The first c sprites are shown and the rest hidden. For c = 3, counter[0..2] are on and
        // counter[3..4] are off. Zero or less hides all five, above five shows all five, and
        // counter needs at least five entries.
        for (int i = 1; i <= 5; i++) // current cost count
        {
            if (i <= unsetCount) // not cost
            {
                counter[i - 1].gameObject.SetActive(true);
            }
            else
            {
                counter[i - 1].gameObject.SetActive(false);
            }
        }
    }

}
