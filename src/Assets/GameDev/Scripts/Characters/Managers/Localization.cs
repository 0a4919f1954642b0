using UnityEngine;
using System.Collections.Generic;

// The game's texts in French and English (Texts/globalLocalization).
// One entry a line: key<TAB>French text<TAB>English text; lines starting with # and blank lines are ignored;
// in the texts, \n stands for a line break.
public class Localization
{
	private Dictionary<string, string[]> lines = new Dictionary<string, string[]>();
	private HashSet<string> missingKeys = new HashSet<string>();

	public void LoadFromString(string text)
	{
		foreach (string rawLine in text.Split('\n'))
		{
			string line = rawLine.TrimEnd('\r');

			if (line.Trim() == string.Empty || line.StartsWith("#"))
			{
				continue;
			}

			string[] columns = line.Split('\t');
			lines[columns[0]] = columns;
		}
	}

	// the text of that key in the player's language (PlayerPrefs "Language": 0 French, 1 English)
	public string GetLine(string key)
	{
		int column = 1 + PlayerPrefs.GetInt("Language");
		string[] columns;

		if (lines.TryGetValue(key, out columns) && column < columns.Length)
		{
			return columns[column].Replace("\\n", "\n");
		}

		if (missingKeys.Add(key))
		{
			Debug.LogWarning("No localization for " + key);
		}
		return key;
	}
}
