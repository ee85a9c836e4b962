/*
 * Plays game music from one long main clip divided into intensity sections, plus a looping menu
 * clip, through a pool of sources kept across scene loads. The pool is created from a resource
 * prefab the first time Instance is read. StartMusic selects the mode, and each switch fades the
 * current source out over 0.1 seconds and fades a free source in, which FadeIn records as
 * nowPlaying. In Main mode, Update unlocks later sections as playback passes their start times,
 * and restarts from the last section just before the death segment.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class MusicManagerPlus : MonoBehaviour
{

	private static MusicManagerPlus instance;

	public static MusicManagerPlus Instance {
		get {
			if(instance == null)
			{
				instance = ((GameObject) Instantiate(ResourceManager.Load("MusicManagerPlus"))).GetComponent<MusicManagerPlus>();
			}
			return instance;
		}
	}

	public AudioClip MainClip;
	public AudioClip MenuClip;

	public MusicIntensity[] MusicIntensities;

	private AudioSource[] audioSources;
	private AudioSource nowPlaying;

	private int curIntensityIndex;
	private int curMaxUnlockedIntensity;
	private int currentIndex;

	private int lastStartIntensity;

	public float DeathMusicStartTime = 200.27f;

	private string curMode = "null";

	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
		AudioSource source = GetComponentInChildren<AudioSource>();

		// Six clones plus the template give seven sources, so fades can overlap.
		for (int j = 0; j < 6; j++)
		{
			GameObject t = (GameObject) Instantiate(source.gameObject);
			t.transform.parent = transform;
		}
		
		audioSources = GetComponentsInChildren<AudioSource>();
	}

	public static void UpdateVolume(float vol)
	{
		Settings.MusicVolume = vol;
		foreach(AudioSource s in Instance.audioSources)
		{
			// Music volume is scaled by 0.7, the same factor as the fade targets.
			s.volume = vol * 0.7f;
		}
	}

	void Update()
	{
		switch (curMode)
		{
			case "Death":
				if (nowPlaying != null)
				{
					if (!nowPlaying.isPlaying)
					{
						nowPlaying = null;
					}
				}

				break;
			case "Main":
				// 0.08 seconds before the death segment, jumps to the last intensity's start with
				// a 0.08 second fade, so normal play never runs into the death music.
				if (nowPlaying.time > DeathMusicStartTime - 0.08)
				{
					curIntensityIndex = MusicIntensities.Length - 1;
					PlayMainMusic(0.08f);
				}

				// Unlocking stops at Length minus 3, so the last two sections are never unlocked
				// by playback; with 6 intensities the value stops at 3.
				if (curMaxUnlockedIntensity < MusicIntensities.Length - 3)
				{
					if (nowPlaying.time > MusicIntensities[curMaxUnlockedIntensity + 1].StartTime)
					{
						curMaxUnlockedIntensity++;
					}
				}
				break;
		}
	}

	public AudioSource GetNextAvailable()
	{
		int start = currentIndex;

		// Uses the same round-robin scan as the effect pool: it advances and wraps, and returns
		// null after a full lap of busy sources.
		while (audioSources[currentIndex].isPlaying)
		{
			currentIndex++;
			if (currentIndex >= audioSources.Length)
			{
				currentIndex = 0;
			}

			if (currentIndex == start)  // redundancy
			{
				break;
			}
		}

		// no source available
		if (audioSources[currentIndex].isPlaying)
		{
			return null;
		}

		return audioSources[currentIndex];
	}

	public static void StartMusic(string music)
	{
		switch (music)
		{
			case "Main":
				Instance.PlayMainMusic();
				break;
			case "Menu":
				Instance.FadeToMenu();
				break;
			case "Death":
				Instance.PlayDeathMusic();
				break;
		}
	}

	private void PlayDeathMusic()
	{
		curMode = "Death";
		if (nowPlaying) StartCoroutine(FadeOut(nowPlaying));

		AudioSource s = GetNextAvailable();
		s.clip = MainClip;
		s.loop = false;
		// The death music starts partway into the main clip, at DeathMusicStartTime (200.27
		// seconds by default), and does not loop.
		s.time = DeathMusicStartTime;

		StartCoroutine(FadeIn(s));
		
		// Picks the section for the next Main start: 0 when nothing is unlocked, 0 or 1 when one
		// section is unlocked, otherwise a random unlocked section from 1 up, drawn again until it
		// differs from the last start.
		if (curMaxUnlockedIntensity == 0)
			curIntensityIndex = 0;
		else if (curMaxUnlockedIntensity == 1)
			curIntensityIndex = Random.Range(0,2);
		else {
			while(curIntensityIndex == lastStartIntensity) {
				curIntensityIndex = Random.Range(1, curMaxUnlockedIntensity + 1);
			}
		}
	}

	private void PlayMainMusic(float fadeTime = 0.08f)
	{
		curMode = "Main";
		if (nowPlaying) StartCoroutine(FadeOut(nowPlaying));

		AudioSource s = GetNextAvailable();
		s.loop = false;
		s.clip = MainClip;
		// Seeks to the chosen section's start before playing, and remembers that section so the
		// next pick after a death avoids it.
		s.time = MusicIntensities[curIntensityIndex].StartTime;
		
		StartCoroutine(FadeIn(s, fadeTime));

		lastStartIntensity = curIntensityIndex;
	}

	private void FadeToMenu()
	{
		curMode = "Menu";
		curIntensityIndex = 0;
		// Returning to the menu resets the unlocked intensity, so the next game starts from the
		// first section.
		curMaxUnlockedIntensity = 0;

		if (nowPlaying != null) StartCoroutine(FadeOut(nowPlaying));

		AudioSource s = GetNextAvailable();
		s.loop = true;
		s.clip = MenuClip;

		StartCoroutine(FadeIn(s));
	}

	private IEnumerator FadeOut(AudioSource s, float time = 0.1f)
	{
		float t = 0;

		while (t < 1f)
		{
			// t advances before the volume is set, so the first frame is already partly faded; the
			// volume follows the current setting every frame.
			t += Time.deltaTime / time;

			s.volume = Mathf.Lerp(Settings.MusicVolume * 0.7f, 0f, t);
			
			yield return null;
		}

		s.Stop();
	}

	private IEnumerator FadeIn(AudioSource s, float time = 0.1f)
	{
		float t = 0;

		s.Play();
		nowPlaying = s;

		while (t < 1f)
		{
			t += Time.deltaTime / time;

			s.volume = Mathf.Lerp(0, Settings.MusicVolume * 0.7f, t);
			
			yield return null;
		}

	}
}

[System.Serializable]
public class MusicIntensity
{
	public string Name;

	public float StartTime;
	public float EndTime;
}
