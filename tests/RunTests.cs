using System;
using System.Linq;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A run in MainScene as the host builds it: playing, the level, hazards, the end of a run,
// highscores, recordings and ghosts, the tutorial.
public class RunTests : GameTest
{
	const int Seed = 4;
	static LocalPlayer P => (LocalPlayer)Game.player;

	public RunTests()
	{
		// Static state that other tests may have changed.
		Settings.CameraShakesEnabled = Settings.TimerEnabled = true;
		Settings.DisableGhosts = GhostPlayer.ViewMode = Host.IsMobilePlatform = false;
		GhostPlayer.TempRecordingGameMode = GameMode.None;
		Game.InitAllSingletons();
		LocalHighscores.Init();
	}

	// Starts a run of mode on seed as the mode cube does; with land, until the first landing.
	static LocalPlayer Play(GameMode mode, bool land = true, int seed = Seed)
	{
		GameSettings.SetMode(mode);
		Game.Seed = seed;
		Application.LoadLevel("MainScene");
		Host.Frame();
		if (land) Assert.True(WaitFor(() => P.isSurfaced, 120));
		return P;
	}

	static float Dist(Transform a, Transform b) => ((Vector2)(a.position - b.position)).magnitude;

	static Node[] Nodes() => Game.grid.SqrGrid.SelectMany(s => s.SpawnedNodes).Where(n => n).ToArray();

	static string Level() => string.Join(";", Nodes().Select(n => n.name + n.transform.position + n.transform.localScale));

	// Holds X for frames; whether the runner boosted.
	static bool Boost(int frames = 3)
	{
		Host.Press(KeyCode.X);
		Run("wait " + frames);
		bool boosting = P.jumping;
		Host.Release(KeyCode.X);
		Host.Frame();
		return boosting;
	}

	static void Tap(KeyCode k)
	{
		Host.Press(k);
		Host.Frame();
		Host.Release(k);
		Host.Frame();
	}

	// The pool brought up past the runner once it moves (after the first second).
	static float Drown(float afterSeconds = 1f)
	{
		WaitFor(() => Game.timer > afterSeconds, 300);
		GameObject.Find("ThePool").transform.position = P.transform.position + Vector3.up * 100f;
		Assert.True(WaitFor(() => P.isDead, 30));
		return Game.timer + Game.BonusTime;
	}

