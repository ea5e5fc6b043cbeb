/// <summary>
/// Names the three character upgrades that UpgradeMapping prices level by level.
/// </summary>
public static class UpgradeBtnController
{
	public enum UtilityType
	{
		Helmet,
		Shield,
		Boots
	}
}
