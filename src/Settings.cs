/*
 * Static fields hold the defaults. Init replaces them with stored PlayerPrefs values, passing each
 * current value as the fallback so a missing key keeps its default, and SavePlayerPrefs writes
 * them back with booleans stored as 1 or 0.
 */
using UnityEngine;

/// <summary>
/// The player's settings: read from PlayerPrefs once, changed at once by the settings panel, kept
/// by SavePlayerPrefs.
/// </summary>
public static class Settings
{
	public static float Volume = 1f;
	public static float MusicVolume = 1f;
	public static int TargetFrameRate = 60;
	public static bool CameraShakesEnabled = true;
	public static bool TimerEnabled = true;
	public static bool JumpDirEnabled = false;
	public static bool UseLights = true;
	public static bool DisableGhosts = false;
	/// <summary>
	/// Neither loaded nor saved, so it stays 3 unless other code sets it.
	/// </summary>
	public static int MaxCameraShakesAtOnce = 3;

	private static bool loaded;

	public static void Init()
	{
		// Later calls do nothing, so values changed since the first load are not reset.
		if (loaded) return;
		loaded = true;
		Volume = PlayerPrefs.GetFloat("settings_volume", Volume);
		MusicVolume = PlayerPrefs.GetFloat("settings_musicVolume", MusicVolume);
		TargetFrameRate = PlayerPrefs.GetInt("settings_frameRate", TargetFrameRate);
		// Any stored number other than 1 reads as false.
		CameraShakesEnabled = PlayerPrefs.GetInt("settings_cameraShakes", CameraShakesEnabled ? 1 : 0) == 1;
		TimerEnabled = PlayerPrefs.GetInt("settings_timer", TimerEnabled ? 1 : 0) == 1;
		JumpDirEnabled = PlayerPrefs.GetInt("settings_jumpDir", JumpDirEnabled ? 1 : 0) == 1;
		UseLights = PlayerPrefs.GetInt("settings_lights", UseLights ? 1 : 0) == 1;
		DisableGhosts = PlayerPrefs.GetInt("settings_disableGhosts", DisableGhosts ? 1 : 0) == 1;
		Application.targetFrameRate = TargetFrameRate;
	}

	/// <summary>
	/// If this runs before Init, it writes the defaults over the stored values.
	/// </summary>
	public static void SavePlayerPrefs()
	{
		PlayerPrefs.SetFloat("settings_volume", Volume);
		PlayerPrefs.SetFloat("settings_musicVolume", MusicVolume);
		PlayerPrefs.SetInt("settings_frameRate", TargetFrameRate);
		PlayerPrefs.SetInt("settings_cameraShakes", CameraShakesEnabled ? 1 : 0);
		PlayerPrefs.SetInt("settings_timer", TimerEnabled ? 1 : 0);
		PlayerPrefs.SetInt("settings_jumpDir", JumpDirEnabled ? 1 : 0);
		PlayerPrefs.SetInt("settings_lights", UseLights ? 1 : 0);
		PlayerPrefs.SetInt("settings_disableGhosts", DisableGhosts ? 1 : 0);
		PlayerPrefs.Save();
	}
}
