/*
 * Looks up display text by key in a flat JSON object loaded from a Resources text asset named
 * after the current language. The table is built on the first lookup and rebuilt by
 * ChangeLocalization. Unknown keys return a visible marker instead of failing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class LocalizationManager
{
	private static Dictionary<string, string> strings;

	public static string TextLocation = "texts/";
	
	private static string currentLocalization = "english";

	public LocalizationManager()
	{
	}

	public static string GetString(string key)
	{
		if (strings == null)
		{
			FillStrings();
		}
		string text;
		LocalizationManager.strings.TryGetValue(key, out text);
		if (text != null)
		{
			return text;
		}
		// For example, the key "music" with no entry returns "LOC_MISSING: music".
		return "LOC_MISSING: " + key;
	}

	public static string GetFormattedString(string key, params object[] args)
	{
		string format = LocalizationManager.GetString(key);
		// A missing key's marker has no placeholders, so args are ignored. Otherwise {0} is
		// filled, for example with "X".
		return string.Format(format, args);
	}

	private static void FillStrings()
	{
		strings = new Dictionary<string, string>();
		TextAsset textAsset = Resources.Load<TextAsset>(TextLocation + currentLocalization);
		JObject jObject = JObject.Parse(textAsset.text);
		foreach (KeyValuePair<string, JToken> keyValuePair in jObject)
		{
			strings.Add(keyValuePair.Key, keyValuePair.Value.ToString());
		}
	}

	public static void ChangeLocalization(string loc)
	{
		currentLocalization = loc;
		FillStrings();
	}
}