	// A run: the runner falls onto its start rock and runs round it, flips, boosts as often as its
	// jumps allow, stops and falls; the timer runs and landing shakes the camera. On a spline ledge
	// it runs along the spline and the time capsules it passes raise BonusTime.
	[Fact]
	public void PlayARun()
	{
		LocalPlayer p = null;
		Assert.Contains("speed 45", Log(() => p = Play(GameMode.Easy))); // the landing's shake, as the stand-in logs it
		Transform rock = GameObject.Find("rock10").transform;
		float Way(int frames)
		{
			float from = p.positionParam;
			Run("wait " + frames);
			Assert.InRange(Dist(p.transform, rock), 43f, 44f);
			return Mathf.Repeat(p.positionParam - from + 0.5f, 1f) - 0.5f;
		}
		float way = Way(20);
		Assert.NotEqual(0f, way);
		Assert.True(Game.timer > 0.5f);
		Assert.Equal(Game.timer.ToString("0.00"), Game.Instance.Timer.text);
		Tap(KeyCode.Z);
		Assert.True(p.flipped);
		Assert.Equal(-Math.Sign(way), Math.Sign(Way(10)));

		float y = p.transform.position.y;
		Assert.True(Boost(6));
		Assert.True(!p.isSurfaced && p.transform.position.y > y + 10f);
		Assert.False(p.jumping || p.jetPack.Flame.enabled);
		Assert.True(Boost() && Boost());
		Assert.False(Boost());
		y = p.transform.position.y;
		Run("wait 30");
		Assert.True(p.transform.position.y < y - 10f);
		Assert.True(WaitFor(() => rock.position.y < -70f, 120));

		// A ledge from the level brought under the falling runner.
		p = Play(GameMode.Easy, false);
		Run("wait 3");
		Node ledge = Nodes().First(n => n.spline && n.GetComponentsInChildren<TimeCapsule>().Length > 0);
		TimeCapsule[] capsules = ledge.GetComponentsInChildren<TimeCapsule>();
		ledge.transform.position = new Vector3(0f, 10f, 0f);
		Assert.True(WaitFor(() => p.isSurfaced, 60));
		Assert.Equal(ledge.spline.Length, p.currentSplineLength);
		Assert.True(WaitFor(() => capsules.All(c => !c.gameObject.activeSelf), 600));
		Assert.Equal(capsules.Sum(c => c.Scale) * 0.2f, Game.BonusTime, 3);
		Assert.True(p.isSurfaced && !p.isDead);

		// A rock brought under the flying runner right after a frame without a physics step: the
		// landing still takes the runner's speed along it from the last physics step.
		p = Play(GameMode.Easy);
		Run("wait 20");
		Assert.True(Boost(6));
		Run("wait 10");
		Vector3 at;
		do { at = p.transform.position; Host.Frame(); } while (p.transform.position != at);
		Nodes().First(n => n.name == "rock40(Clone)").transform.position = at + Vector3.down * 41f;
		Host.Frame();
		Assert.True(p.isSurfaced);
		Drown();
		JToken landing = JObject.Parse(OFCIO.GetLocalRecording("Easy"))["recording"].Last(e => (int)e["t"] == (int)Recording.EventType.Surface);
		Assert.True((float)landing["data"]["lv"] > 0.05f);
	}

	// The level: one seed fills its places with the same nodes (prefab, place, size), another seed others; the unique node
	// stands in the square its library place names; every node place has its bound circle; danger
	// areas and laser enemies come only in the modes that have them.
	[Fact]
	public void LevelFromSeed()
	{
		string Build(GameMode mode, int seed)
		{
			Play(mode, false, seed);
			Run("wait 4");
			return Level();
		}
		Transform[] Extras() => Game.grid.SqrGrid.SelectMany(s => s.SpawnedTransforms).ToArray();

		string level = Build(GameMode.Easy, Seed);
		// Most places hold a node, many of them the scalable rock scaled to its place.
		int nodePlaces = Game.grid.SqrGrid.Sum(s => s.UnspawnedNodes.Count(n => n.size >= GameSettings.NodeMinSize));
		Assert.True(Nodes().Length > nodePlaces * 0.9, Nodes().Length + " nodes for " + nodePlaces + " places");
		Assert.True(Nodes().Count(n => n.scalable) > nodePlaces / 2);
		Assert.All(Nodes().Where(n => n.scalable), n => Assert.InRange(n.transform.localScale.x, 9.9f, 108.9f));
		Vector2 place = GameSettings.UniqueNodeLibrary[UniqueNodeID.Sidehouse];
		Node unique = Assert.Single(Nodes(), n => n.isUnique);
		Assert.Contains(unique, Game.grid.GetSquareFromGridPosition((int)place.x, (int)place.y + 1).SpawnedNodes);
		foreach (Square s in Game.grid.SqrGrid.Concat(Game.grid.SqrGrid.Select(s => s.BoundsSquare).Where(b => b != null)))
		{
			AbstractNode[] places = s.UnspawnedNodes.Where(n => n.size >= GameSettings.NodeMinSize).ToArray();
			Assert.Equal(places.Length, s.SpawnedBounds.Count);
			for (int i = 0; i < places.Length; i++)
			{
				Assert.Equal(new Vector3(places[i].x, places[i].y, 0f), s.SpawnedBounds[i].position);
				Assert.Equal(places[i].size * 2f, s.SpawnedBounds[i].localScale.x);
			}
		}
		Assert.Empty(Extras());
		Assert.Equal(level, Build(GameMode.Easy, Seed));
		// Nodes of the same size are each chosen for places of that size.
		GameSettings.SetMode(GameMode.Easy);
		Application.LoadLevel("MainScene");
		PoolManager.Pools["Nodes"].prefabs["rock15b"] = Prefabs.Round(Host.NewPrefab("rock15b"), 15f).transform;
		Run("wait 4");
		Assert.Contains(Nodes(), n => n.name == "rock15(Clone)");
		Assert.Contains(Nodes(), n => n.name == "rock15b(Clone)");
		Assert.NotEqual(level, Build(GameMode.Easy, Seed + 1));

		Build(GameMode.Hard, Seed);
		Assert.Contains(Extras(), t => t.CompareTag("Dangerous"));
		Assert.All(Prefabs.DangerAreas, d => Assert.Contains(Extras(), t => t.name == d.name + "(Clone)"));
		Build(GameMode.SecretA, Seed);
		Assert.Contains(Extras(), t => t.GetComponent<Rotate>() && t.GetComponent<LineRenderer>());
	}

