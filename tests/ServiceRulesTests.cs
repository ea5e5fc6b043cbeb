using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using G = GuiEvents.GuiEventType;

// The save-data checks and migration, the view stack, and a scene that starts again.
public class ServiceRulesTests
{
	// A coins or gems entry edited by hand: its amount no longer hashes to the check entry, or the
	// check entry no longer hashes to the second one. The game refuses the value: it reads as 0.
	[Theory]
	[InlineData("Coins", false)]
	[InlineData("Coins", true)]
	[InlineData("Gems", false)]
	public void TamperCheck_HandEditedCoinsOrGemsAreCaught(string entry, bool rehashed)
	{
		TestGame.Start("tamper-" + entry + rehashed);
		PlayerData.currency = 800;
		PlayerData.gems = 9;
		string other = entry == "Coins" ? "Gems" : "Coins";
		PlayerPrefs.SetString("a" + entry, PlayerPrefs.GetString("a" + other));
		if (rehashed) PlayerPrefs.SetString("c" + entry, PlayerPrefs.GetString("c" + other));
		PlayerPrefs.Save();

		TestGame.Start("tamper-" + entry + rehashed, keepSave: true);
		Assert.Equal(0, entry == "Coins" ? PlayerData.currency : PlayerData.gems);
		Assert.Equal(entry == "Coins" ? 9 : 800, entry == "Coins" ? PlayerData.gems : PlayerData.currency);
	}

	// Featured takeovers come from the cargo: has_ads turns an ad on, and its image and link are read
	// for the ads that are on, so the set made for that count shows.
	[Fact]
	public void FeaturedTakeovers_OnlyTheAdsTheCargoTurnsOn()
	{
		TestGame.Start("featured", settings: ("MUNERIS_CONFIG", "{\"cargo\": {\"has_ads\": false, \"has_ads2\": \"true\","
			+ " \"ads_image_url2\": \"file:///none.png\", \"ads_link_url\": \"one\", \"ads_link_url2\": \"two\"}}"));
		Assert.Equal(true, GameScene.Menu.GetProperty(UIPropertyType.bool_muneris_has_ads));
		Assert.Equal(new[] { "two" }, MunerisController.GetInstance().GetAdsLinkUrls());
		TestGame.Gui(GuiEvents.GuiEventType.FeaturePage);
		Assert.True(GameScene.Find("TakeoverButton").activeSelf);
		TestGame.NoScriptErrors();
	}

	// An old save (legacy coin entry, or checked coins whose check entries are plain hashes; values
	// under the old key) is re-encrypted with the install id and marked version 2; a save without a
	// version also has its scores reset.
	[Theory]
	[InlineData(null, 0, false)]
	[InlineData("1", 4000, false)]
	[InlineData("1", 4000, true)]
	public void SaveMigration_OldSavesAreReencrypted(string version, int highScoreAfter, bool checkedCoins)
	{
		string name = "migrate-" + (version ?? "none") + checkedCoins;
		TestGame.Start(name);
		string oldKey = version == null ? "OLD_SAVE_KEY_PLACEHOLDER" : SystemInfo.deviceUniqueIdentifier;
		TEA tea = new TEA();
		PlayerPrefs.DeleteAll();
		if (version != null) PlayerPrefs.SetString("saveVersion", version);
		if (checkedCoins)
		{
			PlayerPrefs.SetString("aCoins", tea.Encrypt("1500", oldKey));
			PlayerPrefs.SetString("cCoins", GameController.GetMd5Hash("1500"));
			PlayerPrefs.SetString("eeset", GameController.GetMd5Hash(GameController.GetMd5Hash("1500")));
		}
		else PlayerPrefs.SetString("availableCoins", tea.Encrypt("1500", oldKey));
		PlayerPrefs.SetString("highestScore", tea.Encrypt("4000", oldKey));
		PlayerPrefs.SetString("energy", tea.Encrypt("3", oldKey));
		PlayerPrefs.Save();

		TestGame.Start(name, keepSave: true);
		Assert.Equal("2", PlayerPrefs.GetString("saveVersion"));
		Assert.Equal(1500, GameScene.Menu.GetProperty(UIPropertyType.int_OwnedCoins));
		Assert.True(PlayerPrefs.HasKey("cCoins"));
		Assert.Equal(3, PlayerData.energy);
		Assert.Equal(highScoreAfter, PlayerData.highestScore);
		TestGame.NoScriptErrors();
	}

	// Views stack without duplicates; the back key is ignored under a view; the top one pops first
	// and any one can be removed from below.
	[Fact]
	public void ViewStack_AddPopRemove_BackBlockedUnderAView()
	{
		TestGame.Start("viewstack");
		MenuController m = GameScene.Menu;
		TestGame.Gui(G.AddEnergy);
		TestGame.Gui(G.Referral);
		TestGame.Gui(G.AddEnergy);
		Assert.Equal(new[] { UIViewType.AddEnergy, UIViewType.Referral }, m.ownedViews);
		Assert.Equal(UIViewType.Referral, m.GetTopView());
		Assert.True(GameScene.Find("View_Referral").activeSelf);

		Input.QueueKeyDown(KeyCode.Escape);
		EngineHost.Frame();
		Assert.False(MenuController.isShowingYesCancelDialog);

		TestGame.Gui(G.RemoveView);
		Assert.Equal(UIViewType.AddEnergy, m.GetTopView());
		Assert.False(GameScene.Find("View_Referral").activeSelf);
		Assert.True(m.AddView(UIViewType.IAP));
		Assert.True(m.RemoveView(UIViewType.AddEnergy));
		Assert.False(m.RemoveView(UIViewType.AddEnergy));
		Assert.Equal(UIViewType.IAP, m.GetTopView());
		TestGame.Gui(G.RemoveView);
		Assert.Equal(UIViewType.None, m.GetTopView());
		TestGame.NoScriptErrors();
	}

	// A scene that starts again (as after a reload) leaves no handler of the old one on the static
	// events, so nothing runs twice or on destroyed objects.
	[Fact]
	public void Restart_LeavesNoHandlersOfTheOldSceneOnStaticEvents()
	{
		TestGame.Start("reload");
		Dictionary<string, int> before = Handlers();
		TestGame.Start("reload", keepSave: true);
		Assert.Equal(before, Handlers());
	}

	static Dictionary<string, int> Handlers()
	{
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (Type t in typeof(GameController).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !t.ContainsGenericParameters)
					counts[t.Name + "." + f.Name] = (f.GetValue(null) as Delegate)?.GetInvocationList().Length ?? 0;
		return counts;
	}
}
