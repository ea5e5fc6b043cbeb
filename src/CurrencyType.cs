/// <summary>
/// Price currency: coins or gems as counts; IAP priced through the store.
/// </summary>
public enum CurrencyType
{
	Coin,
	Gem,
	IAP
}
