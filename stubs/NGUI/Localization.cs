// Stand-in for NGUI's Localization: Get gives the current language's value for a key, or the key
// itself when the language has none. The host or a test gives the dictionaries.
using System.Collections.Generic;
using UnityEngine;

public class Localization
{
	static Localization mInst;

	static Localization() { EngineHost.Resetting += () => mInst = null; }

	public static Localization instance { get { return mInst ?? (mInst = new Localization()); } }

	public string currentLanguage = "English";
	public Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

	public string Get(string key)
	{
		Dictionary<string, string> dict;
		string val;
		if (key != null && languages.TryGetValue(currentLanguage ?? "", out dict) && dict.TryGetValue(key, out val)) return val;
		return key;
	}

	public static string Localize(string key) { return instance.Get(key); }
}
