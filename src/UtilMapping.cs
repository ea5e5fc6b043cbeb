/// <summary>
/// A utility on sale in the store and its price.
/// </summary>
[System.Serializable]
public class UtilMapping
{
	public StoreUtil.UtilityType type;
	public CurrencyType currency;
	public int cost;
}
