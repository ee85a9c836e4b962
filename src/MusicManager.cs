/*
 * Plays named music clips through a set of audio sources kept across scene loads. It either swaps
 * the clip on the current source at once or crossfades to the next source in turn.
 */
using System.Collections;
using UnityEngine;

public class MusicManager : MonoBehaviour {

	public static MusicManager Instance;

	public AudioClip[] clips;

	public AudioSource[] audioSources;

	public int nowPlaying;

	public float volume;

	public AnimationCurve fadeCurve = new AnimationCurve();

	void Start()
	{
		DontDestroyOnLoad(gameObject);

		nowPlaying = 0;
	}

	/// <summary>
	/// Finds the clip by a linear search on its name; an unknown name does nothing.
	/// </summary>
	public void Play(string clipName, float fadeTime = 0f)
	{
		foreach (AudioClip clip in clips)
		{
			if (clip.name == clipName)
			{
				Play(clip, fadeTime);
				return;
			}
		}
	}

	// Play
	private void Play(AudioClip clip, float fadeTime = 0f)
	{
		// A zero fade swaps the clip on the current source; otherwise the index advances to the
		// next source and wraps to zero.
		if (fadeTime == 0f)
		{
			audioSources[nowPlaying].clip = clip;
			audioSources[nowPlaying].Play();
			return;
		}

		int prevPlaying = nowPlaying;

		nowPlaying++;

		if (nowPlaying >= audioSources.Length)
		{
			nowPlaying = 0;
		}

		audioSources[nowPlaying].clip = clip;
		StartCoroutine(FadeBetween(prevPlaying, fadeTime));

	}

	IEnumerator FadeBetween(int prevPlaying, float fadeTime)
	{
		audioSources[nowPlaying].Play();
		// The new source starts at the old source's playback time so the two stay aligned. Both
		// volumes follow fadeCurve between 0 and volume, and the old source stops once t reaches
		// 1.
		audioSources[nowPlaying].time = audioSources[prevPlaying].time;

		float t = 0f;
		while (t < 1f)
		{
			audioSources[prevPlaying].volume = Mathf.Lerp(volume, 0f, fadeCurve.Evaluate(t));
			audioSources[nowPlaying].volume = Mathf.Lerp(0f, volume, fadeCurve.Evaluate(t));
			t += Time.deltaTime / fadeTime;
			yield return null;
		}

		audioSources[prevPlaying].Stop();
	}


}
