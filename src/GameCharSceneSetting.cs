using UnityEngine;

/// <summary>
/// The scene's game data: series, services, control type, the owned character, mission rewards,
/// store packages and the character price table.
/// </summary>
public class GameCharSceneSetting : MonoBehaviour
{
	[System.Serializable]
	public class GameCharSceneInfo
	{
		public string ownedChar;
		public bool hasFacebook;
		public bool canGooglePlayServices;
		public bool hasAmazonGameCircle;
		public GameControlType gameControlType;
		public ConsumablePackageMapping[] consumablePackageMappings = new ConsumablePackageMapping[0];
		public DailyRewardMapping[] dailyRewardMappings = new DailyRewardMapping[0];
	}

	/// <summary>
	/// How a character is bought: price in coins or gems, or through the store package packageId
	/// (shown as iapPrice, its product productId unlocking the character).
	/// </summary>
	[System.Serializable]
	public class CharPrice
	{
		public string character;
		public CurrencyType currency;
		public int price;
		public string iapIndex;
		public string iapPrice;
		public string packageId;
		public string productId;
	}

	private static GameCharSceneSetting _instance;

	public GameSeries gameSeries;
	public GameCharSceneInfo gameCharSceneInfo = new GameCharSceneInfo();
	public MissionReward[] missionRewards = new MissionReward[0];
	public CharPrice[] charPrices = new CharPrice[0];

	public static GameCharSceneSetting GetGameCharSceneSetting()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public GameCharSceneInfo getGameCharSceneInfo()
	{
		return gameCharSceneInfo;
	}

	public GameSeries getGameSeriesType()
	{
		return gameSeries;
	}

	/// <summary>
	/// Null for a mission without a reward.
	/// </summary>
	public MissionReward getMissionReward(MissionsController.MissionList mission)
	{
		foreach (MissionReward reward in missionRewards)
		{
			if (reward.mission == mission)
				return reward;
		}
		return null;
	}

	CharPrice findChar(string character)
	{
		foreach (CharPrice p in charPrices)
		{
			if (p.character == character)
				return p;
		}
		return null;
	}

	// A character missing from the table is free for coins.
	public CurrencyType getBuyCharCurrencyType(string character)
	{
		CharPrice p = findChar(character);
		return p == null ? CurrencyType.Coin : p.currency;
	}

	public int getCharPricing(string character)
	{
		CharPrice p = findChar(character);
		return p == null ? 0 : p.price;
	}

	public string getCharIAPPricing(string character)
	{
		CharPrice p = findChar(character);
		return p == null ? null : p.iapPrice;
	}

	public string getPurchaseCharIAPIndex(string character)
	{
		CharPrice p = findChar(character);
		return p == null ? null : p.iapIndex;
	}

	public string charToPackageId(string character)
	{
		CharPrice p = findChar(character);
		return p == null ? null : p.packageId;
	}

	/// <summary>
	/// Null for a product that unlocks no character.
	/// </summary>
	public string productIdToChar(string productId)
	{
		foreach (CharPrice p in charPrices)
		{
			if (!string.IsNullOrEmpty(p.productId) && p.productId == productId)
				return p.character;
		}
		return null;
	}
}
