// Stand-in for SmartLocalization's LanguageManager: one KEY=text file per language in Resources/Localization.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager
	{
		static LanguageManager instance;

		Dictionary<string, string> texts = new Dictionary<string, string>();

		public event ChangeLanguageEventHandler OnChangeLanguage;

		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LanguageManager();
					instance.ChangeLanguage("en");
				}
				return instance;
			}
		}

		public static bool HasInstance
		{
			get { return instance != null; }
		}

		/// <summary>
		/// Loads Localization/Language.[code]; a language without a file keeps the one in use.
		/// </summary>
		public void ChangeLanguage(string languageCode)
		{
			TextAsset file = Resources.Load<TextAsset>("Localization/Language." + languageCode);
			if (file == null)
			{
				Debug.LogWarning("LanguageManager: no strings for language " + languageCode);
				return;
			}
			texts.Clear();
			foreach (string line in file.text.Split('\n'))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
					texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
			}
			if (OnChangeLanguage != null)
				OnChangeLanguage(this);
		}

		/// <summary>
		/// A key with no text answers the key itself, so it shows on screen.
		/// </summary>
		public string GetTextValue(string key)
		{
			string text;
			return key != null && texts.TryGetValue(key, out text) ? text : key;
		}
	}
}
