using UnityEngine;

/// <summary>
/// Screen fade kept across scenes: alpha 1 is the scene shown, 0 is black. The Overlay (a black
/// full-screen group, if the scene has one) shows it; AudioManager scales its volume by it. The
/// fades run on one object that is made when none is in the scene.
/// </summary>
public class FadeManager : MonoBehaviour
{
	public static float alpha = 1f;
	public static bool IsFading { get { return speed > 0f; } }

	public CanvasGroup Overlay;

	private static FadeManager instance;
	private static float target = 1f;
	private static float speed;
	private static bool unscaled;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static void FadeIn(float time)
	{
		Fade(1f, time, false);
	}

	public static void FadeOut(float time, bool unscaledTime = false)
	{
		Fade(0f, time, unscaledTime);
	}

	private static void Fade(float to, float time, bool unscaledTime)
	{
		if (instance == null)
		{
			instance = FindObjectOfType<FadeManager>();
			if (instance == null)
				instance = new GameObject("FadeManager").AddComponent<FadeManager>();
		}
		target = to;
		unscaled = unscaledTime;
		speed = 1f / Mathf.Max(time, 0.001f);
	}

	void Update()
	{
		if (IsFading)
		{
			alpha = Mathf.MoveTowards(alpha, target, speed * (unscaled ? Time.unscaledDeltaTime : Time.deltaTime));
			if (alpha == target)
				speed = 0f;
		}
		if (Overlay)
			Overlay.alpha = 1f - alpha;
	}
}
