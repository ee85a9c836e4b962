using System;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Helpers for the menu and service tests: texts and objects on screen, metric lines at the backend, the log.
public abstract class MenuTestBase : GameTest
{
	protected static string Text(string name) => UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == name).text;
	protected static bool Shown(string name) => GameObject.Find(name) != null;
	protected static int Metric(string name) => Setup.Backend.Metrics.Count(m => m.StartsWith("ofc.1016." + name + ":"));
	// Metric lines are sent from the thread pool, so they may take a while.
	protected static bool Counted(string name, int count) => WaitFor(() => Metric(name) >= count, 3000);

	// Loads the menu (on the intro page, mode faces without lists) and opens a page by its button.
	protected static void Menu(string button = null)
	{
		(MenuStateMachine.StartFromModeSelect, ModeSelectCube.ShowingHighscores, ModeSelectCanvas.IsFacebook) = (false, false, false);
		Load("MainMenu");
		WaitFor(() => !FadeManager.IsFading, 90);
		if (button != null) Run("click " + button, "wait 10");
	}

	// Clicks a button that starts a game and waits for the game scene.
	protected static void Play(string button)
	{
		Run("click " + button);
		Assert.True(WaitFor(() => Application.loadedLevelName == "MainScene", 300));
	}

	protected static string Scroll(string button)
	{
		Run("click " + button, "wait 30");
		return Text("ModeName");
	}

}

public class MenuTests : MenuTestBase
{
	// Splash: first launch and later launches counted apart, an ad cached unless ads are removed, the menu after 1.5 s.
	[Fact]
	public void SplashCountsLaunchCachesAdAndOpensMenu()
	{
		int first = Metric("flow.firstLaunch"), later = Metric("startedGame");
		string log = Log(() => { Load("Splash"); Run("wait 85"); });
		Assert.Equal("Splash", Application.loadedLevelName);
		Assert.Contains("cache interstitial", log);
		Run("wait 10");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(Counted("flow.firstLaunch", first + 1));
		IAP.ApproveNextPurchaseForTest();
		OFCStoreWrapper.PurchaseItem(OFCProduct.EXTRA_NOADS);
		log = Log(() => Load("Splash"));
		Assert.DoesNotContain("cache interstitial", log);
		Assert.True(Counted("startedGame", later + 1));
		Assert.Equal(first + 1, Metric("flow.firstLaunch"));
	}

	// Menu pages: the buttons switch pages after the delay they set; name and apparel prompts; first and later apparel visits counted apart.
	[Fact]
	public void MenuButtonsSwitchPagesWithPromptsAndMetrics()
	{
		Menu();
		Assert.True(Shown("IntroPage") && Shown("NamePrompt") && !Shown("ApparelPrompt") && !Shown("SettingsPage"));
		Run("click Settings", "wait 5");
		Assert.True(Shown("IntroPage"));
		Run("wait 5");
		Assert.True(Shown("SettingsPage") && !Shown("IntroPage"));
		PlayerPrefs.SetInt("tutorialDone", 1);
		PlayerPrefs.SetInt("userNameSet", 1);
		Run("click Back", "wait 40");
		Assert.True(Shown("IntroPage") && Shown("ApparelPrompt") && !Shown("NamePrompt"));
		int flow = Metric("flow.enteredCustomizeMenu"), plain = Metric("enteredCustomizeMenu");
		Run("click ApparelPrompt", "wait 40");
		Assert.True(Shown("ApparelPage") && !Shown("IntroPage"));
		Run("click Back", "wait 40", "click Apparel", "wait 40", "click Back", "wait 40");
		Assert.False(Shown("ApparelPrompt"));
		Assert.True(Counted("flow.enteredCustomizeMenu", flow + 1) && Counted("enteredCustomizeMenu", plain + 1));
		Assert.Equal((flow + 1, plain + 1), (Metric("flow.enteredCustomizeMenu"), Metric("enteredCustomizeMenu")));
	}

