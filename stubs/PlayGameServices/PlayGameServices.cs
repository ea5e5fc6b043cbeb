// Stand-in for the Google Play games plugin (PlayGameServices, GPGManager, GPG* types). Signed out
// until authenticate(), which signs in locally; the player's best scores and unlocked achievements
// are kept, as the service keeps them on the account, in the JSON file that env PLAY_GAMES_DATA
// names ({"scores": {"id": n}, "achievements": ["id"]}; in memory only without it), and the
// leaderboard and achievement screens are printed as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public enum GPGLeaderboardTimeScope { AllTime = 3 }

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
	class Account
	{
		public Dictionary<string, long> scores = new Dictionary<string, long>();
		public List<string> achievements = new List<string>();
	}

	static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
	static string playerId;
	static Account account = new Account();

	static PlayGameServices()
	{
		EngineHost.Resetting += () => { playerId = null; account = new Account(); };
	}

	static string file { get { return Environment.GetEnvironmentVariable("PLAY_GAMES_DATA"); } }

	static void save()
	{
		if (!string.IsNullOrEmpty(file)) File.WriteAllText(file, JsonSerializer.Serialize(account, json));
	}

	public static bool isSignedIn() { return playerId != null; }

	public static void authenticate()
	{
		playerId = "local:" + Environment.UserName;
		if (!string.IsNullOrEmpty(file) && File.Exists(file)) account = JsonSerializer.Deserialize<Account>(File.ReadAllText(file), json);
		GPGManager.OnAuthenticated(playerId);
	}

	// The service keeps a player's best score on each leaderboard.
	public static void submitScore(string leaderboardId, long score)
	{
		if (!isSignedIn()) return;
		long best;
		if (!account.scores.TryGetValue(leaderboardId, out best) || score > best) account.scores[leaderboardId] = score;
		save();
	}

	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope)
	{
		long best;
		Console.Out.WriteLine("Leaderboard " + leaderboardId + " (" + timeScope + "): "
			+ (isSignedIn() && account.scores.TryGetValue(leaderboardId, out best) ? playerId + " " + best : "no scores"));
	}

	public static void showAchievements()
	{
		Console.Out.WriteLine("Achievements unlocked: " + account.achievements.Count);
		foreach (string id in account.achievements) Console.Out.WriteLine("  " + id);
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		if (!isSignedIn() || account.achievements.Contains(achievementId)) return;
		account.achievements.Add(achievementId);
		save();
		if (showsCompletionNotification) Console.Out.WriteLine("Achievement unlocked: " + achievementId);
	}

	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		return account.achievements.Select(id => new GPGAchievementMetadata { achievementId = id, state = 0 }).ToList();
	}
}
