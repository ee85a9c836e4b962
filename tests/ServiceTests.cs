using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Container = GlobalHighscores.HighscoreContainer;

public class ServiceTests : MenuTestBase
{
	static HighscorePanelEntry[] Rows() => UnityEngine.Object.FindObjectOfType<HighscorePanel>().Entries.ToArray();

	static void Click(HighscorePanelEntry row, string button) =>
		row.GetComponentsInChildren<Button>().First(b => b.name == button).onClick.Invoke();

	// Global highscores: a new best uploaded by LocalPlayer.Die is in the next global list; its Challenge downloads the ghost
	// and plays its seed; View makes the downloaded ghost the player.
	[Fact]
	public void NewBestReachesGlobalListAndEntryIsChallengedAndViewed()
	{
		GameSettings.SetMode(GameMode.Hard);
		Game.Seed = 31337;
		Load("MainScene");
		Assert.True(WaitFor(() => OFCAuthWizard.Instance.IsAuthenticated));
		LocalHighscores.HighScores[GameMode.Hard] = 0;
		Run("wait 60");
		Game.timer = 90f; // as if it had survived 90 s
		Game.player.Die("death_Pool");
		long me = OFCAuthWizard.Instance.UserId;
		Assert.True(WaitFor(() => Setup.Post("Highscore/GetUserHighscores/", new JObject { ["UserId"] = me })["Highscore"].Any(), 100));
		GhostPlayer.TempRecording = "";
		PlayerPrefs.SetInt("tutorialDone", 1);
		PlayerPrefs.SetInt("lastSelectedMode", 2);
		Menu("Start");
		Run("click Highscores");
		Assert.True(WaitFor(() => Rows().Any(r => r.IsLocalPlayer.activeSelf)));
		HighscorePanelEntry mine = Rows().Single(r => r.IsLocalPlayer.activeSelf);
		Assert.Equal((PlayerPrefs.GetInt("Hard_survivalTime_9") / 100d + "", 31337), (mine.Score.text, mine.Seed));
		Click(mine, "RowChallenge");
		Assert.True(WaitFor(() => Application.loadedLevelName == "MainScene", 300));
		Assert.Equal((31337, GameMode.Hard), (JObject.Parse(GhostPlayer.TempRecording).Value<int>("seed"), GhostPlayer.TempRecordingGameMode));
		Assert.Equal(31337, Game.Seed);
		GhostPlayer.TempRecording = "";
		Menu("Start");
		Run("click Highscores");
		Assert.True(WaitFor(() => Rows().Any(r => r.IsLocalPlayer.activeSelf)));
		Click(Rows().Single(r => r.IsLocalPlayer.activeSelf), "RowView");
		Assert.True(WaitFor(() => Application.loadedLevelName == "MainScene", 300));
		Run("wait 2");
		Assert.IsType<GhostPlayer>(Game.player);
		GhostPlayer.ViewMode = false;
	}

	// Friends: the Facebook button logs in, loads the friends and their backend accounts and highscores; the friends' list shows them best first.
	[Fact]
	public void FacebookFriendsAndTheirHighscoresInPanel()
	{
		FriendsWrapper.OFCFriendInitiated = false;
		GlobalHighscores.FacebookHighscores.Clear();
		PlayerPrefs.SetInt("tutorialDone", 1);
		Menu("Start");
		Assert.True(WaitFor(() => OFCAuthWizard.Instance.IsAuthenticated));
		Run("click Highscores");
		Assert.True(WaitFor(() => !Shown("Loading")));
		Run("click Facebook");
		Assert.True(WaitFor(() => Rows().Length == 2));
		Assert.Equal(new[] { "Anna", "Ben" }, Rows().Select(r => r.UserID.text));
		Assert.Equal(new[] { "Me", "Anna", "Ben", "Carl" }, FriendsWrapper.OFCFriends.Select(f => f.FacebookName));
		Assert.Equal(OFCAuthWizard.Instance.UserId, FriendsWrapper.OFCFriends[0].UserId);
		Assert.Equal(31.5, GlobalHighscores.FacebookHighscores[FriendsWrapper.OFCFriends[1].UserId][GameMode.Medium].Score);
		Assert.True(FriendsWrapper.IsFacebookConnected && Shown("FacebookBack"));
	}

	// Account: the device signs in on the backend; a name typed in settings and saved reaches it; SaveUserInfo sends apparel and Facebook id.
	[Fact]
	public void AccountSignsInAndSavesNameAndUserInfo()
	{
		Menu("Settings");
		OFCAuthWizard auth = OFCAuthWizard.Instance;
		Assert.True(WaitFor(() => auth.IsAuthenticated));
		Assert.Equal("Player" + auth.UserId, auth.UserName);
		Assert.Equal("", Run("set Name", "click Save"));
		Assert.Equal(0, PlayerPrefs.GetInt("userNameSet"));
		Run("set Name Zed", "click Save", "click Back", "wait 10");
		Assert.False(Shown("NamePrompt"));
		var device = new JObject { ["DeviceId"] = PlayerPrefs.GetString("deviceId") };
		Assert.True(WaitFor(() => (string)Setup.Post("User/Authenticate/", device)["Name"] == "Zed", 100));
		PlayerPrefs.SetInt("suit", 2);
		PlayerPrefs.SetInt("rocket", 1);
		FriendsWrapper.FacebookConnect();
		var me = new JObject { ["FriendsId"] = new JArray("1001") };
		Assert.True(WaitFor(() => Setup.Post("User/GetFriendsInfoFacebook/", me)["Friends"].Any(f => (long)f["UserId"] == auth.UserId && (int)f["Model"] == 2 && (int)f["Gear"] == 1), 100));
	}

