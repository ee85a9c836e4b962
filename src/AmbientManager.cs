/*
 * Plays a continuous ambient sound and occasional one-shot sounds from a pool of audio sources
 * cloned from a single child source. Start builds the pool and launches the PlayAmbient coroutine.
 * That coroutine starts its next copy two seconds before the current clip ends, so consecutive
 * copies overlap and crossfade. Update fires a random event whenever the scheduled time has
 * passed, unless the global volume is effectively zero. Both paths take sources through
 * GetNextAvailable, which scans the pool round-robin from the last index it returned.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class AmbientManager : MonoBehaviour
{
	public float randomEventRate = 30f;

	public AudioClip[] RandomEventClips;
	public AudioClip AmbientClip;

	private AudioSource[] audioSources;
	private int current;
	private float nextRandomEvent;

	private float volume
	{
		get
		{
			// Ambient output is three quarters of the global setting; for example, a setting of
			// 0.8 gives 0.6.
			return Settings.Volume * 0.75f;
		}
	}
	
	private static AmbientManager instance;
	
	void Start()
	{
		AudioSource template = GetComponentInChildren<AudioSource>();
		
		// Adds ten clones, so the pool holds eleven sources, because GetComponentsInChildren also
		// finds the template.
		for (int i = 0; i < 10; i++)
		{
			GameObject source = (GameObject) Instantiate(template.gameObject);
			source.transform.parent = transform;
		}
		
		audioSources = GetComponentsInChildren<AudioSource>();
		current = 0;
		
		SetNextRandomEvent();
		StartCoroutine(PlayAmbient(0.01f));
	}

	IEnumerator PlayAmbient(float fadeTime)
	{
		AudioSource source = GetNextAvailable();
		source.clip = AmbientClip;
		source.bypassEffects = true;
		// The source may last have played a random event far away at a lower pitch.
		source.pitch = 1f;
		source.transform.position = transform.position;
		source.volume = 0;
		source.Play();

		float t = 0f;

		// During the fade-in, t grows by deltaTime/fadeTime, so with the first fadeTime of 0.01
		// full volume is reached within a frame or two.
		while (t < 1f)
		{
			source.volume = Mathf.Lerp(0f, volume, t);
			t += Time.deltaTime / fadeTime;
			yield return null;
		}

		t = 0f;

		// Holds full volume for the clip length minus two seconds, and reapplies the volume every
		// frame so that a changed setting takes effect.
		while (t < 1f)
		{
			source.volume = volume;
			yield return null;
			t += Time.deltaTime / (AmbientClip.length - 2f);
		}

		// Starts the next copy now, fading it in over two seconds while this copy fades out over
		// the same two seconds (t grows by half of deltaTime), which keeps the loop seamless.
		StartCoroutine(PlayAmbient(2f));

		t = 0f;

		while (t < 1f)
		{
			source.volume = Mathf.Lerp(volume, 0f, t);
			t += Time.deltaTime * 0.5f;
			yield return null;
		}
	}

	private void SetNextRandomEvent()
	{
		// The next event falls between 0.7 and 2 times the rate from now; with the default of 30
		// that is 21 to 60 seconds.
		nextRandomEvent = Time.time + Random.Range(randomEventRate * 0.7f, randomEventRate * 2f);
	}

	private void RandomEvent()
	{
		SetNextRandomEvent();

		AudioSource source = GetNextAvailable();
		source.bypassEffects = false;

		AudioClip randomClip = RandomEventClips[Random.Range(0, RandomEventClips.Length)];
		source.clip = randomClip;
		source.volume = volume;

		// Places the event on a shell 650 to 750 units from the manager, in a random direction, so
		// it sounds distant.
		source.transform.position = transform.position + Random.insideUnitSphere.normalized * Random.Range(650f, 750f) ;
		source.pitch = Random.Range(0.9f, 1f);
		source.Play();
	}

	AudioSource GetNextAvailable()
	{
		int start = current;

		// Advances from the last index and wraps to zero; stopping on the return to the start ends
		// the scan after one lap when every source is busy.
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
	
	void Update()
	{
		if (Mathf.Approximately(Settings.Volume, 0f)) return;

		if (Time.time > nextRandomEvent)
		{
			RandomEvent();
		}
	}

	void OnLevelWasLoaded()
	{
	}
}