	// Ads: one interstitial per menu, none once ad removal is owned; RemoveAds refused keeps the button, paid hides it.
	[Fact]
	public void AdsShowOncePerMenuAndRemoveAdsNeedsPayment()
	{
		PlayerPrefs.SetInt("tutorialDone", 1);
		string log = Log(() => { Menu("Start"); Run("click Back", "wait 10", "click Start", "wait 10"); });
		Assert.Single(Regex.Matches(log, "show interstitial"));
		Run("click RemoveAds");
		Assert.True(Shown("RemoveAds"));
		Assert.Equal(0, PlayerPrefs.GetInt("EXTRA_NOADS_purchased"));
		IAP.ApproveNextPurchaseForTest();
		Run("click RemoveAds");
		Assert.False(Shown("RemoveAds"));
		Assert.Equal(1, PlayerPrefs.GetInt("EXTRA_NOADS_purchased"));
		log = Log(() => { Menu("Start"); Run("click Back", "wait 10", "click Start", "wait 10"); });
		Assert.DoesNotContain("show interstitial", log);
	}

	// Mode cube: the face shows name, description, best and average; the list wraps; an unowned mode is viewed, bought, then played.
	[Fact]
	public void ModeCubeShowsModeAndBuysIt()
	{
		PlayerPrefs.SetInt("tutorialDone", 1);
		PlayerPrefs.SetInt("Easy_survivalTime_9", 1234);
		PlayerPrefs.SetInt("Easy_avgScore", 1000);
		Menu("Start");
		Assert.Equal(("Easy", LocalizationManager.GetString("d_easy"), "12.34", "10", "Play"),
			(Text("ModeName"), Text("ModeDescription"), Text("BestTime"), Text("AverageTime"), Text("PlayLabel")));
		Assert.True(Shown("Challenge") && !Shown("Purchase"));
		Assert.Equal("Tutorial", Scroll("ScrollRight"));
		Assert.False(Shown("Challenge"));
		Assert.Equal(new[] { "Easy", "Medium", "Hard", "Nightmare" }, new[] { Scroll("ScrollLeft"), Scroll("ScrollLeft"), Scroll("ScrollLeft"), Scroll("ScrollLeft") });
		Assert.Equal(("null", "View"), (Text("BestTime"), Text("PlayLabel")));
		Assert.True(GhostPlayer.ViewMode && Shown("Purchase"));
		Run("click Purchase");
		Assert.True(Shown("Purchase"));
		int bought = Metric("modesPurchasedMenu.Nightmare");
		IAP.ApproveNextPurchaseForTest();
		Run("click Purchase");
		Assert.Equal("Play", Text("PlayLabel"));
		Assert.False(GhostPlayer.ViewMode || Shown("Purchase"));
		Assert.True(Counted("modesPurchasedMenu.Nightmare", bought + 1));
	}

	// Mode list: Doom right after Nightmare; DontTouchGround last without the tutorial; SecretA after Doom once every
	// middle death flag is set, SecretB before FeverDream once every middle unique-node flag is set.
	[Fact]
	public void ModeListPlacesDoomAndUnlocksSecretModes()
	{
		PlayerPrefs.SetInt("lastSelectedMode", 3);
		Menu("Start");
		Assert.Equal("Nightmare", Text("ModeName"));
		Assert.Equal(new[] { "Doom", "Fever Dream" }, new[] { Scroll("ScrollLeft"), Scroll("ScrollLeft") });
		PlayerPrefs.SetInt("lastSelectedMode", 0);
		Menu("Start");
		Assert.Equal("Don't Touch Ground", Scroll("ScrollRight"));
		foreach (string d in Enum.GetNames(typeof(DeathAchievements))[1..^1]) PlayerPrefs.SetInt("death_" + d, 1);
		foreach (string u in Enum.GetNames(typeof(UniqueNodeID))[1..^1]) PlayerPrefs.SetInt("base_unique_node_" + u, 1);
		PlayerPrefs.SetInt("lastSelectedMode", 4);
		Menu("Start");
		Assert.Equal(new[] { "Doom", "Raymania", "Wobble Wobble", "Fever Dream" },
			new[] { Text("ModeName"), Scroll("ScrollLeft"), Scroll("ScrollLeft"), Scroll("ScrollLeft") });
	}

