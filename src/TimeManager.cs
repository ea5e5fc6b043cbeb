using System;

/// <summary>
/// The game's clock for energy, bonus and review times.
/// </summary>
public static class TimeManager
{
	public static DateTime GetCurrentDateTime()
	{
		return DateTime.Now;
	}

	public static DateTime GetTargetDateTime(int seconds)
	{
		return GetCurrentDateTime().AddSeconds(seconds);
	}
}
