/*
 * Runs one game feature per test on a fresh scene and checks the result. Each test calls
 * TestGame.Start with its own save name, and some pass JSON settings files. It then drives the
 * game with GUI events and engine time, and asserts on static PlayerData, scene objects and
 * AppEvents.Reported. Each test ends by checking that the engine caught no script exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Muneris.AppEvent;
using UnityEngine;
using Xunit;
using G = GuiEvents.GuiEventType;

// Jobs 19-27: ads, analytics, Play games, Facebook, saves, audio, UI, labels, components.
public class ServiceJobsTests
{
	/// <summary>
	/// True when any reported app event has this exact name; it ignores order and repeats.
	/// </summary>
	static bool Sent(string name) { return AppEvents.Reported.Any(e => e.Name == name); }

	[Fact]
	public void Job19_EarnCoinsVideo_GivesTheFirstTierLuckyDraw()
	{
		TestGame.Start("job19", settings: ("MUNERIS_CONFIG", "{\"takeovers\": [\"earncoinswithvideo\"]}"));
		GameController g = GameScene.Game;
		PlayerData.currency = 1000;
		// All twelve entries are 777, so the prize is the same whichever entry the draw picks.
		DailyBonusController.instance.bonusCoins = Enumerable.Repeat(777, 12).ToArray();
		TestGame.Gui(G.TapToStart);
		// With no input the run ends by itself; Until lets up to 60 seconds of game time pass
		// before it reports failure.
		Assert.True(TestGame.Until(() => GameScene.State == GameController.gameState.askForContinue, 60f));
		TestGame.Gui(G.GameOver);
		// The earn-coins button shows on game over; tapping it below must hide it and show the
		// win-prize button.
		Assert.True(g.earnCoinButton.GetComponent<SpriteRenderer>().enabled);

		TestGame.Gui(G.EarnCoins);
		Assert.True(Sent("earncoinswithvideo"));
		Assert.False(g.earnCoinButton.GetComponent<SpriteRenderer>().enabled);
		Assert.True(g.winPrizeButton.GetComponent<SpriteRenderer>().enabled);

		TestGame.Gui(G.WinPrize);
		TestGame.Gui(G.ConfirmWinPrize);
		EngineHost.Run(3f);
		// The assertion expects the draw to take 500 coins and then pay 777: 1000 - 500 + 777 =
		// 1277.
		Assert.Equal(1000 - 500 + 777, PlayerData.currency);
		Assert.Equal("+777", DailyBonusController.instance.uiLabel_IncreaseItem.text);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Job20_AnalyticsQueue_SentAfterViewTransitionAndOnPause()
	{
		TestGame.Start("job20");
		// A fresh start has reported nothing yet, so the events checked below come from these
		// steps alone.
		Assert.Empty(AppEvents.Reported);
		TestGame.Gui(G.Options);
		EngineHost.Run(0.5f);
		Assert.True(Sent("@ To Options Page"));

		TestGame.Gui(G.MainMenu);
		EngineHost.Run(0.5f);
		// The title-screen event is queued by this transition but not sent yet.
		Assert.False(Sent("@ Title Screen"));
		// no frame runs once the app is in the background
		EngineHost.ApplicationPause(true);
		// The queued event is flushed inside the pause call itself.
		Assert.True(Sent("@ Title Screen"));
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Job21_PlayGames_SignInUploadsAndMergesAchievements()
	{
		// Coin100 was earned on another device: the account keeps it
		TestGame.Start("job21", settings: ("PLAY_GAMES_DATA", "{\"achievements\": [\"GPGS_ACHIEVEMENT_ID_COIN100\"]}"));
		PlayerData.setMission(MissionsController.MissionList.Run500, true);
		TestGame.Gui(G.GPGSLeaderboard);
		EngineHost.Frame();
		Assert.True(PlayGameServices.isSignedIn());
		// The variable holds the path of the JSON file Start wrote, so the sign-in must have
		// written Run500 into that file.
		Assert.Contains("GPGS_ACHIEVEMENT_ID_RUN500", File.ReadAllText(Environment.GetEnvironmentVariable("PLAY_GAMES_DATA")));
		// Coin100 was never earned locally; it is set here only through the merge from the account
		// data.
		Assert.True(PlayerData.getMission(MissionsController.MissionList.Coin100));
		Assert.False(GameScene.Game.logInIcon.activeSelf);
		Assert.True(GameScene.Game.leaderboardIcon.activeSelf);

		// signed in, the mission button shows the achievements instead of the missions page
		TestGame.Gui(G.Mission);
		// The state stays startMenu because the missions page is not opened.
		Assert.Equal(GameController.gameState.startMenu, GameScene.State);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Job22_FacebookRanking_ListsPlayersByScoreWithThePlayerMarked()
	{
		TestGame.Start("job22", settings: ("FACEBOOK_DATA", "{\"me\": {\"id\": \"1\", \"name\": \"Me\", \"score\": 300}, "
			+ "\"friends\": [{\"id\": \"2\", \"name\": \"Ann\", \"score\": 900}, {\"id\": \"3\", \"name\": \"Bob\", \"score\": 100}]}"));
		TestGame.Gui(G.Ranking);
		GameObject login = GameScene.Find("FacebookBtn");
		Assert.True(login.activeInHierarchy);
		login.SendMessage("OnClick");
		EngineHost.Run(0.5f);

		// Rows are sorted by the text of their rank label, so this order holds only while ranks
		// have one digit.
		List<FacebookBtnInfo> rows = UnityEngine.Object.FindObjectsOfType(typeof(FacebookBtnInfo)).Cast<FacebookBtnInfo>().OrderBy(r => r.uiLabel_Rank.text).ToList();
		Assert.Equal(new[] { "Ann 900", "Me 300", "Bob 100" }, rows.Select(r => r.uiLabel_UserName.text + " " + r.uiLabel_Score.text));
		// Only the player's own row gets the second background sprite.
		Assert.Equal(new[] { "UI_icon_v", "UI_icon_v2", "UI_icon_v" }, rows.Select(r => r.uiss_BackGround.spriteName));
		Assert.False(login.activeInHierarchy);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Job23_SaveData_EncryptedAndKeptAcrossRestarts()
	{
		TestGame.Start("job23");
		TestGame.Gui(G.TapToStart);
		Assert.True(TestGame.Until(() => GameScene.State == GameController.gameState.gameOver, 60f));
		int best = PlayerData.highestScore;
		Assert.True(best > 0);
		PlayerData.currency = 123457;
		PlayerData.gems = 42;
		EngineHost.ApplicationQuit();
		// The prefs file is read as raw text, so a plain 123457 must not appear after the save on
		// quit.
		Assert.DoesNotContain("123457", File.ReadAllText(TestGame.PrefsFile("job23")));

		// keepSave reuses the same prefs file and its install id, so the restart must decode the
		// values saved above.
		TestGame.Start("job23", keepSave: true);
		Assert.Equal(best, PlayerData.highestScore);
		// The single run played above is the only game counted.
		Assert.Equal(1, PlayerData.totalGames);
		Assert.Equal(123457, GameScene.Menu.GetProperty(UIPropertyType.int_OwnedCoins));
		Assert.Equal(42, GameScene.Menu.GetProperty(UIPropertyType.int_OwnedGems));
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Job24_Music_FollowsStateAndThemeWithFades_CagePlaysIdles()
	{
		TestGame.Start("job24");
		AudioSource music = GameScene.Game.audio;
		Assert.Equal("title", music.clip.name);
		PlayerData.settingsMusicVolume = 0.5f;
		TestGame.Gui(G.TapToStart);
		EngineHost.Run(1.5f);
		Assert.Equal("theme_city", music.clip.name);
		Assert.Equal(0.5f, music.volume);
		Assert.Equal(1f, music.pitch);

		TestGame.Gui(G.Pause);
		TestGame.Gui(G.MainMenu);
		EngineHost.Run(0.2f);
		Assert.Equal("theme_city", music.clip.name);
		// 0.2 s into the fade the old clip still plays, at a volume between the set 0.5 and
		// silence.
		Assert.InRange(music.volume, 0.1f, 0.45f);
		EngineHost.Run(3f);
		// After 3 s the fade has finished, the title clip has replaced the theme, and the volume
		// is back at 0.5.
		Assert.Equal("title", music.clip.name);
		Assert.Equal(0.5f, music.volume);

		Assert.Equal("opening_idle", GameScene.Find("Cage").audio.clip.name);
		TestGame.Gui(G.Poke);
		Assert.True(GameScene.Find("CageAnimation").animation["standby_1"].enabled);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Job25_UI_ConsolePropertiesTurnAViewOn()
	{
		TestGame.Start("job25");
		GameObject offers = GameScene.Find("OffersButton");
		Assert.False(offers.activeSelf);
		// c_prop picks the property and c_val sets it, so the two messages must come in this
		// order.
		GameScene.Menu.gameObject.SendMessage("c_prop", "bool_HasMunerisOffers");
		GameScene.Menu.gameObject.SendMessage("c_val", true);
		Assert.True(offers.activeSelf);
		// the quit dialog is in MenuJobsTests.PauseResumeBackKeyAndQuitDialog, the view stack in ServiceRulesTests
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Job26_Labels_LocalisedWithFont_VersionAndPrices()
	{
		Action words = () => Localization.instance.languages["English"] = new Dictionary<string, string> { { "Tap to start", "Tap to run!" } };
		// The handler runs during the reset inside Start, and the finally removes it so that later
		// tests keep the stock words.
		EngineHost.Resetting += words;
		try { TestGame.Start("job26", settings: ("MUNERIS_CONFIG", "{\"products\": [{\"packageId\": \"coins1\", \"price\": \"EUR 2,29\"}]}")); }
		finally { EngineHost.Resetting -= words; }
		UILabel title = GameScene.Find("TitleLabel").GetComponent<UILabel>();
		Assert.Equal("Tap to run!", title.text);
		Assert.Same(DevicesLanguageChecking.instance.fontReferences[2], title.font);
		Localization.instance.languages["German"] = new Dictionary<string, string> { { "Tap to start", "Tippen zum Laufen" } };
		Localization.instance.currentLanguage = "German";
		// OnLocalize makes the label read its text again in the current language.
		title.gameObject.SendMessage("OnLocalize", Localization.instance);
		Assert.Equal("Tippen zum Laufen", title.text);
		Assert.Same(DevicesLanguageChecking.instance.fontReferences[0], LocalizedFontSettings.Fonts["Japanese"]);
		Assert.Equal("v1.0.0", GameScene.Find("VersionLabel").GetComponent<UILabel>().text);

		TestGame.Gui(G.IAP);
		EngineHost.Frame();
		Assert.Equal("EUR 2,29", GameScene.Find("PriceLabel1").GetComponent<UILabel>().text);
		// The config lists no product for this label, so it keeps its default price text.
		Assert.Equal("USD 99.99", GameScene.Find("PriceLabel5").GetComponent<UILabel>().text);
		TestGame.NoScriptErrors();
	}

	[Fact]
	public void Job27_Components_EffectExpires_MaterialTweens_DebugCoins()
	{
		TestGame.Start("job27");
		Material sign = GameScene.Find("ThemeSign").GetComponent<UITexture>().material;
		Color before = sign.GetColor("_Color");
		TestGame.Gui(G.TapToStart);
		EngineHost.Run(0.5f);
		Assert.NotNull(GameObject.Find("OpeningEffect(Clone)"));
		EngineHost.Run(2f);
		// Two seconds later the effect clone has removed itself from the scene.
		Assert.Null(GameObject.Find("OpeningEffect(Clone)"));
		Assert.NotEqual(before, sign.GetColor("_Color"));

		int coins = PlayerData.currency;
		GameScene.Find("DebugAddCoin").SendMessage("OnClick");
		// The debug button adds exactly 10000 coins.
		Assert.Equal(coins + 10000, PlayerData.currency);
		TestGame.NoScriptErrors();
	}
}
