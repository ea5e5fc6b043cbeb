/// <summary>
/// Names the store's utilities; UtilMapping pairs each with a currency and cost.
/// </summary>
public static class StoreUtil
{
	public enum UtilityType
	{
		Ahead1000,
		Ahead2500,
		Resurrect
	}
}
