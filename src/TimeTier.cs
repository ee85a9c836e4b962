using UnityEngine;

/// <summary>
/// Buckets the minutes since the session started, for metric names.
/// </summary>
public class TimeTier
{
	private static float sessionStart;

	public static void SessionStarted()
	{
		sessionStart = Time.realtimeSinceStartup;
	}

	public static string GetTimeTier()
	{
		float minutes = (Time.realtimeSinceStartup - sessionStart) / 60f;
		if (minutes < 1) return "under1min";
		if (minutes < 5) return "1to5min";
		if (minutes < 15) return "5to15min";
		if (minutes < 30) return "15to30min";
		return "over30min";
	}
}