	// Hazards: each hazard that meets the runner kills it with its own death text and death_ flag.
	[Fact]
	public void HazardsKill()
	{
		void Dies(DeathAchievements death, string key, Action<LocalPlayer> hazard, GameMode mode = GameMode.Easy, bool land = true)
		{
			LocalPlayer p = Play(mode, land);
			hazard?.Invoke(p);
			Assert.True(WaitFor(() => p.isDead, 200), key);
			Assert.Equal(LocalizationManager.GetString(key), Game.Instance.EndgameMenu.DescriptionText.text);
			Assert.DoesNotContain("LOC_MISSING", Game.Instance.EndgameMenu.DescriptionText.text);
			foreach (DeathAchievements d in Enum.GetValues(typeof(DeathAchievements)))
				Assert.Equal(d == death ? 1 : 0, PlayerPrefs.GetInt("death_" + d));
			PlayerPrefs.DeleteKey("death_" + death);
		}
		Transform At(Transform prefab, LocalPlayer p) => PoolManager.Pools["Objects"].Spawn(prefab, p.transform.position, Quaternion.identity);
		GameEventHandler Lasers()
		{
			GameEventHandler e = Game.eventHandler;
			e.laserSpread = e.sideRaySpread = e.warnTime = e.randomLaserSeconds = 0f;
			return e;
		}

		Dies(DeathAchievements.TouchedGround, "death_touched_ground", null, GameMode.DontTouchGround, false);
		Dies(DeathAchievements.Pool, "death_pool", p => Drown());
		Dies(DeathAchievements.DeathArea, "death_deatharea", p => At(Game.library.DangerAreas[0], p).localScale = Vector3.one * 70f);
		Dies(DeathAchievements.NodeRing, "death_nodering", p => At(Game.library.DangerAreas[1], p).localScale = Vector3.one * 70f);
		Dies(DeathAchievements.Boulder, "death_boulder", p => UnityEngine.Object.Instantiate(Game.library.Boulder, p.transform.position, Quaternion.identity));
		Dies(DeathAchievements.LaserEnemy, "death_laserenemy", p => Game.eventHandler.EnemySpawnCheck(p.transform.position, new System.Random(1), Game.grid.GetSquareFromGridPosition(0, 0)));
		Dies(DeathAchievements.SideRay, "death_sideray", p => Lasers().SideRayEvent());
		// In the air, so the laser cannot blow up the runner's rock first.
		Dies(DeathAchievements.RandomLaser, "death_randomlaser", p =>
		{
			Assert.True(Boost());
			Lasers().RandomLaserEvent();
		});
		// On a ledge, which every laser through the runner crosses.
		Dies(DeathAchievements.Explosion, "death_explosion", p =>
		{
			Run("wait 3");
			Node ledge = Nodes().First(n => n.spline);
			ledge.transform.position = new Vector3(0f, 10f, 0f);
			Assert.True(WaitFor(() => p.isSurfaced, 60));
			Mesh mesh = ledge.GetComponentInChildren<VertexJitter>().mesh;
			Lasers().RandomLaserEvent();
			// The explosion throws the mesh's vertices about (the jitter alone moves them by 0.005).
			Assert.True(WaitFor(() => mesh.vertices.Any(v => Mathf.Abs(v.magnitude - 1f) > 0.5f), 30));
		}, land: false);
		// A linked node (its link on, to the nearest node of the square above) moved so that its link runs through the runner.
		Dies(DeathAchievements.Electricity, "death_electricity", p =>
		{
			Node n = Nodes().First(n => n.GetComponent<LinkedNode>() && n.GetComponent<LinkedNode>().Line.enabled);
			Vector3 target = Game.grid.GetSquareFromGridPosition(n.GridX, n.GridY + 1).SpawnedNodes.Where(m => m)
				.Select(m => m.transform.position).OrderBy(m => (m - n.transform.position).magnitude).First();
			Vector3 r = p.transform.position;
			n.transform.position = r + (r - target).normalized * 150f;
		});
	}

