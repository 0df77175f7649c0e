// Stand-in for the Unity engine's PlayerPrefs: only the members the game calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>Stored preferences, kept in one text file so that a later start of the program
	/// reads what an earlier one stored. The file is named by the environment variable
	/// UNITY_PLAYERPREFS, else PlayerPrefs.txt in the current directory. It is read on first
	/// use and rewritten on every change, one line per key: type, key and value, tab-separated.</summary>
	public sealed class PlayerPrefs
	{
		/// <summary>Key to { type, value as invariant text }.</summary>
		private static Dictionary<string, string[]> entries;

		private static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
				return string.IsNullOrEmpty(path) ? "PlayerPrefs.txt" : path;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value = Get(key, "int");
			return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string value = Get(key, "float");
			return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static string GetString(string key, string defaultValue)
		{
			string value = Get(key, "string");
			return value == null ? defaultValue : value;
		}

		public static void SetString(string key, string value)
		{
			Set(key, "string", value);
		}

		public static void DeleteAll()
		{
			Load();
			entries.Clear();
			Save();
		}

		/// <summary>The stored text of key, or null when it is missing or stored as another type.</summary>
		private static string Get(string key, string type)
		{
			Load();
			string[] entry;
			if (entries.TryGetValue(key, out entry) && entry[0] == type)
			{
				return entry[1];
			}
			return null;
		}

		private static void Set(string key, string type, string value)
		{
			Load();
			entries[key] = new string[] { type, value };
			Save();
		}

		private static void Load()
		{
			if (entries != null)
			{
				return;
			}
			entries = new Dictionary<string, string[]>();
			if (File.Exists(FilePath))
			{
				foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
				{
					string[] parts = line.Split('\t');
					entries[Unescape(parts[1])] = new string[] { parts[0], Unescape(parts[2]) };
				}
			}
		}

		private static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string[]> entry in entries)
			{
				text.Append(entry.Value[0]).Append('\t').Append(Escape(entry.Key)).Append('\t').Append(Escape(entry.Value[1])).Append('\n');
			}
			File.WriteAllText(FilePath, text.ToString(), new UTF8Encoding(false));
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			StringBuilder result = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					i++;
					c = s[i] == 't' ? '\t' : (s[i] == 'n' ? '\n' : (s[i] == 'r' ? '\r' : s[i]));
				}
				result.Append(c);
			}
			return result.ToString();
		}
	}
}
