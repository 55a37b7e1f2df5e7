// Stand-in for PreviewLabs.PlayerPrefs: string and int prefs in their own file in the data folder, written by Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		public static string GetPlayerPrefsPath()
		{
			return Path.Combine(UnityEngine.Settings.DataFolder, "previewlabs-playerprefs.txt");
		}

		/// <summary>
		/// One "key TAB value" a line; control characters, surrogates and the BOM are written as \uXXXX.
		/// </summary>
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(GetPlayerPrefsPath()))
					{
						foreach (string line in File.ReadAllLines(GetPlayerPrefsPath()))
						{
							int tab = line.IndexOf('\t');
							if (tab >= 0)
								values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
						}
					}
				}
				return values;
			}
		}

		static string Escape(string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in s)
			{
				if (c == '\\')
					sb.Append("\\\\");
				else if (c < ' ' || char.IsSurrogate(c) || c == '\uFEFF')
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\')
					sb.Append(s[i]);
				else if (s[++i] == 'u')
				{
					sb.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16));
					i += 4;
				}
				else
					sb.Append(s[i]);
			}
			return sb.ToString();
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value.ToString(CultureInfo.InvariantCulture);
		}

		public static string GetString(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : "";
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value;
			int result;
			return Values.TryGetValue(key, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static void Save()
		{
			File.WriteAllLines(GetPlayerPrefsPath(), Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
		}
	}
}
