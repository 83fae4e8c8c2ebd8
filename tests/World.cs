using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is global: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, and finds widgets on the recorded screen.</summary>
static class World
{
	public static void Reset ()
	{
		Engine.Reset();
		Engine.Quiet = true;
		foreach (string f in Directory.GetFiles(".", "*.sav"))
			File.Delete(f);
		Random.seed = 1;
	}

	public static void StartGame (int language)
	{
		Reset();
		PlayerPrefs.SetInt("Language", language);
		Program.RegisterScenes();
		Engine.Start("titleMenu");
	}

	/// <summary>
	/// A level of the test's own: the master manager (and so every manager) and what build makes,
	/// loaded as the first level, in English.
	/// </summary>
	public static void Level (System.Action build)
	{
		Reset();
		PlayerPrefs.SetInt("Language", 1);
		SaveData.Clear();
		Engine.RegisterScene("titleMenu", () => MasterManager.Get());
		Engine.RegisterScene("testLevel", () => {
			MasterManager.Get();
			build();
		});
		Engine.Start("testLevel");
	}

	/// <summary>Holds the button for one frame, then lets one frame pass released.</summary>
	public static void Press (string button)
	{
		Engine.SetButton(button, true);
		Engine.Frame();
		Engine.SetButton(button, false);
		Engine.Frame();
	}

	public static GameObject Box (string name, Vector3 center, Vector3 size)
	{
		GameObject box = new GameObject(name);
		box.transform.position = center;
		box.AddComponent<BoxCollider>().size = size;
		return box;
	}

	public static GameObject Hero (Vector3 at)
	{
		return (GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/Hero/heroRoot"), at, Quaternion.identity);
	}

	/// <summary>The first line of the screen that shows the text.</summary>
	public static string Line (string text)
	{
		foreach (string line in Engine.Screen().Split('\n'))
			if (line.Contains("\"" + text + "\""))
				return line;
		throw new Xunit.Sdk.XunitException("\"" + text + "\" is not on the screen:\n" + Engine.Screen());
	}

	/// <summary>The centre of the widget that shows the text.</summary>
	public static Vector2 Find (string text)
	{
		string line = Line(text);
		string[] r = line.Substring(line.IndexOf('(') + 1, line.IndexOf(')') - line.IndexOf('(') - 1).Split(',');
		return new Vector2(float.Parse(r[0]) + float.Parse(r[2]) / 2f, float.Parse(r[1]) + float.Parse(r[3]) / 2f);
	}

	public static void Click (string text) { Click(text, 0); }

	/// <summary>Clicks, then runs the frame where what the click opened is drawn.</summary>
	public static void Open (string text)
	{
		Click(text);
		Engine.Frame();
	}

	public static void Click (string text, int button)
	{
		Vector2 p = Find(text);
		Engine.Click(p.x, p.y, button);
		Engine.Frame();
	}
}
