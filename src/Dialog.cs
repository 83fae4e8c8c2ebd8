using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A dialog: its key, an optional action read by the callback of the player that plays it
/// (e.g. "Move", "EnableBob"), the story key added when it ends, and its lines. A line has a
/// speaker and a text (both localization keys) and may have answers; an answer has a text key
/// and the story key it adds when chosen.
///
/// The data (Resources "Texts/dialogs") is plain text:
///     # comment
///     [tuto01WellDone]            starts the dialog with this key
///     action=Move                 its action (optional)
///     story=tutorial1             story key added at its end (optional)
///     masterJosh: tuto01WellDone_1    a line: speaker key, colon, text key
///     > tutoSelectBo = tutorialBoToDo an answer to the line above: text key = story key
/// </summary>
public class Dialog
{
	internal class DialogAnswer
	{
		public string text;
		public string story;
	}

	internal class DialogLine
	{
		public string speaker;
		public string text;
		public List<DialogAnswer> answers = new List<DialogAnswer>();
	}

	internal string key = string.Empty;
	internal string story = string.Empty;
	string action = string.Empty;
	internal List<DialogLine> lines = new List<DialogLine>();
	// Index of the line shown; equal to the line count once the dialog is over.
	internal int current;

	/// <summary>
	/// The dialog's action, "" if it has none.
	/// </summary>
	public string GetAction()
	{
		return action;
	}

	/// <summary>
	/// Number of answers of the line shown; 0 when no line is shown.
	/// </summary>
	public int GetAnswersCount()
	{
		return current < lines.Count ? lines[current].answers.Count : 0;
	}

	/// <summary>
	/// The dialog with this key, read from the data at its first line, or null if the key is empty
	/// or unknown. Each call reads it anew, so two players (the masterManager's and reno's) never
	/// share a position.
	/// </summary>
	internal static Dialog Get(string dialogKey)
	{
		Dialog dialog = null;
		foreach (string raw in ((TextAsset)Resources.Load("Texts/dialogs")).text.Split('\n'))
		{
			string row = raw.Trim();
			if (row.StartsWith("["))
			{
				if (dialog != null)
					break;
				if (row == "[" + dialogKey + "]")
				{
					dialog = new Dialog();
					dialog.key = dialogKey;
				}
			}
			else if (dialog == null || row.Length == 0 || row.StartsWith("#"))
			{
				continue;
			}
			else if (row.StartsWith(">"))
			{
				string[] parts = row.Substring(1).Split('=');
				DialogAnswer answer = new DialogAnswer();
				answer.text = parts[0].Trim();
				answer.story = parts[1].Trim();
				dialog.lines[dialog.lines.Count - 1].answers.Add(answer);
			}
			else if (row.StartsWith("action="))
			{
				dialog.action = row.Substring("action=".Length);
			}
			else if (row.StartsWith("story="))
			{
				dialog.story = row.Substring("story=".Length);
			}
			else
			{
				string[] parts = row.Split(':');
				DialogLine line = new DialogLine();
				line.speaker = parts[0].Trim();
				line.text = parts[1].Trim();
				dialog.lines.Add(line);
			}
		}
		return dialog;
	}
}
