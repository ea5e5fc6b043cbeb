using UnityEngine;

/// <summary>
/// Shows the game's own ads, set in the scene, in the ad view. An ad is offered while the player
/// has neither clicked it nor been shown it maxShownCount times (PlayerData keeps both per adID).
/// </summary>
public class HardcodeAdController : MonoBehaviour
{
	[System.Serializable]
	public class HardcodeAd
	{
		public int adID;
		public string spriteName;
		public string link;
		public int maxShownCount = 3;
	}

	public HardcodeAd[] ads;
	public GameObject go_Ad;
	public UISprite uis_Ad;

	private static HardcodeAdController _instance;
	private HardcodeAd _shownAd;

	void Awake()
	{
		_instance = this;
	}

	static bool isAvailable(HardcodeAd ad)
	{
		return !PlayerData.GetHardCodeAdWatched(ad.adID) && PlayerData.GetHardCodeAdShownCount(ad.adID) < ad.maxShownCount;
	}

	static HardcodeAd findAd(int adID)
	{
		if (_instance == null) return null;
		foreach (HardcodeAd ad in _instance.ads)
		{
			if ((adID < 0 || ad.adID == adID) && isAvailable(ad)) return ad;
		}
		return null;
	}

	public static bool hasAds
	{
		get { return findAd(-1) != null; }
	}

	/// <summary>
	/// adID -1 shows the first ad still on offer.
	/// </summary>
	public static void ShowAd(int adID)
	{
		HardcodeAd ad = findAd(adID);
		if (ad == null) return;
		_instance._shownAd = ad;
		PlayerData.IncrementHardCodeAdShownCount(ad.adID);
		_instance.uis_Ad.spriteName = ad.spriteName;
		_instance.go_Ad.SetActive(true);
		FlurryController.LogEvent("Hardcode Ad Shown", "Ad", ad.adID.ToString());
	}

	public static void HideAd()
	{
		if (_instance == null) return;
		_instance._shownAd = null;
		_instance.go_Ad.SetActive(false);
	}

	public static void ClickedAd()
	{
		if (_instance == null || _instance._shownAd == null) return;
		HardcodeAd ad = _instance._shownAd;
		PlayerData.SetHardCodeAdWatched(ad.adID, true);
		FlurryController.LogEvent("Hardcode Ad Clicked", "Ad", ad.adID.ToString());
		HideAd();
		Application.OpenURL(ad.link);
	}
}
