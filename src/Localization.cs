using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts: each key holds a word, and a word holds its text in each language.
/// </summary>
public static class Localization
{
	public static Dictionary<string, Dictionary<string, string>> words = new Dictionary<string, Dictionary<string, string>>();

	public static string GetCurrentLanguage()
	{
		return PlayerPrefs.GetString("language_str", "English");
	}

	/// <summary>
	/// Null where the loaded texts lack the key.
	/// </summary>
	public static Dictionary<string, string> GetWord(string key)
	{
		Dictionary<string, string> word;
		return words.TryGetValue(key, out word) ? word : null;
	}

	public static string GetTranslationForWord(Dictionary<string, string> word)
	{
		string text;
		if(word == null || !word.TryGetValue(GetCurrentLanguage(), out text))
			return "";
		return text;
	}
}
