/*
 * Provides a global pooled player for sound effects, created from a resource prefab by Init and
 * kept across scene loads. Start clones the child template into a pool and indexes the inspector
 * clip arrays by clip name. The static PlaySound overloads take a free source from
 * GetNextAvailable, set its pitch, volume and doppler, look the clip up by name, and play it at a
 * point, on a followed transform, or without placing it. Update recomputes the shared volume each
 * frame from the settings and the fade overlay, and lowers it while the player is dead. Init must
 * run, and Start must finish, before any PlaySound call, because PlaySound reads the static pool
 * and the Instance dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class AudioManager : MonoBehaviour
{

	private Dictionary<string, AudioClip> loopingClips;
	private Dictionary<string, AudioClip> nonLoopingClips;

	public AudioClip[] NonLoopingClips;
	public AudioClip[] LoopingClips;

	private static AudioSource[] audioSources;
	private static int current;

	public static AudioManager Instance;

	public static float volume = 1f;
	
	public static void Init()
	{
		// Returns early when an instance already exists, so repeated calls create only one
		// manager.
		if (Instance != null) return;	

		Instance = ((GameObject) Instantiate(ResourceManager.Load("AudioManager"))).GetComponent<AudioManager>();
	}
	
	void Start()
	{
		DontDestroyOnLoad(gameObject);
		
		AudioSource template = GetComponentInChildren<AudioSource>();
		
		// Forty-five clones plus the template give a pool of forty-six sources.
		for (int i = 0; i < 45; i++)
		{
			GameObject source = (GameObject) Instantiate(template.gameObject);
			source.transform.parent = transform;
		}
		
		audioSources = GetComponentsInChildren<AudioSource>();
		current = 0;

		nonLoopingClips = new Dictionary<string, AudioClip>();
		loopingClips = new Dictionary<string, AudioClip>();

		
		// Keys are clip names, so two clips with the same name in one array make Dictionary.Add
		// throw.
		foreach (AudioClip clip in NonLoopingClips)
		{
			nonLoopingClips.Add(clip.name, clip);
		}
		
		foreach (AudioClip clip in LoopingClips)
		{
			loopingClips.Add(clip.name, clip);
		}
	}

	public static AudioClip GetLooping(string name)
	{
		// Throws KeyNotFoundException when no looping clip has that name.
		return Instance.loopingClips[name];
	}

	void OnLevelWasLoaded()
	{
		// Stops the follow coroutines left from the previous scene, whose target transforms may
		// have been destroyed.
		StopAllCoroutines();
	}

	void Update()
	{
		if (Game.player && Game.player.isDead)
		{
			// While the player is dead, the volume eases toward at most 0.1 of the setting, scaled
			// by the fade alpha, closing deltaTime*0.75 of the remaining gap each frame instead of
			// jumping.
			volume = Mathf.Lerp(volume, Mathf.Min(0.1f, Settings.Volume) * FadeManager.alpha, Time.deltaTime * 0.75f);
		}
		else
		{
			volume = Settings.Volume * FadeManager.alpha;
		}
	}

	void PlayAtPosition(AudioSource source, Vector3 position)
	{
		source.transform.position = position;
		source.Play();
	}

	IEnumerator PlayFromTransform(AudioSource source, Transform followTransform)
	{
		source.Play();
		// The do-while sets the position once before the first yield, then tracks the transform
		// until the clip ends or the transform is destroyed.
		do
		{		
			source.transform.position = followTransform.position;
			yield return null;
		}
		while (source.isPlaying && followTransform != null);
	}

	public static AudioSource GetNextAvailable()
	{
		int start = current;
		
		while (audioSources[current].isPlaying)
		{
			current++;
			if (current >= audioSources.Length)
			{
				current = 0;
			}

			if (current == start)  // redundancy
			{
				break;
			}
		}
		
		// no source available
		if (audioSources[current].isPlaying)
		{
			return null;
		}

		return audioSources[current];
	}

	public static void PlaySound(string name, Vector3 position, float randomPitchOffset = 0f, float doppler = 0.5f, bool nonRandomOffset = false, float volumeMod = 1)
	{
		AudioSource source = GetNextAvailable();
		
		// When every source is busy, the sound is dropped without notice.
		if (source == null) return;
		
		
		// With nonRandomOffset the offset is added directly, so 0.2 gives pitch 1.2; otherwise the
		// pitch is drawn from a range around 1, which for 0.2 is 0.8 to 1.2.
		if (nonRandomOffset)
		{
			source.pitch = randomPitchOffset + 1;
		}
		else
		{
			source.pitch = Random.Range(-randomPitchOffset, randomPitchOffset) + 1;
		}
		source.volume = volume * volumeMod;
		source.dopplerLevel = doppler;
		// An unknown name throws KeyNotFoundException after the source has already been
		// reconfigured.
		source.clip = Instance.nonLoopingClips[name];
		Instance.PlayAtPosition(source, position);
	}
	
	public static void PlaySound(string name, Transform followTransform, float randomPitchOffset = 0f, float doppler = 0.5f, bool nonRandomOffset = false, float volumeMod = 1)
	{
		AudioSource source = GetNextAvailable();
		
		if (source == null) return;
		
		if (nonRandomOffset)
		{
			source.pitch = randomPitchOffset + 1;
		}
		else
		{
			source.pitch = Random.Range(-randomPitchOffset, randomPitchOffset) + 1;
		}
		source.volume = volume * volumeMod;
		source.dopplerLevel = doppler;
		source.clip = Instance.nonLoopingClips[name];
		Instance.StartCoroutine(Instance.PlayFromTransform(source, followTransform));
	}

	public static void PlaySound(string name, float randomPitchOffset = 0f, float doppler = 0.5f, float volumeMod = 1)
	{
		AudioSource source = GetNextAvailable();

		if (source == null)
		{
			return;
		}
		
		// Plays wherever the source currently sits, with pan reset to centre.
		source.pitch = Random.Range(-randomPitchOffset, randomPitchOffset) + 1;
		source.clip = Instance.nonLoopingClips[name];
		source.pan = 0;
		
		source.volume = volume * volumeMod;
		source.dopplerLevel = doppler;

		
		
		source.Play();
	}

	public static void UpdateVolume(float vol)
	{
		Settings.Volume = vol;
		// Writes the value to the setting, to the shared volume and to every pooled source,
		// including sources that are playing.
		volume = vol;
		foreach(AudioSource source in audioSources)
		{
			source.volume = vol;
		}
	}
}
