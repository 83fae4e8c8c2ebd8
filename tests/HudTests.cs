/*
 * Checks what the HUD, the weapon wheel and the link menu draw by reading Engine.Screen() line by
 * line, each line being a widget kind, a rectangle and a texture name. Shown picks the lines for a
 * widget kind and texture, and Count counts them. ClickTexture parses the first match's rectangle,
 * clicks its centre and runs a frame so the click is handled. Levels come from ActionTests.Level
 * and ActionTests.Trigger, and presses from ActionTests.Press.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The HUD, the weapon wheel and the link menu around a hero.</summary>
public class HudTests
{
	// The widgets drawing the texture, e.g. "Button bo".
	static string[] Shown (string widget)
	{
		// "Button bo" splits into kind "Button" and texture "bo". A line matches when it starts
		// with the kind and ends with ") bo", where the texture follows the rectangle's closing
		// parenthesis.
		string[] w = widget.Split(' ');
		// Throws IndexOutOfRangeException if the argument has no space.
		return Engine.Screen().Split('\n').Where(l => l.StartsWith(w[0]) && l.EndsWith(") " + w[1])).ToArray();
	}

	static int Count (string widget) { return Shown(widget).Length; }

	static void ClickTexture (string widget, int button)
	{
		// Throws if nothing matches, since the first match is taken.
		string line = Shown(widget)[0];
		// Parses the text between the parentheses, e.g. "10, 20, 64, 64", into x, y, width and
		// height.
		float[] r = line.Substring(line.IndexOf('(') + 1, line.IndexOf(')') - line.IndexOf('(') - 1).Split(',').Select(float.Parse).ToArray();
		// For that rectangle the click lands at its centre, (42, 52).
		Engine.Click(r[0] + r[2] / 2, r[1] + r[3] / 2, button);
		Engine.Frame();
	}

	[Fact]
	public void HudShowsLifeItemsActionMoneyAndTime ()
	{
		// The save point is 10 m along x, away from the hero, so no action is shown at first.
		ActionTests.Level(() => ActionTests.Trigger("savePoint", "SavePoint", new Vector3(10, 0, 0), null));
		SaveData.hero.life = 3;
		SaveData.controls.primary = ItemName.Bo;
		SaveData.controls.secondary = ItemName.Arrow;
		SaveData.hero.money = 5;
		// 3725 s is 1 h 2 min 5 s, shown as "1:02:05".
		SaveData.playedTime = 3725f;
		Engine.Run(0.1f);
		Assert.Equal(3, Count("Texture life"));
		Assert.Equal(2, Count("Texture barBackground"));
		Assert.Equal(1, Count("Texture bo"));
		Assert.Equal(1, Count("Texture arrow"));
		World.Line("10");
		World.Line("1:02:05");
		// The money shows 2 at first and reaches 5 only after another 0.1 s.
		World.Line("2");
		Engine.Run(0.1f);
		World.Line("5");

		ActionTests.GoTo(10, 0);
		// At the save point the bo texture is gone and "Save" is shown; language 0 turns it into
		// "Sauvegarder" on the next frame.
		Assert.Equal(0, Count("Texture bo"));
		World.Line("Save");
		PlayerPrefs.SetInt("Language", 0);
		Engine.Frame();
		World.Line("Sauvegarder");

		GameManager.SetCutSceneInGameState();
		Engine.Frame();
		// During a cut scene no life textures are drawn.
		Assert.Equal(0, Count("Texture life"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WeaponWheelSetsEachSlotByMouseButton ()
	{
		ActionTests.Level(() => {});
		SaveData.hero.EnableItem(ItemName.Bo);
		SaveData.hero.EnableItem(ItemName.Arrow);
		ActionTests.Press("Fire4");
		Assert.Equal(GameManager.InGameState.WeaponMenu, GameManager.GetInGameState());
		Assert.Equal(1, Count("Button bo"));
		Assert.Equal(1, Count("Button arrow"));
		// Eight slots: the two enabled items and six empty ones drawn as "null".
		Assert.Equal(6, Count("Button null"));
		World.Line("Primary item");
		World.Line("10");

		// Mouse button 0, 1 or 2 sets the primary, secondary or tertiary slot, and each click
		// returns the game to Play.
		ClickTexture("Button bo", 0);
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
		Assert.Equal(ItemName.Bo, SaveData.controls.primary);
		ActionTests.Press("Fire4");
		ClickTexture("Button arrow", 1);
		Assert.Equal(ItemName.Arrow, SaveData.controls.secondary);
		ActionTests.Press("Fire4");
		ClickTexture("Button arrow", 2);
		Assert.Equal(ItemName.Arrow, SaveData.controls.tertiary);
		Assert.Equal(ItemName.Bo, SaveData.controls.primary);
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LinkMenuShowsMissionsInventoryAndMaps ()
	{
		ActionTests.Level(() => {
			ActionTests.Trigger("savePoint", "SavePoint", new Vector3(5, 0, -5), null);
			ActionTests.Trigger("npc", "NPC", new Vector3(5, 0, 5), new GameObject("npc"));
			GameObject home = new GameObject("heroHomeGenerated");
			ActionTests.Child(home, "point").AddComponent<MapPoint>().nameKey = "heroHome";
			home.transform.Find("point").tag = "MapPoint";
			home.transform.position = new Vector3(-5, 0, 5);
		});
		SaveData.hero.EnableMission("theEgg");
		SaveData.hero.EnableMission("thePirateWarehouse");
		SaveData.hero.missions[1].done = true;
		SaveData.inventory["link"] = "";
		SaveData.inventory["egg"] = "";
		SaveData.story["heroHomeMap"] = "found";
		ActionTests.Press("Fire5");
		// Without the "linkFound" story key, Fire5 leaves the game in Play; once the key is set,
		// it opens LinkMenu.
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
		SaveData.story["linkFound"] = "";
		ActionTests.Press("Fire5");
		Assert.Equal(GameManager.InGameState.LinkMenu, GameManager.GetInGameState());
		Assert.DoesNotContain("From:", Engine.Screen());
		World.Click("The pirate warehouse");
		Engine.Frame();
		// Only the clicked mission, the second one enabled, becomes read.
		Assert.True(SaveData.hero.missions[1].read && !SaveData.hero.missions[0].read);
		Assert.StartsWith("Toggle on", World.Line("The pirate warehouse"));
		Assert.Equal(1, Count("Texture valid"));
		World.Line("From: Terry");
		World.Line("Reward: 100");

		World.Click("Inventory");
		Assert.Equal(1, Count("Button link"));
		ClickTexture("Button egg", 0);
		Assert.Contains("Griffon egg\\n\\nA big egg", Engine.Screen());

		World.Click("Maps");
		Engine.Frame();
		foreach (string marker in new[] { "unnamed", "mapAvatar", "mapNPC", "mapPoint", "mapAction" })
			Assert.Equal(1, Count("Texture " + marker));
		World.Line("Home");
		Camera map = HUDManager.Get().GetComponent<MapCamera>().GetCamera();
		Vector3 at = map.transform.position;
		// With button 0 held and Mouse X at 10 for one frame, the map camera moves over 1 m toward
		// −x.
		Engine.SetMousePosition(640, 360);
		Engine.SetMouseButton(0, true);
		Engine.SetAxis("Mouse X", 10);
		Engine.Frame();
		Engine.SetAxis("Mouse X", 0);
		Engine.SetMouseButton(0, false);
		Assert.True(map.transform.position.x < at.x - 1f, "drag pans");
		// A positive wheel value brings the orthographic size below 12.
		Engine.SetAxis("Mouse ScrollWheel", 0.5f);
		Engine.Frame();
		Engine.SetAxis("Mouse ScrollWheel", 0);
		Assert.True(map.orthographicSize < 12f, "wheel zooms");

		// Escape closes the menu to Play and keeps the game state at Game; Fire5 then opens the
		// menu and closes it again.
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
		Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
		ActionTests.Press("Fire5");
		Assert.Equal(GameManager.InGameState.LinkMenu, GameManager.GetInGameState());
		ActionTests.Press("Fire5");
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
		Assert.Empty(Engine.Errors);
	}
}
