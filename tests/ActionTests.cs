/*
 * Walks the hero through a built test level and checks what each trigger and pickup does to the
 * screen, the game state and the save data. Level builds a floor and the hero, runs the caller's
 * setup, then waits out the opening fade. GoTo places the hero and runs a tenth of a second so the
 * triggers there are met, and Act adds a Fire press. The shared static hero is only set by Level,
 * so GoTo and Act need it to have run first.
 */
using UnityEngine;
using Xunit;

/// <summary>The hero's contextual actions, and the pickups and triggers he walks into.</summary>
public class ActionTests
{
	internal static GameObject hero;

	// A 2 m trigger box of the tag, standing on the floor at at, with a mesh child.
	internal static GameObject Trigger (string name, string tag, Vector3 at, GameObject parent)
	{
		// The box's centre is lifted one metre and it is 2 m tall, so its bottom sits at at.y;
		// with at.y = 0 that is the floor's top face.
		GameObject t = World.Box(name, at + Vector3.up, new Vector3(2, 2, 2));
		t.tag = tag;
		t.collider.isTrigger = true;
		// A null parent leaves the box at the scene root. The panel is hung under its sign and the
		// switch under its gate.
		if (parent)
			t.transform.parent = parent.transform;
		// The child sits at the box's centre. The tests read paths such as "door/mesh" to see
		// whether a door has slid.
		Child(t, "mesh").AddComponent<MeshRenderer>();
		return t;
	}

	internal static GameObject Child (GameObject g, string name)
	{
		GameObject c = new GameObject(name);
		c.transform.parent = g.transform;
		c.transform.localPosition = Vector3.zero;
		return c;
	}

	internal static void Press (string button)
	{
		World.Press(button);
		// The 0.2 s gives the game time to act on the press before the next assert reads the
		// screen or state.
		Engine.Run(0.2f);
	}

	static void Fire () { Press("Fire1"); }

	// Sets the hero down at x, z as the game moves him, and lets the triggers there be met.
	internal static void GoTo (float x, float z)
	{
		hero.GetComponent<MainCharacterControl>().SetPosition(new Vector3(x, 0, z));
		Engine.Run(0.1f);
	}

	static void Act (float x, float z)
	{
		GoTo(x, z);
		Fire();
	}

