/*
 * Wraps the Heyzap ad SDK in static helpers. Its object persists across scene loads. Start starts
 * the SDK, sets display listeners and fetches both incentivized and plain video ads, which the Has
 * and Show methods then query and play. A fully watched incentivized ad is reported to the game
 * controller.
 */
using UnityEngine;

public class HeyzapController : MonoBehaviour
{
    private static Heyzap.HZInterstitialAd.AdDisplayListener listener;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

	void Start () {
        Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", Heyzap.HeyzapAds.FLAG_NO_OPTIONS);
        // Make sure you set up your displayListener before calling Show/Fetch on your ad unit
        Heyzap.HZInterstitialAd.AdDisplayListener listener = delegate(string adState, string adTag) {
            Debug.Log("adState" + adState);
        };
        Heyzap.HZInterstitialAd.SetDisplayListener(listener);

        // The incentivized listener is the one that rewards the player; the interstitial listener
        // only logs.
        Heyzap.HZIncentivizedAd.SetDisplayListener(OnHZIncentivizedAdFinished);
        Heyzap.HZIncentivizedAd.Fetch();
        Heyzap.HZVideoAd.Fetch();
	}
    
    public static bool HasCornerVideo()
    {
        return Heyzap.HZIncentivizedAd.IsAvailable();
    }

    public static void ShowCornerVideo()
    {
        Heyzap.HZIncentivizedAd.Show();
    }

    public static bool HasNormalVideo()
    {
        return Heyzap.HZVideoAd.IsAvailable();
    }

    public static void ShowNormalVideo()
    {
        Debug.Log("Show Normal Heyzap Video");
        Heyzap.HZVideoAd.Show();
    }

    // "incentivized_result_complete" is the state associated with watching the entire ad.
    static void OnHZIncentivizedAdFinished( string adState, string adTag )
    {
        Debug.Log("OnHZIncentivizedAdFinished " + adState);
        // Only the complete state triggers OnCornerVideoWatched; every other state is just logged.
        if ( adState.Equals("incentivized_result_complete") )
        {
            GameController.GetInstance().OnCornerVideoWatched();
        }
    }
}
