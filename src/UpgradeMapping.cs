/// <summary>
/// The price of raising a character upgrade (helmet, shield, boots) to level.
/// </summary>
[System.Serializable]
public class UpgradeMapping
{
	public UpgradeBtnController.UtilityType type;
	public int level;
	public CurrencyType currency;
	public int cost;
}
