using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game's scene for a test: its own save file, seed and stand-in settings.
public static class TestGame
{
	static readonly string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	public static string PrefsFile(string name) { return Path.Combine(dir, name + ".prefs"); }

	// A fresh save unless keepSave: then the scene restarts on the save that the last start left.
	// settings: stand-in variable and its JSON (MUNERIS_CONFIG, FACEBOOK_DATA, HEYZAP_CONFIG, PLAY_GAMES_DATA).
	public static void Start(string name, bool keepSave = false, int seed = 1, params (string variable, string json)[] settings)
	{
		Directory.CreateDirectory(dir);
		string prefs = PrefsFile(name);
		if (!keepSave)
		{
			File.Delete(prefs);
			File.Delete(prefs + ".installid");
		}
		foreach (string v in new[] { "MUNERIS_CONFIG", "FACEBOOK_DATA", "HEYZAP_CONFIG", "PLAY_GAMES_DATA" })
			Environment.SetEnvironmentVariable(v, null);
		foreach (var (variable, json) in settings)
		{
			string file = Path.Combine(dir, name + "." + variable + ".json");
			File.WriteAllText(file, json);
			Environment.SetEnvironmentVariable(variable, file);
		}
		Environment.SetEnvironmentVariable("GAME_PREFS_FILE", prefs);
		Environment.SetEnvironmentVariable("GAME_RANDOM_SEED", seed.ToString());
		EngineHost.Reset();
		GameScene.Build();
		EngineHost.Run(0.5f);
	}

	// Frames until done; false when the time ran out first.
	public static bool Until(Func<bool> done, float seconds = 60f)
	{
		float end = Time.time + seconds;
		while (!done())
		{
			if (Time.time >= end) return false;
			EngineHost.Frame();
		}
		return true;
	}

	public static void Key(KeyCode key) { Input.QueueKeyDown(key); EngineHost.Frame(); }

	public static void Click(string name) { GameScene.Find(name).SendMessage("OnClick"); EngineHost.Frame(); }

	// What a menu button does.
	public static void Gui(GuiEvents.GuiEventType e) { GameScene.Game.guiEvent(e); EngineHost.Frame(); }

	// Script exceptions the engine caught and logged during the test.
	public static void NoScriptErrors() { Assert.Empty(EngineHost.Exceptions); }
}
