// Stand-in for Unity's PlayerPrefs: kept in playerprefs.txt in the working folder on Save, read back at start (plain C#, not Unity's code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Values are int, float or string, as Unity keeps them.
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		internal const string FileName = "playerprefs.txt";

		static string FilePath
		{
			get { return System.IO.Path.Combine(Environment.CurrentDirectory, FileName); }
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		public static int GetInt(string key)
		{
			object value;
			return values.TryGetValue(key, out value) && value is int ? (int)value : 0;
		}

		public static void SetFloat(string key, float value)
		{
			values[key] = value;
		}

		public static float GetFloat(string key)
		{
			object value;
			return values.TryGetValue(key, out value) && value is float ? (float)value : 0f;
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		// One line a key: kind (i, f, s), key and value, tab-separated, with \t \n \\ escaped.
		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			List<string> keys = new List<string>(values.Keys);
			keys.Sort(StringComparer.Ordinal);
			foreach (string key in keys)
			{
				object value = values[key];
				string kind = value is int ? "i" : value is float ? "f" : "s";
				string written = value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture)
					: value is int ? ((int)value).ToString(CultureInfo.InvariantCulture) : (string)value;
				text.Append(kind).Append('\t').Append(Escape(key)).Append('\t').Append(Escape(written)).Append('\n');
			}
			File.WriteAllText(FilePath, text.ToString());
		}

		// Reads the file of the working folder (nothing when there is none).
		internal static void Load()
		{
			values.Clear();
			if (!File.Exists(FilePath))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Unescape(parts[1]);
				string value = Unescape(parts[2]);
				if (parts[0] == "i")
				{
					int i;
					if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
					{
						values[key] = i;
					}
				}
				else if (parts[0] == "f")
				{
					float f;
					if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
					{
						values[key] = f;
					}
				}
				else
				{
					values[key] = value;
				}
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					i++;
					b.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
				}
				else
				{
					b.Append(s[i]);
				}
			}
			return b.ToString();
		}
	}
}