	// Starting a game: a new player gets the tutorial first, then the chosen mode; Play draws a random seed; Challenge takes the own best's
	// seed; View of an unowned mode plays its demo recording, the ghost as the player.
	[Fact]
	public void PlayStartsTutorialFirstThenRandomOrBestSeed()
	{
		PlayerPrefs.SetInt("lastSelectedMode", 2);
		Menu("Start");
		Play("Play");
		Assert.Equal((GameMode.Tutorial, GameMode.Hard), (GameSettings.CurrentMode, TutorialCanvas.PlayAfterDone));
		PlayerPrefs.SetInt("tutorialDone", 1);
		PlayerPrefs.SetInt("Hard_survivalTime_9", 500);
		PlayerPrefs.SetInt("Hard_highscoreSeed", 4242);
		int started = Metric("startedGameModeFromMainMenu.Hard");
		Game.Seed = -1;
		Menu("Start");
		Play("Play");
		Assert.Equal(GameMode.Hard, GameSettings.CurrentMode);
		Assert.InRange(Game.Seed, 0, 31415925);
		Assert.True(Counted("startedGameModeFromMainMenu.Hard", started + 1));
		Menu("Start");
		Play("Challenge");
		Assert.Equal(4242, Game.Seed);
		PlayerPrefs.SetInt("lastSelectedMode", 3);
		Menu("Start");
		Play("Play");
		Run("wait 2");
		Assert.Equal(JObject.Parse(OFCIO.GetDemoRecording("Nightmare")).Value<int>("seed"), Game.Seed);
		Assert.IsType<GhostPlayer>(Game.player);
		GhostPlayer.ViewMode = false;
	}

	// Settings: sliders and toggles apply at once, Save keeps them in PlayerPrefs, Restore purchases gives back a bought mode.
	[Fact]
	public void SettingsApplyAtOnceSaveAndRestorePurchases()
	{
		(Settings.Volume, Settings.MusicVolume, Settings.TimerEnabled, Settings.UseLights) = (1f, 1f, true, true);
		Menu("Settings");
		Run("set Sound 0.25", "set Music 0.5", "set FrameRate 45", "set Timer off", "set Lights off");
		Assert.Equal((0.25f, 0.5f, 45, false), (Settings.Volume, Settings.MusicVolume, Settings.TargetFrameRate, Settings.TimerEnabled));
		Assert.Equal(("45", "MatCap/Vertex/Textured Multiply"), (Text("FrameRateValue"), Resources.Load<Material>("skins/materials/astronaut").shader.name));
		Assert.Equal(-1, PlayerPrefs.GetInt("settings_timer", -1));
		Run("click Save");
		Assert.Equal((0.25f, 45, 0, 0), (PlayerPrefs.GetFloat("settings_volume"), PlayerPrefs.GetInt("settings_frameRate"), PlayerPrefs.GetInt("settings_timer"), PlayerPrefs.GetInt("settings_lights")));
		IAP.ApproveNextPurchaseForTest();
		OFCStoreWrapper.PurchaseItem(OFCProduct.GM_DOOM);
		PlayerPrefs.DeleteKey("GM_DOOM_purchased");
		Assert.False(OFCStoreWrapper.OwnsGameMode(GameMode.Doom));
		Run("click RestorePurchases");
		Assert.True(OFCStoreWrapper.OwnsGameMode(GameMode.Doom));
		(Settings.Volume, Settings.MusicVolume, Settings.TargetFrameRate, Settings.TimerEnabled, Settings.UseLights) = (1f, 1f, 60, true, true);
	}

