// Stand-in for the Google Play games plugin (PlayGameServices, GPGManager, GPG* types). Signed out
// until authenticate(), which signs in locally; scores and achievements are kept in memory and the
// leaderboard and achievement screens are printed as text.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum GPGLeaderboardTimeScope { Today = 1, ThisWeek = 2, AllTime = 3 }

public class GPGAchievementMetadata
{
	public string achievementId;
	public int state; // 0 unlocked, 1 revealed, 2 hidden
}

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;

	static GPGManager() { EngineHost.Resetting += () => authenticationSucceededEvent = null; }

	internal static void OnAuthenticated(string playerId)
	{
		if (authenticationSucceededEvent != null) authenticationSucceededEvent(playerId);
	}
}

public static class PlayGameServices
{
	static string playerId;
	static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
	static readonly List<string> unlocked = new List<string>();

	static PlayGameServices()
	{
		EngineHost.Resetting += () => { playerId = null; scores.Clear(); unlocked.Clear(); };
	}

	public static bool isSignedIn() { return playerId != null; }

	public static void authenticate()
	{
		playerId = "local:" + Environment.UserName;
		GPGManager.OnAuthenticated(playerId);
	}

	// The service keeps a player's best score on each leaderboard.
	public static void submitScore(string leaderboardId, long score)
	{
		if (!isSignedIn()) return;
		long best;
		if (!scores.TryGetValue(leaderboardId, out best) || score > best) scores[leaderboardId] = score;
	}

	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope)
	{
		long best;
		Console.Out.WriteLine("Leaderboard " + leaderboardId + " (" + timeScope + "): "
			+ (isSignedIn() && scores.TryGetValue(leaderboardId, out best) ? playerId + " " + best : "no scores"));
	}

	public static void showAchievements()
	{
		Console.Out.WriteLine("Achievements unlocked: " + unlocked.Count);
		foreach (string id in unlocked) Console.Out.WriteLine("  " + id);
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		if (!isSignedIn() || unlocked.Contains(achievementId)) return;
		unlocked.Add(achievementId);
		if (showsCompletionNotification) Console.Out.WriteLine("Achievement unlocked: " + achievementId);
	}

	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		return unlocked.Select(id => new GPGAchievementMetadata { achievementId = id, state = 0 }).ToList();
	}
}