	// End of a run: the end canvas counts the score up and highlights a new record; Retry replays the same
	// level, counted once however often it is clicked; Return opens the menu on mode select and logs the retries.
	[Fact]
	public void EndOfRun()
	{
		Play(GameMode.Medium);
		string level = Level();
		float score = Drown(2f);
		EndGameCanvas end = Game.Instance.EndgameMenu;
		end.gameObject.SendMessage("OnApplicationFocus", false); // flushes retries of earlier tests
		Host.Frame();
		Assert.True(double.Parse(end.TimeText.text) < score);
		Assert.True(WaitFor(() => end.TimeText.text == Math.Round(score, 2).ToString(), 60));
		Host.Frame();
		Assert.Equal(LocalizationManager.GetString("new_record"), end.SurvivalTimeText.text);
		Assert.True(end.TimeText.transform.parent.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Highlighted"));

		LocalPlayer first = P;
		Run("click Retry", "click Retry");
		Assert.True(WaitFor(() => !first && P && P.isSurfaced, 200));
		Assert.Equal(level, Level());
		Drown();
		end = Game.Instance.EndgameMenu;
		Run("wait 60");
		Assert.Equal(LocalizationManager.GetString("survival_time"), end.SurvivalTimeText.text);

		int sent = Setup.Backend.Metrics.Length;
		Run("click Return");
		Assert.True(WaitFor(() => Application.loadedLevelName == "MainMenu", 200));
		Host.Frame();
		Assert.True(GameObject.Find("ModeSelectPage"));
		Assert.True(WaitFor(() => Setup.Backend.Metrics.Skip(sent).Contains("ofc.1016.retries.Medium:1|ms"), 300));
	}

	// Local highscores: every run counts in the mode's plays, total and average; only a better run is the best.
	[Fact]
	public void LocalHighscoresOfRuns()
	{
		Play(GameMode.Hard);
		double best = Drown(2f);
		Play(GameMode.Hard);
		float second = Drown();
		Assert.Equal((int)(best * 100), PlayerPrefs.GetInt("Hard_survivalTime_9"));
		Assert.Equal(best, LocalHighscores.Get(GameMode.Hard));
		Assert.Equal(2, PlayerPrefs.GetInt("Hard_totalPlays"));
		int total = Mathf.FloorToInt((float)best * 100f) + Mathf.FloorToInt(second * 100f);
		Assert.Equal(total, PlayerPrefs.GetInt("Hard_totalScore"));
		Assert.Equal(total / 2, PlayerPrefs.GetInt("Hard_avgScore"));
	}

	// Recording and ghost: a run on a fixed seed that dies saves a new best with its recording compressed; in the
	// next run on that seed the ghost replays the first landing on the same node.
	[Fact]
	public void RecordingAndGhost()
	{
		Play(GameMode.Easy);
		Drown(1.5f);
		string saved = PlayerPrefs.GetString("Easy_recording");
		Assert.StartsWith("H4sI", saved); // GZip in Base64
		var rec = JObject.Parse(OFCIO.GetLocalRecording("Easy"));
		Assert.Equal(Seed, (int)rec["seed"]);
		Assert.Equal(Seed, PlayerPrefs.GetInt("Easy_highscoreSeed"));
		Assert.True(LocalHighscores.Get(GameMode.Easy) > 1.5);
		Assert.Equal((int)Recording.EventType.Die, (int)rec["recording"].Last["t"]);
		JToken landing = rec["recording"].First(e => (int)e["t"] == (int)Recording.EventType.Surface)["data"];
		Node Landed() => Game.grid.GetSquareFromGridPosition((int)landing["x"], (int)landing["y"]).SpawnedNodes[(int)landing["n"]];
		Assert.Equal("rock10", Landed().name);

		GhostPlayer.TempRecordingGameMode = GameMode.None; // the ghost comes from the saved recording
		LocalPlayer p = Play(GameMode.Easy, false);
		GhostPlayer ghost = GhostPlayer.MainGhost;
		Assert.True(WaitFor(() => ghost.isSurfaced, 120));
		Run("wait 10");
		Assert.Equal("rock10", Landed().name);
		Assert.InRange(Dist(ghost.transform, Landed().transform), 43f, 44f);
		Assert.InRange(Dist(ghost.transform, p.transform), 0f, 0.5f);
	}

	// Tutorial: the tutorial goes through jump, long jump, air jumps, flips and air flips, then makes the
	// run hard; its next button plays the chosen mode and marks the tutorial done.
	[Fact]
	public void Tutorial()
	{
		TutorialCanvas.PlayAfterDone = GameMode.Medium;
		LocalPlayer p = Play(GameMode.Tutorial);
		Text tips = GameObject.Find("PcPanel").GetComponent<TutorialPlatformPanel>().TipsText;
		Assert.Equal(LocalizationManager.GetFormattedString("tutorial_jump_start", "X"), tips.text);
		Assert.True(Boost() && Boost() && Boost());
		Assert.Equal(LocalizationManager.GetFormattedString("tutorial_tip_jump_long", "X"), tips.text);
		Assert.True(WaitFor(() => p.isSurfaced, 400));
		Assert.True(Boost(40));
		Assert.Equal(LocalizationManager.GetString("tutorial_tip_jump_airborn"), tips.text);
		Assert.True(Boost() && Boost());
		Assert.Equal(LocalizationManager.GetFormattedString("tutorial_flip_start", "Z"), tips.text);
		for (int i = 0; i < 5; i++) Tap(KeyCode.Z);
		Assert.Equal(LocalizationManager.GetString("tutorial_tip_flip_airborn"), tips.text);
		for (int i = 0; i < 3; i++) Tap(KeyCode.Z);
		Assert.False(p.isSurfaced);
		Assert.Equal(LocalizationManager.GetString("tutorial_tip_end"), tips.text);
		Assert.True(WaitFor(() => OffScreenBoulderSpawner.Instance.rate == 0.7f, 150));
		Assert.Equal(30f, GameSettings.BasePoolSpeed);
		Host.Frame();
		Assert.Equal(2f, Game.gameSpeed, 2);

		Run("click TutorialNext");
		Assert.True(WaitFor(() => !p, 120));
		Assert.Equal(GameMode.Medium, GameSettings.CurrentMode);
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialDone"));
		Assert.Null(GameObject.Find("TutorialCanvas"));
		Assert.True(WaitFor(() => P && P.isSurfaced, 120));
	}

	// TutorialPlatformPanel: flips before the flip step do not count, nor does a jump released
	// while not boosting; in the long-jump step a short boost does not count.
	[Fact]
	public void TutorialStepsOrder()
	{
		LocalPlayer p = Play(GameMode.Tutorial);
		Text tips = GameObject.Find("PcPanel").GetComponent<TutorialPlatformPanel>().TipsText;
		string start = tips.text, jumpLong = LocalizationManager.GetFormattedString("tutorial_tip_jump_long", "X");
		for (int i = 0; i < 5; i++) Tap(KeyCode.Z);
		Assert.True(Boost() && Boost());
		Assert.Equal(start, tips.text);
		Assert.True(Boost());
		Assert.Equal(jumpLong, tips.text);
		Assert.False(Boost(40));
		Assert.Equal(jumpLong, tips.text);
		Assert.True(WaitFor(() => p.isSurfaced, 400));
		Assert.True(Boost(20));
		Assert.Equal(jumpLong, tips.text);
	}

	static string Ghost(params (Recording.EventType type, int steps)[] events) => new JObject
	{
		["seed"] = Seed, ["suit"] = 0, ["rocket"] = 0,
		["recording"] = new JArray(events.Select(e => new JObject { ["ts"] = e.steps, ["t"] = (int)e.type })),
	}.ToString();

	// Playback skips whole events without playing them: a ghost file loaded mid-run starts at the
	// run's time step; SetTimestep uses an event up only when all its steps are skipped.
	[Fact]
	public void PlaybackSkipping()
	{
		const Recording.EventType flip = Recording.EventType.Flip, die = Recording.EventType.Die;
		GhostPlayer.TempRecordingGameMode = GameMode.Easy;
		GhostPlayer.TempRecording = Ghost((die, 100000));
		Play(GameMode.Easy);
		GhostPlayer ghost = GhostPlayer.MainGhost;
		bool FlippedAfter(int steps)
		{
			float t = Game.timer + steps * Time.fixedDeltaTime;
			WaitFor(() => Game.timer >= t, 200);
			return ghost.flipped;
		}
		WaitFor(() => Game.timer >= 1f, 100);
		// 50 steps in: the flip at 10 is skipped, the one at 100 is 50 steps ahead.
		GhostPlayer.OnGhostFileLoaded(Ghost((flip, 10), (flip, 90), (die, 100000)), false);
		Assert.False(FlippedAfter(40));
		Assert.True(FlippedAfter(20));
		Playback playback = ghost.GetComponent<Playback>();
		playback.Init(JObject.Parse(Ghost((flip, 10), (flip, 40), (die, 100000)))["recording"] as JArray);
		playback.SetTimestep(10);
		Assert.True(FlippedAfter(30));
		Assert.False(FlippedAfter(20));
		// The last event plays once; skipping past an end whose last event has no steps of its own
		// returns and plays nothing.
		playback.Init(JObject.Parse(Ghost((flip, 10)))["recording"] as JArray);
		Assert.True(FlippedAfter(15));
		Assert.True(FlippedAfter(1));
		playback.Init(JObject.Parse(Ghost((flip, 10), (flip, 0)))["recording"] as JArray);
		Assert.True(System.Threading.Tasks.Task.Run(() => playback.SetTimestep(20)).Wait(5000));
		Assert.True(FlippedAfter(20));
	}

	// A mode without a saved recording reads "null" and its ghost is switched off, also for a
	// challenge whose ghost download has not arrived, and switched on when the download arrives;
	// a recording of another seed removes the ghost; neither logs an exception.
	[Fact]
	public void GhostWithoutRecording()
	{
		Assert.Equal("null", OFCIO.GetLocalRecording("Hard"));
		string log = Log(() =>
		{
			GhostPlayer.MainGhost = null;
			(GhostPlayer.TempRecordingGameMode, GhostPlayer.TempRecording) = (GameMode.Hard, null);
			Play(GameMode.Hard);
			Assert.True(GhostPlayer.MainGhost && !GhostPlayer.MainGhost.gameObject.activeSelf);
			GhostPlayer.OnGhostFileLoaded(Ghost((Recording.EventType.Die, 100000)), false);
			Assert.True(GhostPlayer.MainGhost.gameObject.activeSelf);
			GhostPlayer.TempRecording = null;
			OFCIO.SaveRecording("Hard", Ghost().Replace(Seed.ToString(), (Seed + 1).ToString()));
			GhostPlayer.MainGhost = null;
			Play(GameMode.Hard);
			Assert.NotNull((object)GhostPlayer.MainGhost);
			Assert.False(GhostPlayer.MainGhost);
		});
		Assert.DoesNotContain("Exception", log);
	}

	// A viewed run has no end screen: a while after the viewed runner dies, the menu comes back.
	[Fact]
	public void ViewEndsInMenu()
	{
		GhostPlayer.ViewMode = true;
		(GhostPlayer.TempRecordingGameMode, GhostPlayer.TempRecording) = (GameMode.Easy, Ghost((Recording.EventType.Flip, 10), (Recording.EventType.Die, 50)));
		GameSettings.SetMode(GameMode.Easy);
		Game.Seed = Seed;
		Load("MainScene");
		Assert.True(WaitFor(() => Game.player is GhostPlayer && Game.player.isDead, 200));
		Run("wait 30");
		Assert.Equal("MainScene", Application.loadedLevelName);
		Assert.True(WaitFor(() => Application.loadedLevelName == "MainMenu", 400));
	}

	// LocalHighscores.Set: an equal score is no new best; None records none.
	[Fact]
	public void LocalHighscoresSet()
	{
		Assert.True(LocalHighscores.Set(GameMode.Doom, 12.345));
		Assert.False(LocalHighscores.Set(GameMode.Doom, 12.345));
		Assert.False(LocalHighscores.Set(GameMode.None, 99));
		Assert.Equal(0, PlayerPrefs.GetInt("None_survivalTime_9"));
	}

	// Recording: Serialize then DeSerialize keeps each event's steps, type and data; an event
	// without data is written without a data key.
	[Fact]
	public void RecordingRoundTrip()
	{
		var rec = new Recording();
		rec.RecordEvent(12, Recording.EventType.Surface, new JObject { ["x"] = 1, ["n"] = 3, ["p"] = 0.25 });
		rec.RecordEvent(0, Recording.EventType.Flip, null);
		rec.RecordEvent(40, Recording.EventType.Jump, new JObject { ["a"] = new JObject { ["x"] = 0.6, ["y"] = 0.8 } });
		JArray json = rec.Serialize();
		Assert.Null(json[1]["data"]);
		var back = new Recording();
		back.DeSerialize(JArray.Parse(json.ToString()));
		Assert.Equal(rec.RecordedEvents.Select(e => (e.TimeSteps, e.Type, e.Data?.ToString())),
			back.RecordedEvents.Select(e => (e.TimeSteps, e.Type, e.Data?.ToString())));
	}

	// Game.FasterLineSegmentIntersection: crossing (one turn) and touching at an end (the other turn) segments meet,
	// apart ones do not; parallel ones meet only on one line, where they overlap.
	[Fact]
	public void SegmentIntersection()
	{
		static Vector2 V(float x, float y) => new Vector2(x, y);
		Assert.True(Game.FasterLineSegmentIntersection(V(0, 0), V(10, 10), V(0, 10), V(10, 0)));
		Assert.False(Game.FasterLineSegmentIntersection(V(0, 0), V(10, 0), V(11, -5), V(11, 5)));
		Assert.True(Game.FasterLineSegmentIntersection(V(0, 0), V(10, 0), V(10, 0), V(10, 5)));
		Assert.True(Game.FasterLineSegmentIntersection(V(0, 0), V(10, 0), V(5, 0), V(15, 0)));
		Assert.False(Game.FasterLineSegmentIntersection(V(0, 0), V(10, 0), V(0, 1), V(10, 1)));
		Assert.False(Game.FasterLineSegmentIntersection(V(0, 0), V(10, 0), V(11, 0), V(15, 0)));
	}
}
