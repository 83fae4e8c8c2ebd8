/*
 * Checks the notification, hint, zone and map-point texts and that a level load clears all but the
 * mission notice. It then walks the thief guild tutorial. LoadThiefGuild loads the level and
 * returns Utils.GetCurrentLevel, a comma list of the base level and the tutorial step chosen by
 * the story keys. Say clicks through a dialog and asserts that its key is stored in
 * SaveData.dialogs. Last, the title menu is checked to store the chosen language before loading
 * the next scene.
 */
using UnityEngine;
using Xunit;

public class StoryTests
{
	[Fact]
	public void NotesHintZoneAndMapPointShowUntilALevelLoads ()
	{
		World.Level(() => {
			GameObject zone = new GameObject("zone");
			zone.tag = "Zone";
			// The zone sits under a parent named heroHomeGenerated and is scaled by 1000 so the
			// hero is inside it; the screen later shows it as Home.
			zone.transform.parent = new GameObject("heroHomeGenerated").transform;
			zone.transform.localScale = Vector3.one * 1000f;
			World.Box("floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
			GameObject point = World.Box("point", new Vector3(0, 1, 4), new Vector3(2, 2, 2));
			point.collider.isTrigger = true;
			// The key eagleIsland is shown as Eagle Island once the hero walks forward into this
			// trigger at z 4.
			point.AddComponent<MapPoint>().nameKey = "eagleIsland";
			World.Hero(Vector3.zero);
		});
		Engine.Frame();
		NotificationManager.Get().AddNotif("Chest opened");
		NotificationManager.Get().SetHint("Press jump");
		SaveData.hero.EnableMission("theEgg");
		Engine.Run(0.9f);
		// The notification and the mission notice share one recorded line, joined by an escaped
		// newline.
		World.Line("Chest opened\\nNew mission!");
		World.Line("Press jump");
		// The zone name is not shown yet at 0.9 seconds but is shown at 1.1 seconds.
		Assert.DoesNotContain("Home", Engine.Screen());
		Engine.Run(0.2f);
		World.Line("Home");
		Assert.DoesNotContain("Eagle Island", Engine.Screen());
		Engine.SetAxis("Vertical", 1f);
		Engine.Run(3f);
		World.Line("Eagle Island");
		World.Line("New mission!");
		// Loading a level removes the hint, the zone and the map-point names, while "New mission!"
		// stays.
		Application.LoadLevel("testLevel");
		Engine.Run(0.5f);
		World.Line("New mission!");
		foreach (string gone in new[] { "Press jump", "Home", "Eagle Island" })
			Assert.DoesNotContain(gone, Engine.Screen());
		Assert.Empty(Engine.Errors);
	}

	// Reads the dialog shown to its end with Fire1; it must be the one with that key.
	static void Say (string key)
	{
		Assert.Equal(GameManager.InGameState.Dialog, GameManager.GetInGameState());
		Assert.False(SaveData.dialogs.ContainsKey(key));
		// Fire1 alternates between pressed and released each frame, so every dialog line sees a
		// fresh press; the loop stops when the dialog ends or after 10 frames.
		for (int i = 0; i < 10 && GameManager.GetInGameState() == GameManager.InGameState.Dialog; i++) {
			Engine.SetButton("Fire1", i % 2 == 0);
			Engine.Frame();
		}
		Engine.SetButton("Fire1", false);
		Assert.True(SaveData.dialogs.ContainsKey(key));
	}

	static string LoadThiefGuild ()
	{
		Application.LoadLevel("thiefGuild");
		Engine.Run(0.1f);
		return Utils.GetCurrentLevel();
	}

	[Fact]
	public void StoryPicksTheTutorialStepAndPlaysItsSceneOnce ()
	{
		World.Level(() => {});
		// Reno's first speech, once.
		Object reno = Resources.Load("Prefabs/Characters/reno");
		Object.Instantiate(reno);
		Engine.Frame();
		Say("renoInitSpeech");
		// A second instance leaves the game in Play, because the speech does not start again.
		Object.Instantiate(reno);
		Engine.Frame();
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
		Engine.RegisterScene("thiefGuild", () => {
			World.Box("floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40));
			GameObject spawn = new GameObject("spawn");
			spawn.tag = "PlayerSpawn";
			spawn.transform.position = new Vector3(3, 0, 2);
			spawn.transform.parent = new GameObject("thiefGuildGenerated").transform;
		});
		foreach (string step in new[] { "000", "001", "002" }) {
			string level = "thiefGuildTutorial" + step;
			Engine.RegisterScene(level, () => new GameObject(level).AddComponent<TutorialManager>());
		}
		GameObject instructor = new GameObject("instructor");
		instructor.tag = "Instructor";
		instructor.transform.position = new Vector3(3, 0, 6);
		// The instructor is kept across loads, so it survives every LoadThiefGuild call below.
		Object.DontDestroyOnLoad(instructor);

		// With neither hero nor camera, both are made and the camera looks at the hero.
		Object.Destroy(Camera.main.gameObject);
		Assert.Equal("thiefGuild,thiefGuildTutorial000", LoadThiefGuild());
		// The new hero is placed exactly at the PlayerSpawn position (3, 0, 2).
		Assert.True(GameObject.FindGameObjectWithTag("Player").transform.position == new Vector3(3, 0, 2));
		// The camera points, within 1 degree, at the hero's position raised by 1.2.
		Assert.Equal(0f, Vector3.Angle(Camera.main.transform.forward, new Vector3(3, 1.2f, 2) - Camera.main.transform.position), 1);
		Assert.Empty(Engine.Errors);
		Animation cutScene = CutSceneManager.Get().animation;
		Assert.True(cutScene.IsPlaying("scene000"));
		// Reloading step 000 does not replay the cut scene, so its play count stays 1.
		Assert.Equal("thiefGuild,thiefGuildTutorial000", LoadThiefGuild());
		Assert.Equal(1, cutScene.playCount);

		// The tutorial0 story key moves the chosen step to 001.
		SaveData.story["tutorial0"] = "";
		Assert.Equal("thiefGuild,thiefGuildTutorial001", LoadThiefGuild());
		Say("tuto010");
		LoadThiefGuild();
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());

		// The second step: run to the instructor.
		SaveData.story["tutorial1"] = "";
		Assert.Equal("thiefGuild,thiefGuildTutorial002", LoadThiefGuild());
		Say("tuto020");
		// Holding forward for at most 100 frames, the hero runs until the next dialog starts and
		// stops between 1.3 and 1.5 units from the instructor.
		Engine.SetAxis("Vertical", 1f);
		for (int i = 0; i < 100 && GameManager.GetInGameState() == GameManager.InGameState.Play; i++)
			Engine.Frame();
		Assert.InRange(Vector3.Distance(GameObject.FindGameObjectWithTag("Player").transform.position, instructor.transform.position), 1.3f, 1.5f);
		Say("tuto02WellDone");
		Assert.True(SaveData.story.ContainsKey("tutorial2"));

		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TitleMenuStoresTheLanguageAndLoadsTheNextLevel ()
	{
		World.Reset();
		Engine.RegisterScene("title", () => new GameObject("title").AddComponent<TitleMenuManager>().skin = (GUISkin)Resources.Load("GUISkins/basicTheme"));
		Engine.RegisterScene("next", () => {});
		Engine.Start("title");
		foreach (string play in new[] { "Play (EN)", "Jouer (FR)" }) {
			Engine.Frame();
			World.Click(play);
			Assert.Equal("next", Application.loadedLevelName);
			// The default of -1 makes a missing key fail the check; "Play (EN)" stores 1 and
			// "Jouer (FR)" stores 0.
			Assert.Equal(play == "Play (EN)" ? 1 : 0, PlayerPrefs.GetInt("Language", -1));
			Application.LoadLevel("title");
			Engine.Frame();
		}
		Engine.Frame();
		World.Click("Quit");
		Assert.True(Engine.QuitRequested);
		Assert.Empty(Engine.Errors);
	}
}
