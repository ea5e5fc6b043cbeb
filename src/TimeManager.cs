using System;
using UnityEngine;

/// <summary>
/// The game's clock for energy, bonus and review times: the local time plus the game time run so
/// far in this process, so time passed in game counts as time passed.
/// </summary>
public static class TimeManager
{
	static float _lastTime;
	static double _gameSeconds;

	public static DateTime GetCurrentDateTime()
	{
		float t = Time.time;
		// The game time restarts at 0 with a new scene; the time run before is kept.
		_gameSeconds += t >= _lastTime ? t - _lastTime : t;
		_lastTime = t;
		return DateTime.Now.AddSeconds(_gameSeconds);
	}

	public static DateTime GetTargetDateTime(int seconds)
	{
		return GetCurrentDateTime().AddSeconds(seconds);
	}
}