	// Restore purchases gives back every paid product and is nobody's purchase: a refused ad removal
	// before it stays unowned, and a refused mode purchase before it does not stop the restore.
	[Fact]
	public void RestoreGivesBackPaidProductsOnly()
	{
		PlayerPrefs.SetInt("tutorialDone", 1);
		Menu("Apparel");
		IAP.ApproveNextPurchaseForTest();
		Run("click SuitRight", "click BuySuit", "click Back", "wait 40", "click Start", "wait 40", "click RemoveAds");
		Run("click Back", "wait 40", "click Settings", "wait 40", "click RestorePurchases");
		Assert.Equal((true, false), (OFCStoreWrapper.OwnsProduct(OFCProduct.S_ONE), OFCStoreWrapper.OwnsProduct(OFCProduct.EXTRA_NOADS)));

		Run("click Back", "wait 40", "click Start", "wait 40");
		IAP.ApproveNextPurchaseForTest();
		Run("click RemoveAds", "click ScrollLeft", "wait 30", "click ScrollLeft", "wait 30", "click ScrollLeft", "wait 30");
		Assert.Equal("Nightmare", Text("ModeName"));
		IAP.ApproveNextPurchaseForTest();
		Run("click Purchase", "click ScrollLeft", "wait 30", "click Purchase");
		OFCProduct[] paid = { OFCProduct.S_ONE, OFCProduct.EXTRA_NOADS, OFCProduct.GM_NIGHTMARE };
		foreach (OFCProduct p in paid) PlayerPrefs.DeleteKey(p + "_purchased");
		Run("click Back", "wait 40", "click Settings", "wait 40", "click RestorePurchases");
		Assert.All(paid, p => Assert.True(OFCStoreWrapper.OwnsProduct(p), p.ToString()));
	}

	// Apparel: suits and rockets browse with wrap; an unowned suit is not saved and its purchase is refused; once paid it saves.
	[Fact]
	public void ApparelSavesOnlyFreeOrOwned()
	{
		SkinHandler.SelectedSuit = SkinHandler.Suit.Standard;
		SkinHandler.SelectedRocket = SkinHandler.Rocket.Standard;
		Menu("Apparel");
		Assert.Equal(("Standard", "Standard"), (Text("SuitName"), Text("RocketName")));
		Run("click RocketLeft");
		Assert.Equal("Scuba-rocket", Text("RocketName"));
		Run("click RocketRight", "click SuitRight", "click SaveApparel", "click BuySuit");
		Assert.Equal(("Standard", "Old School", 0), (Text("RocketName"), Text("SuitName"), PlayerPrefs.GetInt("sSelectedRocket", -1)));
		Assert.Equal((SkinHandler.Suit.Standard, -1), (SkinHandler.SelectedSuit, PlayerPrefs.GetInt("sSelectedSuit", -1)));
		Assert.True(Shown("BuySuit"));
		IAP.ApproveNextPurchaseForTest();
		Run("click BuySuit", "click SaveApparel");
		Assert.False(Shown("BuySuit"));
		Assert.Equal((SkinHandler.Suit.NASA, 1), (SkinHandler.SelectedSuit, PlayerPrefs.GetInt("sSelectedSuit")));
		SkinHandler.SelectedSuit = SkinHandler.Suit.Standard;
	}

	// Store: the menu starts the store: every product listed; free modes owned unpaid, a paid mode only once its purchase is paid.
	[Fact]
	public void StoreListsProductsAndOwnsFreeModes()
	{
		Menu();
		Assert.Equal(15, OFCStoreWrapper.AvailableProducts.Count);
		Assert.Equal("ofc.mode.1024boosts", OFCStoreWrapper.GetProductInfo(OFCProduct.GM_MANYJUMPS).productId);
		Assert.All(new[] { GameMode.Easy, GameMode.Medium, GameMode.Hard, GameMode.DontTouchGround, GameMode.SecretA, GameMode.SecretB, GameMode.Tutorial },
			m => Assert.True(OFCStoreWrapper.OwnsGameMode(m)));
		var paid = new System.Collections.Generic.List<OFCProduct>();
		OFCStoreWrapper.PurchaseItem(OFCProduct.GM_ONENODE, (p, ok) => paid.Add(p));
		Assert.False(OFCStoreWrapper.OwnsGameMode(GameMode.OneNode));
		IAP.ApproveNextPurchaseForTest();
		OFCStoreWrapper.PurchaseItem(OFCProduct.GM_ONENODE, (p, ok) => paid.Add(p));
		Assert.Equal(new[] { OFCProduct.GM_ONENODE }, paid);
		Assert.True(OFCStoreWrapper.OwnsGameMode(GameMode.OneNode));
	}
}
