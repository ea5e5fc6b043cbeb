/// <summary>
/// A store package that gives quantity of a currency.
/// </summary>
[System.Serializable]
public class ConsumablePackageMapping
{
	public CurrencyType type;
	public int quantity;
	public string packageName;
}
