using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SystemTests : GameTest
{
	static AudioSource Playing(Component owner, string clip, Func<AudioSource, bool> also = null) =>
		owner.GetComponentsInChildren<AudioSource>().LastOrDefault(s => s.isPlaying && s.clip.name == clip && (also == null || also(s)));

	static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

	static AudioSource Source(string name, Transform parent)
	{
		var s = new GameObject(name).AddComponent<AudioSource>();
		s.transform.parent = parent;
		return s;
	}

	static Text Label(string name) => UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.name == name);

	// Audio: menu clicks on the effect pool, which drops sounds when full and reuses sources once clips end;
	// menu music, main music by intensity, death section, retry on an unlocked intensity; the pool's loop.
	[Fact]
	public void Audio_PoolMusicIntensitiesAndPoolLoop()
	{
		Settings.Volume = Settings.MusicVolume = 1f;
		MenuStateMachine.StartFromModeSelect = false;
		Load("MainMenu");
		Run("wait 5", "click Credits");
		Assert.NotNull(Playing(AudioManager.Instance, "Menu Click Accept"));
		AudioSource menu = Playing(MusicManagerPlus.Instance, "Menu Theme");
		Assert.True(menu.loop);
		for (int i = 0; i < 46; i++)
			AudioManager.PlaySound("Land 1", Vector3.zero);
		Assert.Null(AudioManager.GetNextAvailable());
		Run("wait 40");
		Assert.NotNull(AudioManager.GetNextAvailable());

		GameSettings.SetMode(GameMode.Nightmare);
		Game.Seed = 42;
		Load("MainScene");
		Run("wait 10");
		Assert.False(menu.isPlaying);
		MusicManagerPlus music = MusicManagerPlus.Instance;
		AudioSource main = Playing(music, "Main Theme");
		Assert.InRange(main.time, 0f, 0.5f);
		main.time = 41f;
		Host.Frame();
		main.time = 81f;
		Host.Frame();
		// Just before the death section it jumps back to the last intensity (160 s).
		main.time = 200.25f;
		Host.Frame();
		Assert.InRange(Playing(music, "Main Theme", s => s.time < 200f).time, 160f, 160.1f);

		Assert.True(WaitFor(() => Game.timer > 1.5f, 200));
		AudioSource pool = GameObject.Find("ThePool").GetComponent<AudioSource>();
		Assert.True(pool.isPlaying && pool.clip.name == "DeathPoolloop");
		Assert.InRange(pool.volume, 0.01f, 0.8f);

		Game.player.Die("death_pool");
		Run("wait 5");
		AudioSource death = Playing(music, "Main Theme", s => s.time > 200.2f);
		Assert.False(death.loop);
		Run("wait 60", "click Retry");
		Assert.True(WaitFor(() => Game.player != null && !Game.player.isDead && Game.timer > 0f, 300));
		// Two intensities were unlocked, so the next run starts on one of them.
		float start = Playing(music, "Main Theme", s => s.time < 200f).time;
		Assert.True(Mathf.Abs(start - 40f) < 3f || Mathf.Abs(start - 80f) < 3f, "started at " + start);
	}

	// Audio: ambient bed looped with overlapping copies and random far events; music crossfade in step to the asked clip.
	[Fact]
	public void Audio_AmbientLoopAndMusicCrossfade()
	{
		Settings.Volume = 1f;
		var g = new GameObject("Ambient");
		var am = g.AddComponent<AmbientManager>();
		am.AmbientClip = Clip("Bed", 3f);
		am.RandomEventClips = new[] { Clip("Gust", 0.1f) };
		am.randomEventRate = 1f;
		Source("Source", g.transform);
		Run("wait 3");
		Assert.Equal(11, g.GetComponentsInChildren<AudioSource>().Length);
		Assert.Equal(0.75f, Playing(am, "Bed").volume, 3);
		Run("wait 80");
		Assert.Equal(2, g.GetComponentsInChildren<AudioSource>().Count(s => s.isPlaying && s.clip == am.AmbientClip));
		Assert.True(WaitFor(() => Playing(am, "Gust") != null, 80));
		Assert.InRange(Playing(am, "Gust").transform.position.magnitude, 649f, 751f);
		// The bed takes the sources that gusts played on, at the manager and at normal pitch.
		for (int i = 0; i < 600; i++, Host.Frame())
			Assert.All(g.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying && s.clip == am.AmbientClip), s => Assert.True(s.pitch == 1f && s.transform.position.magnitude < 1f));

		var m = new GameObject("Music").AddComponent<MusicManager>();
		m.clips = new[] { Clip("A", 60f), Clip("B", 60f) };
		m.audioSources = new[] { Source("A", m.transform), Source("B", m.transform) };
		m.volume = 0.8f;
		m.fadeCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
		m.Play("A");
		Run("wait 60");
		m.Play("B", 0.5f);
		AudioSource a = m.audioSources[0], b = m.audioSources[1];
		Assert.Equal(m.clips[1], b.clip);
		Assert.Equal(a.time, b.time, 3);
		Run("wait 15");
		Assert.InRange(b.volume, 0.3f, 0.5f);
		Run("wait 30");
		Assert.False(a.isPlaying);
		Assert.True(b.isPlaying && b.volume > 0.7f);
		Assert.InRange(b.time, 1.7f, 1.8f);
	}

	// Localization: localized texts on every MainMenu page, the highscore toggle's label and MainScene's end screen.
	[Fact]
	public void Localization_MenuPagesAndEndScreen()
	{
		MenuStateMachine.StartFromModeSelect = ModeSelectCube.ShowingHighscores = false;
		Load("MainMenu");
		Run("wait 5");
		Assert.Equal("Play", Label("StartLabel").text);
		foreach (string page in new[] { "Start", "Settings", "Apparel", "Credits" })
		{
			Run("click " + page, "wait 10");
			Assert.All(UnityEngine.Object.FindObjectsOfType<Text>(), t => Assert.DoesNotContain("LOC_MISSING", t.text));
			if (page == "Start")
			{
				Assert.Equal("Highscores", Label("HighscoresLabel").text);
				Run("click Highscores");
				Assert.Equal("Local scores", Label("HighscoresLabel").text);
			}
			Run("click Back", "wait 10");
		}
		Assert.Equal("Settings", Label("SettingsLabel").text);

		GameSettings.SetMode(GameMode.DontTouchGround);
		Game.Seed = 1;
		Load("MainScene");
		Assert.True(WaitFor(() => Label("RetryLabel") != null, 300));
		Run("wait 60");
		Assert.All(UnityEngine.Object.FindObjectsOfType<Text>(), t => Assert.DoesNotContain("LOC_MISSING", t.text));
		Assert.Equal("You touched the ground.", Label("DeathDescription").text);
		Assert.Equal("Retry", Label("RetryLabel").text);
	}

	// Localization: lookup, the missing marker, formatting and a language change.
	[Fact]
	public void Localization_MissingMarkerFormatAndLanguage()
	{
		Assert.Equal("Play", LocalizationManager.GetString("play"));
		Assert.Equal("LOC_MISSING: no_such_key", LocalizationManager.GetString("no_such_key"));
		Assert.Equal("Press Space to jump.", LocalizationManager.GetFormattedString("tutorial_jump_start", "Space"));
		Assert.Equal("LOC_MISSING: nokey", LocalizationManager.GetFormattedString("nokey", 3));
		Host.RegisterPrefab("texts/testish", new TextAsset { text = "{ \"play\": \"Spielen\" }" });
		try
		{
			LocalizationManager.ChangeLocalization("testish");
			Assert.Equal("Spielen", LocalizationManager.GetString("play"));
			Assert.Equal("LOC_MISSING: view", LocalizationManager.GetString("view"));
		}
		finally { LocalizationManager.ChangeLocalization("english"); }
	}

	// Metrics: a metric line from the menu reaches the backend's sink; session time tiers.
	[Fact]
	public void Metrics_MenuLinesReachSinkWithTimeTier()
	{
		MenuStateMachine.StartFromModeSelect = false;
		string end = "ofc.1016.sessionEnds.5to15min.closedFromMenu:1|c";
		int Count() => Setup.Backend.Metrics.Count(l => l == end);
		int ends = Count();
		Load("MainMenu");
		GameObject.Find("Menu").SendMessage("OnApplicationFocus", true);
		Assert.Equal("under1min", TimeTier.GetTimeTier());
		// One frame of the given length of real time.
		string After(float seconds)
		{
			Host.FrameTime = seconds;
			try { Host.Frame(); }
			finally { Host.FrameTime = 1f / 60f; }
			return TimeTier.GetTimeTier();
		}
		Assert.Equal("1to5min", After(250f));
		Assert.Equal("5to15min", After(60f));
		Run("quit");
		Assert.True(WaitFor(() => Count() > ends));
		Assert.Equal("15to30min", After(900f));
		Assert.Equal("over30min", After(900f));
	}

	// OFCRandom: the seed chain and tile seeds (negative rows, the cut to 7 digits past 8).
	[Fact]
	public void OFCRandom_SeedChainAndTileSeeds()
	{
		var r = new OFCRandom(11);
		var t1 = new System.Random(11);
		var t2 = new System.Random(t1.Next());
		var t3 = new System.Random(t2.Next());
		Assert.Equal(new System.Random(t2.Next()).Next(), r.GetTier2Randomizer().Next());
		Assert.Equal(new System.Random(t2.Next()).Next(), r.GetTier2Randomizer().Next());
		Assert.Equal(new System.Random(t3.Next()).Next(), r.GetTier3Randomizer().Next());
		// The tile base of seed 11 is 449302: x, |y| and it joined; 8 digits stay, more are cut to 7.
		Assert.Equal(12449302, r.GetTileSeed(1, 2));
		Assert.Equal(1234493, r.GetTileSeed(1, 23));
		Assert.Equal(2997449, r.GetTileSeed(2, -3));
	}

	// OFCIO: its compressed round trip (UTF-16 in standard GZip, Base64), the "null" of a missing recording, the demos.
	[Fact]
	public void OFCIO_RoundTripMissingAndDemos()
	{
		Assert.Equal("null", OFCIO.GetLocalRecording("Hard"));
		string json = "{" + Environment.NewLine + "\"seed\": 7, \"name\": \"Jürgen\"}";
		string saved = OFCIO.SaveRecording("Hard", json);
		Assert.Equal(saved, PlayerPrefs.GetString("Hard_recording"));
		string flat = "{\"seed\": 7, \"name\": \"Jürgen\"}";
		Assert.Equal(flat, OFCIO.GetLocalRecording("Hard"));
		Assert.Equal(flat, OFCIO.Uncompress(saved));
		using var gz = new System.IO.Compression.GZipStream(new MemoryStream(Convert.FromBase64String(saved)), System.IO.Compression.CompressionMode.Decompress);
		Assert.Equal(flat, new StreamReader(gz, System.Text.Encoding.Unicode).ReadToEnd());
		// The demo recordings shipped in Resources/demos load by mode name, each with its seed and events.
		string[] demos = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "demos")).Select(Path.GetFileNameWithoutExtension).ToArray();
		Assert.NotEmpty(demos);
		foreach (string mode in demos)
		{
			var demo = Newtonsoft.Json.Linq.JObject.Parse(OFCIO.GetDemoRecording(Enum.Parse<GameMode>(mode).ToString()));
			Assert.True(demo.Value<int>("seed") > 0 && demo["recording"].HasValues, mode);
		}
	}
}