	// A test level with a floor and the hero at the origin, run past the opening fade (the hero
	// ignores input until it ends).
	internal static void Level (System.Action build)
	{
		World.Level(() => {
			World.Box("floor", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 40));
			hero = World.Hero(Vector3.zero);
			build();
		});
		Engine.Run(4.5f);
	}

	// How far the door's mesh has slid along x two seconds later.
	static float Slid (string mesh, Vector3 from)
	{
		// Two seconds is enough for an opened door to pass 1.5 m. A shut one stays under 0.1 m.
		Engine.Run(2f);
		return GameObject.Find(mesh).transform.position.x - from.x;
	}

	[Fact]
	public void EachContextualActionDoesItsJob ()
	{
		Level(() => {
			SaveData.story["renoInitSpeech"] = "";
			Trigger("savePoint", "SavePoint", new Vector3(10, 0, 0), null);
			// Reno stands at z = 1, one metre past the hero's line, under a heroHomeGenerated
			// parent.
			GameObject reno = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/reno"), new Vector3(20, 0, 1), Quaternion.identity);
			reno.transform.parent = new GameObject("heroHomeGenerated").transform;
			GameObject sign = new GameObject("sign");
			sign.AddComponent<Text>().textName = "constructionPanel";
			Trigger("panel", "Text", new Vector3(30, 0, 0), sign);
			Trigger("door", "Door", new Vector3(40, 0, 0), null).AddComponent<Door>();
			GameObject gate = Trigger("gate", "Door", new Vector3(50, 0, 0), null);
			gate.AddComponent<Door>();
			Trigger("switch", "Switch", new Vector3(50, 0, 10), gate).AddComponent<Switch>().key = "captainKey";
			GameObject chest = Trigger("chest", "Chest", new Vector3(60, 0, 0), null);
			chest.AddComponent<Chest>().loot = "magnetite";
			Child(chest, "lid").AddComponent<Animation>();
		});

		Act(20, 0);
		Assert.Contains("Ready to take off?", Engine.Screen());
		Engine.Run(1f);
		// The hero stands at z = 0 below reno's z = 1, so facing him means the parent's forward
		// points almost straight along -z.
		Assert.True(GameObject.FindGameObjectWithTag("NPC").transform.parent.forward.z < -0.9f, "reno turns to the hero");
		Fire();

		Act(30, 0);
		Assert.Contains("Under construction", Engine.Screen());
		Fire();

		Vector3 door = GameObject.Find("door/mesh").transform.position;
		Act(40, 0);
		Assert.True(Slid("door/mesh", door) > 1.5f);

		// The gate has a switch: it stays closed until the switch is used with its key found.
		Vector3 gate = GameObject.Find("gate/mesh").transform.position;
		Act(50, 0);
		Assert.Contains("There must be a switch", Engine.Screen());
		Fire();
		Act(50, 10);
		Assert.Contains("needs a key", Engine.Screen());
		Fire();
		// Without captainKeyFound the switch does not open the gate. Setting the story key and
		// firing again does.
		Assert.True(Slid("gate/mesh", gate) < 0.1f);
		SaveData.story["captainKeyFound"] = "found";
		Fire();
		Assert.True(Slid("gate/mesh", gate) > 1.5f);

		Act(60, 0);
		// The wait runs before the coin from the magnetite loot is counted, which makes money
		// exactly 1.
		Engine.Run(1.5f);
		Assert.Equal(1, SaveData.hero.money);
		Assert.Contains("worth a coin", Engine.Screen());
		Fire();
		// Reloading the level checks that the chest stays opened.
		Application.LoadLevel("testLevel");
		Engine.Run(0.5f);
		Assert.True(GameObject.Find("chest").GetComponent<Chest>().IsOpened());

		// The save point at x = 10 switches the game to the menu, in its Save state.
		Act(10, 0);
		Assert.Equal(GameManager.GameState.Menu, GameManager.GetGameState());
		Assert.Equal(MenuManager.MenuState.Save, MenuManager.Get().GetState());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PickupsAndTriggersDoTheirJob ()
	{
		Level(() => {
			GameObject home = new GameObject("heroHomeGenerated");
			GameObject frames = Child(home, "heroHome");
			Child(frames, "frame_reno").transform.position = new Vector3(0, 0, 8);
			Child(frames, "frame_aeronef");
			// Item i stands at x = 10 + 10·i: magnetite at 10 and 20, apple at 30, map at 40, link
			// at 50 and the egg item at 60.
			string[] items = { "magnetite", "magnetite", "apple", "map", "link", "griffonEgg" };
			for (int i = 0; i < items.Length; i++)
				Trigger("item" + i, "Untagged", new Vector3(10 + 10 * i, 0, 0), home).AddComponent<PickableItem>().nameItem = items[i];
			Trigger("egg", "Untagged", new Vector3(70, 0, 0), null).AddComponent<GriffonEgg>();
			Trigger("launcher", "Untagged", new Vector3(80, 0, 0), null).AddComponent<MissionLauncher>().missionKey = "theEgg";
			Trigger("modifier", "Untagged", new Vector3(90, 0, 0), null).AddComponent<StoryModifier>().key = "bridgeSeen";
			Trigger("safeZone", "Untagged", new Vector3(0, -3, 30), null).AddComponent<SafeZone>();
			GameObject goal = World.Box("goal", new Vector3(-50, -0.5f, 30), new Vector3(4, 1, 4));
			goal.tag = "Goal";
			goal.AddComponent<Goal>();
		});

		GoTo(10, 0);
		Assert.Contains("Magnetite +1", Engine.Screen());
		Assert.Contains("worth a coin", Engine.Screen());
		Fire();
		// The second one plays no dialog; its mesh hops over the hero and goes.
		GoTo(20, 0);
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
		// The second magnetite spawns takenItem(Clone) carrying the item's mesh. It rises above 2
		// m and is destroyed within 0.6 s.
		Transform taken = GameObject.Find("takenItem(Clone)").transform;
		Assert.Equal("mesh", taken.GetChild(0).name);
		Assert.True(taken.position.y > 2f);
		Engine.Run(0.6f);
		Assert.True(taken == null);
		Assert.Equal(2, SaveData.hero.money);
		// Life is set to 3 so the apple's +1 shows as exactly 4.
		SaveData.hero.life = 3;
		GoTo(30, 0);
		Fire();
		Assert.Equal(4f, SaveData.hero.life);
		GoTo(40, 0);
		Fire();
		Assert.True(SaveData.story.ContainsKey("heroHomeMap"));
		// The link brings reno and his airship; his first speech shows once the link's dialog ends.
		GoTo(50, 0);
		Assert.Contains("A link!", Engine.Screen());
		Assert.DoesNotContain("There you are, kid!", Engine.Screen());
		Fire();
		Fire();
		Assert.Contains("There you are, kid!", Engine.Screen());
		Assert.Equal(GameManager.InGameState.Dialog, GameManager.GetInGameState());
		for (int i = 0; i < 3; i++)
			Fire();
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
		Transform reno = GameObject.FindGameObjectWithTag("NPC").transform.parent;
		Assert.Equal("heroHomeGenerated", reno.parent.name);
		// Reno is moved to frame_reno's position, (0, 0, 8).
		Assert.Equal(new Vector3(0, 0, 8), reno.position);
		Assert.NotNull(GameObject.Find("heroHomeGenerated/aeronef(Clone)"));
		Assert.True(SaveData.inventory.ContainsKey("link") && SaveData.story.ContainsKey("linkFound"));
		GoTo(60, 0);
		Fire();
		Assert.True(SaveData.inventory.ContainsKey("egg"));
		GoTo(70, 0);
		Assert.Contains("You found the griffon egg!", Engine.Screen());
		Assert.True(SaveData.story.ContainsKey("griffonEgg"));
		GoTo(80, 0);
		Assert.True(SaveData.hero.missions[0].enabled);
		Assert.Null(GameObject.Find("launcher"));
		Assert.Contains("New mission!", Engine.Screen());
		GoTo(90, 0);
		Assert.True(SaveData.story.ContainsKey("bridgeSeen"));

		// A safe zone over the void puts the hero back where he last stood.
		GoTo(95, 0);
		Engine.Run(1.5f);
		hero.GetComponent<MainCharacterControl>().SetPosition(new Vector3(0, -2, 30));
		Engine.Run(5f);
		Assert.True(Vector3.Distance(hero.transform.position, new Vector3(95, 0, 0)) < 0.5f, "backed up to " + hero.transform.position);
		// The goal box's top face is at y = 0, so 0.2 puts the hero just above it.
		hero.GetComponent<MainCharacterControl>().SetPosition(new Vector3(-50, 0.2f, 30));
		Engine.Run(0.5f);
		Assert.True(GameObject.Find("goal").GetComponent<Goal>().IsReached());

		// After the reload, taken pickups (item0, egg) stay gone, while the story modifier is
		// still there.
		Application.LoadLevel("testLevel");
		Engine.Run(0.1f);
		Assert.Null(GameObject.Find("heroHomeGenerated/item0"));
		Assert.Null(GameObject.Find("egg"));
		Assert.NotNull(GameObject.Find("modifier"));
		Assert.Empty(Engine.Errors);
	}
}