	// GlobalHighscores: a download is kept in PlayerPrefs for 10 minutes and read back (hundredths, version 9 only),
	// also when offline; friends' scores are sorted best first.
	[Fact]
	public void GlobalHighscoresCacheOfflineAndSort()
	{
		GlobalHighscores.NextRefreshes.Clear();
		List<Container> got = null;
		GlobalHighscores.OnHighscoreFilled fill = (m, l) => got = l;
		GlobalHighscores.TryFill(GameMode.Medium, fill);
		Assert.True(WaitFor(() => got != null));
		Assert.Contains(got, h => h.Username == "Anna" && h.Score == 31.5 && h.Seed == 777);
		int count = got.Count;
		got = null;
		GlobalHighscores.TryFill(GameMode.Medium, fill);
		Assert.Equal(count, got.Count);
		Assert.Contains(got, h => h.Username == "Anna" && h.Score == 31.5);
		PlayerPrefs.SetString("Medium_globalHighscoreNo1", "{\"Version\":8}");
		GlobalHighscores.NextRefreshes[GameMode.Medium] = DateTime.Now;
		Application.internetReachability = NetworkReachability.NotReachable;
		got = null;
		GlobalHighscores.TryFill(GameMode.Medium, fill);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Assert.Equal(count - 1, got.Count);
		got = null;
		GlobalHighscores.TryFill(GameMode.Medium, fill);
		Assert.Null(got);
		Assert.True(WaitFor(() => got != null));

		GlobalHighscores.FacebookHighscores.Clear();
		foreach (var (user, score) in new[] { (1L, 10d), (2L, 30d), (3L, 20d) })
			GlobalHighscores.FacebookHighscores[user] = new Dictionary<GameMode, Container> { [user == 3 ? GameMode.Easy : GameMode.Hard] = new Container { UserId = user, Score = score } };
		GlobalHighscores.FillFacebookHighscores(GameMode.Hard, fill);
		Assert.Equal(new[] { 30d, 10d }, got.Select(h => h.Score));
	}

	// HighscorePanel: friends' rows keep the best five, best first, numbered and spaced 55 apart.
	[Fact]
	public void FriendsPanelKeepsTopFive()
	{
		FriendsWrapper.OFCFriendInitiated = true;
		GlobalHighscores.FacebookHighscores.Clear();
		PlayerPrefs.SetInt("tutorialDone", 1);
		Menu("Start");
		ModeSelectCanvas.IsFacebook = true;
		Run("click Highscores");
		var panel = UnityEngine.Object.FindObjectOfType<HighscorePanel>();
		foreach (double s in new[] { 5, 9, 1, 7, 3, 8, 2 })
			panel.OnFacebookFriendHighscoreLoaded(GameMode.Easy, new Container { Score = s });
		Assert.Equal(new[] { "9", "8", "7", "5", "3" }, Rows().Select(r => r.Score.text));
		Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Rows().Select(r => r.Number.text));
		Assert.Equal(-220f, Rows()[4].GetComponent<RectTransform>().anchoredPosition3D.y - panel.Prefab.GetComponent<RectTransform>().anchoredPosition3D.y, 3);
		ModeSelectCanvas.IsFacebook = false;
	}

	// OFCStoreWrapper: every mode product maps to its mode and back; a free mode or a non-mode product has no mapping; an unknown product has no info.
	[Fact]
	public void StoreMapsModesAndProducts()
	{
		foreach (OFCProduct p in Enum.GetValues(typeof(OFCProduct)).Cast<OFCProduct>().Where(p => (int)p < 100))
			Assert.Equal(p, OFCStoreWrapper.GameModeToProduct(OFCStoreWrapper.ProductToGameMode(p)));
		Assert.Equal(OFCProduct.GM_MANYJUMPS, OFCStoreWrapper.GameModeToProduct(GameMode.ManyJumps));
		Assert.Throws<Exception>(() => OFCStoreWrapper.GameModeToProduct(GameMode.Easy));
		Assert.Throws<Exception>(() => OFCStoreWrapper.ProductToGameMode(OFCProduct.EXTRA_NOADS));
		Menu();
		Assert.Null(OFCStoreWrapper.GetProductInfo(OFCProduct.R_THREE));
	}

	// Error path: with the server unreachable, sign-in, the global list and a new best's upload fail quietly and the game goes on.
	[Fact]
	public void UnreachableServerLeavesGameGoing()
	{
		var closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		string endpoint = OFCAuthWizard.Endpoint;
		OFCAuthWizard.Endpoint = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/";
		closed.Stop();
		try
		{
			GlobalHighscores.NextRefreshes.Clear();
			PlayerPrefs.SetInt("tutorialDone", 1);
			string log = Log(() =>
			{
				Menu("Start");
				Run("wait 120", "click Highscores", "wait 30");
				Assert.False(OFCAuthWizard.Instance.IsAuthenticated);
				Assert.True(Shown("Loading"));
				GameSettings.SetMode(GameMode.Easy);
				Load("MainScene");
				LocalHighscores.HighScores[GameMode.Easy] = 0;
				Run("wait 60");
				Game.player.Die("death_Pool");
				Run("wait 120");
			});
			Assert.True(PlayerPrefs.GetInt("Easy_survivalTime_9") > 0 && Shown("EndGameCanvas"));
			Assert.DoesNotContain("Exception", log);
		}
		finally { OFCAuthWizard.Endpoint = endpoint; }
	}
}
