using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The host's part of the game: the levels in build order and a loop that runs frames from commands
/// read on standard input. Scenes are not rebuilt; only what the menus need is put in them.
/// </summary>
public static class Program
{
	public static void RegisterScenes ()
	{
		// The engine loads scene 0; its master manager creates every other manager.
		Engine.RegisterScene("titleMenu", () => MasterManager.Get());
		Engine.RegisterScene("thiefGuild", () => {});
		Engine.RegisterScene("credits", () => {
			CreditsManager credits = new GameObject("creditsManager").AddComponent<CreditsManager>();
			credits.text = (TextAsset)Resources.Load("Texts/credits");
			credits.skin = new GUISkin();
		});
		Engine.RegisterScene("heroHome", () => {});
		Engine.RegisterScene("eagleIsland", () => {});
	}

	public static void Main ()
	{
		RegisterScenes();
		Engine.Start("titleMenu");
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			string rest = string.Join(" ", words, 1, words.Length - 1);
			switch (words[0]) {
			case "run": Engine.Run(Number(words[1])); break;
			case "press": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest)); Engine.Frame(); break;
			case "hold": Engine.SetButton(rest, true); break;
			case "release": Engine.SetButton(rest, false); break;
			case "axis": Engine.SetAxis(string.Join(" ", words, 1, words.Length - 2), Number(words[words.Length - 1])); break;
			case "click":
				Engine.Click(Number(words[1]), Number(words[2]), words.Length > 3 ? int.Parse(words[3]) : 0);
				Engine.Frame();
				break;
			case "screen": Console.WriteLine(Engine.Screen()); break;
			case "quit": return;
			default: Console.WriteLine("commands: run SECONDS, press KEY, hold BUTTON, release BUTTON, axis NAME VALUE, click X Y [BUTTON], screen, quit"); break;
			}
		}
	}

	static float Number (string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
