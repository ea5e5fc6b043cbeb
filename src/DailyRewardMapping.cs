/// <summary>
/// One gift of the daily lucky draw; the draw only counts them.
/// </summary>
[System.Serializable]
public class DailyRewardMapping
{
}
