/*
 * Builds a Hashtable body for each highscore request and sends it through OFCAuthWizard.Post,
 * whose callback gets the answer text. Answers are parsed with Json.NET and handed on: lists go to
 * GlobalHighscores, recordings to GhostPlayer, and the local user's scores into LocalHighscores.
 * Calls that send Token read OFCAuthWizard.Instance.AuthToken, so the wizard must exist and should
 * have authenticated first.
 */
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Highscore calls to the game backend; scores travel in hundredths of a second. A failed call is
/// dropped.
/// </summary>
public class HighscoreService
{
	public static void UploadNewHighscore(GameMode mode, int seed, int score, string recording)
	{
		Hashtable data = new Hashtable(5);
		data.Add("Token", OFCAuthWizard.Instance.AuthToken);
		data.Add("GameMode", (int)mode);
		data.Add("Seed", seed);
		data.Add("Score", score);
		data.Add("Recording", recording);
		OFCAuthWizard.Post("Highscore/UploadHighscore/", data, text => { });
	}

	public static void GetGlobalHighscore(GameMode mode)
	{
		Hashtable data = new Hashtable(1);
		data.Add("GameMode", (int)mode);
		// The answer must be a top-level JSON array, since it is parsed with JArray.Parse.
		OFCAuthWizard.Post("Highscore/GetGlobalHighscores/", data, text => GlobalHighscores.HighscoresDownloaded(mode, JArray.Parse(text)));
	}

	public static void DownloadFriendHighscores(long userId)
	{
		Hashtable data = new Hashtable(1);
		data.Add("UserId", userId);
		OFCAuthWizard.Post("Highscore/GetUserHighscores/", data, text => GlobalHighscores.AddFacebookInfo(JObject.Parse(text)));
	}

	/// <summary>
	/// GameMode.None asks for every mode.
	/// </summary>
	public static void GetLocalUserHighscore(GameMode mode)
	{
		Hashtable data = new Hashtable(2);
		data.Add("Token", OFCAuthWizard.Instance.AuthToken);
		data.Add("GameMode", (int)mode);
		OFCAuthWizard.Post("Highscore/GetLocalUserHighscore/", data, LocalUserHighscoreDownloaded);
	}

	private static void LocalUserHighscoreDownloaded(string text)
	{
		foreach (JToken jToken in JObject.Parse(text).Value<JArray>("Highscore"))
		{
			GameMode mode = (GameMode)jToken.Value<int>("GameMode");
			int score = jToken.Value<int>("Score");
			// Only modes already in HighScores change, and only upward: a Score of 12345 becomes
			// 123.45 seconds and replaces a stored 120.
			if (LocalHighscores.HighScores.ContainsKey(mode) && LocalHighscores.HighScores[mode] < score / 100d)
			{
				LocalHighscores.HighScores[mode] = score / 100d;
				// Keeps the raw hundredths, under a key made of the mode name followed by
				// "_survivalTime_9".
				PlayerPrefs.SetInt(mode + "_survivalTime_" + 9, score);
			}
		}
	}

	public static void DownloadGhost(long highscoreId)
	{
		Hashtable data = new Hashtable(1);
		data.Add("HighscoreId", highscoreId);
		OFCAuthWizard.Post("Highscore/GetGhost/", data, text => GhostPlayer.OnGhostFileLoaded(JObject.Parse(text).Value<string>("Recording")));
	}
}
