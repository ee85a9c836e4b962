using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs a game in MainScene: the level grid from the seed, the timer while the player lives, game
/// speed rising with the height reached, the camera on the player, the mode's background and music.
/// </summary>
public class Game : MonoBehaviour
{
	public const int VersionNumber = 1016;

	public static Game Instance;
	public static BasePlayer player;
	public static float gameSpeed = 1f;
	public static float timer;
	public static float BonusTime;
	public static float poolPos;
	public static int Seed;
	public static OFCRandom GameRandomizer;
	public static Grid grid;
	public static Spawner spawner;
	public static GameEventHandler eventHandler;
	public static GameLibrary library;
	// Grid squares climbed (never lowered) and how far gameSpeed has gone towards its maximum.
	public static float gameIntensity;
	public static float gameIntensityLerp;
	public static Vector3 centerOfFrame;

	public Text Timer;
	public EndGameCanvas EndgameMenu;
	public InputHandler Input;

	private float timerBoost;

	void Awake()
	{
		Instance = this;
		InitAllSingletons();
		Time.timeScale = 1f;
		timer = 0f;
		BonusTime = 0f;
		gameSpeed = 1f;
		gameIntensity = 0f;
		gameIntensityLerp = 0f;
		GameRandomizer = new OFCRandom(Seed);
		grid = new Grid(3);
		if (library == null) library = FindObjectOfType<GameLibrary>();
		if (eventHandler == null) eventHandler = FindObjectOfType<GameEventHandler>();
		Instantiate(Resources.Load("backgrounds/" + GameSettings.BackgroundName));
		// Back in the menu, the mode cube is shown first.
		MenuStateMachine.StartFromModeSelect = true;
	}

	void Start()
	{
		Timer.gameObject.SetActive(Settings.TimerEnabled);
		MusicManagerPlus.StartMusic("Main");
		FadeManager.FadeIn(1f);
	}

	void FixedUpdate()
	{
		// Counted in fixed steps, as the recordings are, so a ghost can be skipped to timer / step.
		if (player != null && !player.isDead)
			timer += Time.fixedDeltaTime;
	}

	void Update()
	{
		if (player == null) return;
		if (!player.isDead)
			gameIntensity = Mathf.Max(gameIntensity, player.transform.position.y / Grid.N);
		gameIntensityLerp = Mathf.MoveTowards(gameIntensityLerp, Mathf.InverseLerp(0f, GameSettings.MaxIntensityDistance, gameIntensity), Time.deltaTime * 0.05f);
		gameSpeed = Mathf.Lerp(1f, GameSettings.BaseMaxGameIntensity, gameIntensityLerp);

		// Two squares of level are kept ready above the player.
		grid.EnsureRows(player.transform.position.y + Grid.N * 2);

		Timer.text = (timer + BonusTime).ToString("0.00");
		Timer.transform.localScale = Vector3.one * (1f + timerBoost * 0.4f);
		timerBoost = Mathf.MoveTowards(timerBoost, 0f, Time.deltaTime * 2f);
	}

	void LateUpdate()
	{
		if (player == null) return;
		Transform cam = Camera.main.transform;
		Vector3 target = player.transform.position;
		target.z = -GameSettings.MaxCameraDistance;
		cam.position = Vector3.Lerp(cam.position, target, Time.deltaTime * 5f);
		centerOfFrame = cam.position;
	}

	// A collected time capsule makes the timer jump.
	public void TimerBoost()
	{
		timerBoost = 1f;
	}

	public static void InitAllSingletons()
	{
		Settings.Init();
		AudioManager.Init();
		OFCAuthWizard.Init();
		if (!LocalHighscores.isInitiated)
			LocalHighscores.Init();
	}

	public static void FadeOutAndLoad(string level)
	{
		Instance.StartCoroutine(DoFadeOutAndLoad(level));
	}

	private static IEnumerator DoFadeOutAndLoad(string level)
	{
		FadeManager.FadeOut(0.5f, true);
		while (FadeManager.IsFading)
			yield return null;
		Application.LoadLevel(level);
	}

	/// <summary>
	/// Whether segment ab and segment cd meet, ends and collinear overlaps included.
	/// </summary>
	public static bool FasterLineSegmentIntersection(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
	{
		Vector2 p = b - a, q = c - d, r = a - c;
		float denominator = p.y * q.x - p.x * q.y;
		float alpha = q.y * r.x - q.x * r.y;
		float beta = p.x * r.y - p.y * r.x;
		if (denominator > 0f)
		{
			if (alpha < 0f || alpha > denominator || beta < 0f || beta > denominator) return false;
		}
		else if (denominator < 0f)
		{
			if (alpha > 0f || alpha < denominator || beta > 0f || beta < denominator) return false;
		}
		else
		{
			// Parallel: they meet only on one line, where their spans along it overlap.
			if (alpha != 0f || beta != 0f) return false;
			bool alongX = Mathf.Abs(p.x) + Mathf.Abs(q.x) >= Mathf.Abs(p.y) + Mathf.Abs(q.y);
			float a0 = alongX ? a.x : a.y, a1 = alongX ? b.x : b.y, c0 = alongX ? c.x : c.y, c1 = alongX ? d.x : d.y;
			return Mathf.Max(Mathf.Min(a0, a1), Mathf.Min(c0, c1)) <= Mathf.Min(Mathf.Max(a0, a1), Mathf.Max(c0, c1));
		}
		return true;
	}
}
