/*
 * Covers saving and loading. A save point opens the save menu, and slots are written as .sav files
 * in the working directory and listed by level name and played time. Loading from either menu
 * restores SaveData and the hero's position, and debug keys change the hero's state. Play builds a
 * small level and waits out the fade-in, and Press holds a key for a single frame. World.Reset
 * deletes every .sav file first, so no slot survives from an earlier test.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
	// A test level with a floor, a save point around (0, 1, 0) and the hero standing in it, once
	// the first fade-in (during which the hero ignores input) is over.
	static MainCharacterControl Play ()
	{
		World.Level(() => {
			World.Box("floor", new Vector3(0f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
			GameObject point = World.Box("savePoint", new Vector3(0f, 1f, 0f), new Vector3(3f, 2f, 3f));
			point.tag = "SavePoint";
			// As a trigger, the 2-high box surrounds the hero standing at y 0.1 instead of
			// colliding with it.
			point.GetComponent<BoxCollider>().isTrigger = true;
			World.Hero(new Vector3(0f, 0.1f, 0f));
		});
		Engine.Run(5f);
		return GameObject.FindGameObjectWithTag("Player").GetComponent<MainCharacterControl>();
	}

	static void Press (KeyCode key)
	{
		Engine.PressKey(key);
		Engine.Frame();
	}

	[Fact]
	public void PlayStartsAClearedGameInTheThiefGuild ()
	{
		World.StartGame(1);
		Engine.Run(1f);
		SaveData.hero.money = 9;
		SaveData.story["linkFound"] = "";
		World.Click("Play");
		Engine.Run(2f);
		Assert.Equal(GameManager.GameState.Loading, GameManager.GetGameState());
		// Two seconds after the click, the game is still loading and the fade has not reached
		// full.
		Assert.True(FadeScreenManager.Get().GetFactor() < 1f);
		Engine.Run(3f);
		Assert.Equal("thiefGuild", Application.loadedLevelName);
		Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
		Assert.Equal(0, SaveData.hero.money);
		Assert.False(SaveData.story.ContainsKey("linkFound"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SavePointOpensTheSaveMenuAndWritesASlot ()
	{
		Play();
		// Pressing and then releasing Fire1 while inside the save point opens the save menu.
		Engine.SetButton("Fire1", true);
		Engine.Frame();
		Engine.SetButton("Fire1", false);
		Engine.Frame();
		Assert.Equal(GameManager.GameState.Menu, GameManager.GetGameState());
		// Splitting on the quoted label gives one more piece than there are matches, so Length - 1
		// counts the empty slots: 5 before saving and 4 after.
		Assert.Equal(5, Engine.Screen().Split("\"Empty slot\"").Length - 1);
		// The first empty slot is slot0. Play ran 5 seconds, which the slot label shows as
		// 0:00:05.
		World.Open("Empty slot");
		Assert.True(File.Exists("slot0.sav"));
		// The place is the level's name, a key with no text here: the key itself is shown.
		Assert.StartsWith("Button", World.Line("testLevel 0:00:05"));
		Assert.Equal(4, Engine.Screen().Split("\"Empty slot\"").Length - 1);
		World.Click("Back");
		Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LoadFromTheMainMenuRestoresTheSlot ()
	{
		Transform hero = Play().transform;
		hero.position = new Vector3(3f, 0f, 2f);
		SaveData.hero.money = 42;
		SaveData.playedTime = 65f;
		SaveData.hero.life = 2f;
		SaveData.hero.EnableItem(ItemName.Bo);
		SaveData.story.Add("linkFound", "");
		SaveLoadManager.Get().Save("slot1.sav");

		// After Clear, the values asserted below can only come from the slot file; the 6 seconds
		// let the title menu finish loading.
		SaveData.Clear();
		SaveLoadManager.Get().LoadLevel("titleMenu");
		Engine.Run(6f);
		World.Open("Load");
		World.Click("testLevel 0:01:05");
		Engine.Run(2f);
		Assert.Equal(GameManager.GameState.Loading, GameManager.GetGameState());
		Engine.Run(8f);
		Assert.Equal("testLevel", Application.loadedLevelName);
		Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
		Assert.Equal(42, SaveData.hero.money);
		Assert.Equal(2f, SaveData.hero.life);
		Assert.True(SaveData.hero.items[(int)ItemName.Bo].enabled);
		Assert.True(SaveData.story.ContainsKey("linkFound"));
		hero = GameObject.FindGameObjectWithTag("Player").transform;
		// The 0.2 tolerance allows the restored hero to settle onto the floor.
		Assert.True(Vector3.Distance(new Vector3(3f, 0f, 2f), hero.position) < 0.2f);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LoadFromTheInGameMenuOverAPausedDialogRunsTimeAgain ()
	{
		Play();
		SaveData.playedTime = 65f;
		SaveLoadManager.Get().Save("slot1.sav");
		// Escape is pressed while a dialog is playing; the test checks that loading through the
		// menu still ends with a time scale of 1.
		MasterManager.GetDialogPlayer().Play("tutoBo", true);
		Engine.Frame();
		Press(KeyCode.Escape);
		World.Open("Load");
		World.Click("testLevel 0:01:05");
		Engine.Run(10f);
		Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DebugKeys ()
	{
		Play();
		// F2 writes slot0, and F3 loads it back, so the money set to 5 after the save returns to
		// the saved 0.
		Press(KeyCode.F2);
		Assert.True(File.Exists("slot0.sav"));
		SaveData.hero.money = 5;
		Press(KeyCode.F3);
		Engine.Run(10f);
		Assert.Equal(0, SaveData.hero.money);

		// F5 turns on god mode, raising life and climb force to the values below and drawing a
		// "God mode" notice on the next frame.
		Press(KeyCode.F5);
		Assert.Equal(100f, SaveData.hero.life);
		Assert.Equal(100f, SaveData.hero.lifeMax);
		Assert.Equal(10000f, SaveData.hero.climbForce);
		Assert.Equal(10000f, SaveData.hero.climbForceMax);
		Engine.Frame();
		Assert.Contains("God mode", Engine.Screen());

		// F6 enables every listed item, swimming and the link story and inventory entries, and
		// gives 200 arrows.
		Press(KeyCode.F6);
		foreach (ItemName i in new[] { ItemName.Bo, ItemName.Arrow, ItemName.Stones, ItemName.Grapple })
			Assert.True(SaveData.hero.items[(int)i].enabled);
		Assert.Equal(200, SaveData.hero.items[(int)ItemName.Arrow].ammo);
		Assert.Equal(ItemName.Bo, SaveData.controls.primary);
		Assert.True(SaveData.hero.swimEnabled);
		Assert.True(SaveData.story.ContainsKey("linkFound") && SaveData.inventory.ContainsKey("link"));

		Press(KeyCode.F1);
		Assert.Contains(Application.requests, r => r.StartsWith("CaptureScreenshot"));
		// After P and half a second, the game is still in the Game state.
		Press(KeyCode.P);
		Engine.Run(0.5f);
		Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
		Assert.Empty(Engine.Errors);
	}

	// Also Load from the in-game menu: an unreadable slot is listed empty and ignored on click.
	[Fact]
	public void AMissingOrUnreadableSlotReadsAsEmptyAndKeepsTheGame ()
	{
		Play();
		SaveData.hero.money = 7;
		// Slot 0 holds text that cannot be read as a save, so all 5 slots are listed as empty.
		File.WriteAllText("slot0.sav", "not a save");
		Press(KeyCode.Escape);
		World.Open("Load");
		Assert.Equal(5, Engine.Screen().Split("\"Empty slot\"").Length - 1);
		// Clicking the unreadable slot is ignored: the menu stays on Load and the money is
		// unchanged.
		World.Click("Empty slot");
		Engine.Run(1f);
		Assert.Equal(MenuManager.MenuState.Load, MenuManager.Get().GetState());
		Assert.Equal(7, SaveData.hero.money);
		// A missing slot makes LoadSaveDataOnly return false and leaves SaveLoadManager.data as
		// the same object.
		SaveData before = SaveLoadManager.data;
		Assert.False(SaveLoadManager.Get().LoadSaveDataOnly("slot4.sav"));
		Assert.Same(before, SaveLoadManager.data);
		Assert.Empty(Engine.Errors);
	}
}
