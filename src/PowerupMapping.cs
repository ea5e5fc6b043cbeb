/// <summary>
/// The price of raising a power-up to level.
/// </summary>
[System.Serializable]
public class PowerupMapping
{
	public PowerupsController.PowerupType type;
	public int level;
	public CurrencyType currency;
	public int cost;
}
