// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file named by env GAME_PREFS_FILE (default
// "playerprefs.txt"): {"key": ["s"|"i", "value"], ...}. Loaded on EngineHost.Reset, written by Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> values;

		static string FilePath => Environment.GetEnvironmentVariable("GAME_PREFS_FILE") is string p && p != "" ? p : "playerprefs.txt";

		internal static void Load()
		{
			values = new Dictionary<string, string[]>();
			if (!File.Exists(FilePath)) return;
			try { values = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)) ?? values; }
			catch (JsonException e) { Debug.LogError("PlayerPrefs: unreadable " + FilePath + ": " + e.Message); }
		}

		static Dictionary<string, string[]> Values { get { if (values == null) Load(); return values; } }

		public static void Save() =>
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));

		static string Get(string key, string type) => Values.TryGetValue(key, out var v) && v.Length == 2 && v[0] == type ? v[1] : null;

		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteAll() => Values.Clear();

		public static string GetString(string key) => Get(key, "s") ?? "";
		public static void SetString(string key, string value) => Values[key] = new[] { "s", value ?? "" };

		public static int GetInt(string key) =>
			int.TryParse(Get(key, "i"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? n : 0;
		public static void SetInt(string key, int value) => Values[key] = new[] { "i", value.ToString(CultureInfo.InvariantCulture) };
	}
}
