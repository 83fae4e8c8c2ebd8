using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A dialog: its key, an optional action read by the callback of the player that plays it
/// (e.g. "Move", "EnableBob"), the story keys added when it ends, and its lines. A line has a
/// speaker and a text (both localization keys) and may have answers; an answer has a text key
/// and the story key it adds when chosen.
///
/// The data (Resources "Texts/dialogs") is plain text, read once on the first lookup:
///     # comment
///     [tuto01WellDone]            starts the dialog with this key
///     action=Move                 its action (optional)
///     story=tutorial1             story keys added at its end, comma separated (optional)
///     masterJosh: tuto01WellDone_1    a line: speaker key, colon, text key
///     > tutoSelectBo = tutorialBoToDo an answer to the line above: text key = story key
/// </summary>
public class Dialog
{
	public class DialogAnswer
	{
		public string text = string.Empty;
		// Empty when the answer only moves the dialog on.
		public string story = string.Empty;
	}

	public class DialogLine
	{
		public string speaker = string.Empty;
		public string text = string.Empty;
		public List<DialogAnswer> answers = new List<DialogAnswer>();
	}

	const string DataPath = "Texts/dialogs";

	// Parsed dialogs by key. They are templates: Get hands out copies, so that two players
	// (the masterManager's and reno's) can show the same dialog without sharing a position.
	static Dictionary<string, Dialog> dialogs;

	string key = string.Empty;
	string action = string.Empty;
	List<string> story = new List<string>();
	List<DialogLine> lines = new List<DialogLine>();
	// Index of the line shown; equal to the line count once the dialog is over.
	int current;

	/// <summary>
	/// An empty dialog: no line, no answer, no action.
	/// </summary>
	public Dialog()
	{
	}

	public Dialog(string key)
	{
		this.key = key ?? string.Empty;
	}

	public string GetKey()
	{
		return key;
	}

	/// <summary>
	/// The dialog's action, "" if it has none.
	/// </summary>
	public string GetAction()
	{
		return action;
	}

	public void SetAction(string value)
	{
		action = value ?? string.Empty;
	}

	/// <summary>
	/// Story keys the dialog adds when it ends (answers' keys are not included).
	/// </summary>
	public string[] GetStoryKeys()
	{
		return story.ToArray();
	}

	public void AddStoryKey(string storyKey)
	{
		if (!string.IsNullOrEmpty(storyKey) && !story.Contains(storyKey))
			story.Add(storyKey);
	}

	public int GetLinesCount()
	{
		return lines.Count;
	}

	public DialogLine AddLine(string speaker, string text)
	{
		DialogLine line = new DialogLine();
		line.speaker = speaker ?? string.Empty;
		line.text = text ?? string.Empty;
		lines.Add(line);
		return line;
	}

	/// <summary>
	/// Index of the line shown, from 0; GetLinesCount() once the dialog is over.
	/// </summary>
	public int GetLineIndex()
	{
		return current;
	}

	/// <summary>
	/// The line shown, or null when there is none (empty or finished dialog).
	/// </summary>
	public DialogLine GetLine()
	{
		if (current < 0 || current >= lines.Count)
			return null;
		return lines[current];
	}

	public string GetSpeaker()
	{
		DialogLine line = GetLine();
		return line == null ? string.Empty : line.speaker;
	}

	public string GetText()
	{
		DialogLine line = GetLine();
		return line == null ? string.Empty : line.text;
	}

	/// <summary>
	/// Number of answers of the line shown; 0 when no line is shown.
	/// </summary>
	public int GetAnswersCount()
	{
		DialogLine line = GetLine();
		return line == null ? 0 : line.answers.Count;
	}

	public DialogAnswer GetAnswer(int index)
	{
		DialogLine line = GetLine();
		if (line == null || index < 0 || index >= line.answers.Count)
			return null;
		return line.answers[index];
	}

	public bool IsOver()
	{
		return current >= lines.Count;
	}

	/// <summary>
	/// Moves to the next line. Returns false when there is no next line: the dialog is over.
	/// </summary>
	public bool Next()
	{
		if (current < lines.Count)
			current++;
		return current < lines.Count;
	}

