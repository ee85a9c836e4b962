/*
 * Stores and reads gameplay recordings as text. Saving strips newlines, encodes the JSON as
 * UTF-16, gzips it and stores the Base64 result in PlayerPrefs under "<mode>_recording"; reading
 * reverses those steps. Demo recordings are loaded uncompressed from Resources under demos/.
 */
using System;
using Ionic.Zlib;
using UnityEngine;

public class OFCIO : MonoBehaviour
{
	public static string SaveRecording(string gameMode, string json)
	{
		json = json.Replace(Environment.NewLine, string.Empty);
		byte[] bytes = System.Text.Encoding.Unicode.GetBytes(json);
		byte[] compressed = GZipStream.CompressBuffer(bytes);
		string text = Convert.ToBase64String(compressed);
		PlayerPrefs.SetString(gameMode + "_recording", text);
		return text;
	}

	public static string GetLocalRecording(string gameMode)
	{
		// When nothing is saved for the mode, the literal string "null" is returned instead of
		// being decoded.
		string saved = PlayerPrefs.GetString(gameMode + "_recording", "null");
		if (saved == "null")
		{
			return "null";
		}
		byte[] compressed = Convert.FromBase64String(saved);
		byte[] bytes = GZipStream.UncompressBuffer(compressed);
		return System.Text.Encoding.Unicode.GetString(bytes);
	}

	public static string GetDemoRecording(string gameMode)
	{
		TextAsset textAsset = Resources.Load<TextAsset>("demos/" + gameMode);
		return textAsset.text;
	}

	public static string Uncompress(string compressedString)
	{
		byte[] compressed = Convert.FromBase64String(compressedString);
		byte[] bytes = GZipStream.UncompressBuffer(compressed);
		return System.Text.Encoding.Unicode.GetString(bytes);
	}
}
