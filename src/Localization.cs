using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Texts in French and English by key. The data is plain text, one key a line:
/// key, tab, French text, tab, English text. Lines starting with # and empty lines are skipped,
/// and the two characters \n inside a text stand for a line break.
/// </summary>
public class Localization
{
	private const int French = 0;
	private const int English = 1;

	// For each key, its texts indexed by language (French 0, English 1).
	private Dictionary<string, string[]> lines = new Dictionary<string, string[]>();

	/// <summary>
	/// Adds the texts of the given data; a key met again replaces the earlier one. A line with
	/// only one text uses it for both languages; a line with no text is skipped.
	/// </summary>
	public void LoadFromString(string text)
	{
		if (text == null)
			return;

		foreach (string raw in text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				continue;

			string[] fields = line.Split('\t');
			string key = fields[0].Trim();
			if (key.Length == 0 || fields.Length < 2)
				continue;

			string french = Unescape(fields[1]);
			string english = fields.Length > 2 ? Unescape(fields[2]) : french;
			lines[key] = new string[] { french, english };
		}
	}

	/// <summary>
	/// The text of the key in the language stored in PlayerPrefs "Language" now (0 French,
	/// 1 English, anything else English), so switching the option changes every label at once.
	/// An unknown key answers the key itself.
	/// </summary>
	public string GetLine(string key)
	{
		string[] texts;
		if (key == null || !lines.TryGetValue(key, out texts))
			return key;

		int language = PlayerPrefs.GetInt("Language") == French ? French : English;
		return texts[language];
	}

	private static string Unescape(string s)
	{
		return s.Replace("\\n", "\n");
	}
}