	/// <summary>
	/// A copy back at its first line. Lines are shared: they are never changed once parsed.
	/// </summary>
	public Dialog Copy()
	{
		Dialog copy = new Dialog(key);
		copy.action = action;
		copy.story = new List<string>(story);
		copy.lines = new List<DialogLine>(lines);
		return copy;
	}

	/// <summary>
	/// A fresh copy of the dialog with this key, or null if the key is empty or unknown. The data
	/// is loaded from Resources on the first call.
	/// </summary>
	public static Dialog Get(string dialogKey)
	{
		if (string.IsNullOrEmpty(dialogKey))
			return null;
		if (dialogs == null)
			Load();

		Dialog template;
		if (!dialogs.TryGetValue(dialogKey, out template))
			return null;
		return template.Copy();
	}

	public static bool Exists(string dialogKey)
	{
		if (string.IsNullOrEmpty(dialogKey))
			return false;
		if (dialogs == null)
			Load();
		return dialogs.ContainsKey(dialogKey);
	}

	/// <summary>
	/// Adds the dialogs of this text to the data, after the game's own; a key met again replaces
	/// the earlier dialog.
	/// </summary>
	public static void LoadFromString(string text)
	{
		if (dialogs == null)
			Load();
		foreach (KeyValuePair<string, Dialog> pair in Parse(text))
			dialogs[pair.Key] = pair.Value;
	}

	static void Load()
	{
		TextAsset asset = Resources.Load(DataPath) as TextAsset;
		if (asset == null)
		{
			Debug.Log("Dialog: no dialog data at Resources/" + DataPath);
			dialogs = new Dictionary<string, Dialog>();
			return;
		}
		dialogs = Parse(asset.text);
	}

	/// <summary>
	/// Reads the text form described on the class. Malformed lines are logged and skipped.
	/// </summary>
	public static Dictionary<string, Dialog> Parse(string text)
	{
		Dictionary<string, Dialog> result = new Dictionary<string, Dialog>();
		if (text == null)
			return result;

		Dialog dialog = null;
		DialogLine lastLine = null;
		string[] rows = text.Split('\n');
		for (int i = 0; i < rows.Length; i++)
		{
			string row = rows[i].Trim();
			if (row.Length == 0 || row.StartsWith("#"))
				continue;

			if (row.StartsWith("["))
			{
				string newKey = row.Trim('[', ']', ' ', '\t');
				if (newKey.Length == 0)
				{
					Debug.Log("Dialog data line " + (i + 1) + ": empty dialog key");
					dialog = null;
					continue;
				}
				if (result.ContainsKey(newKey))
					Debug.Log("Dialog data line " + (i + 1) + ": " + newKey + " defined again, the last one is kept");
				dialog = new Dialog(newKey);
				lastLine = null;
				result[newKey] = dialog;
				continue;
			}

			if (dialog == null)
			{
				Debug.Log("Dialog data line " + (i + 1) + ": outside any [dialog]");
				continue;
			}

			if (row.StartsWith(">"))
			{
				if (lastLine == null)
				{
					Debug.Log("Dialog data line " + (i + 1) + ": answer before any line in " + dialog.key);
					continue;
				}
				string body = row.Substring(1);
				DialogAnswer answer = new DialogAnswer();
				int equal = body.IndexOf('=');
				if (equal < 0)
				{
					answer.text = body.Trim();
				}
				else
				{
					answer.text = body.Substring(0, equal).Trim();
					answer.story = body.Substring(equal + 1).Trim();
				}
				lastLine.answers.Add(answer);
				continue;
			}

			if (row.StartsWith("action="))
			{
				dialog.action = row.Substring("action=".Length).Trim();
				continue;
			}

			if (row.StartsWith("story="))
			{
				foreach (string storyKey in row.Substring("story=".Length).Split(','))
					dialog.AddStoryKey(storyKey.Trim());
				continue;
			}

			// A line without a colon is a text with no speaker.
			int colon = row.IndexOf(':');
			if (colon < 0)
				lastLine = dialog.AddLine(string.Empty, row);
			else
				lastLine = dialog.AddLine(row.Substring(0, colon).Trim(), row.Substring(colon + 1).Trim());
		}

		return result;
	}
}
