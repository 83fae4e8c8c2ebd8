/*
 * Drives the title and in-game menus through World's helpers and checks the recorded screen after
 * each step: the labels in both languages, the credits scroll and return, the feedback and quit
 * requests, and the Escape menu with its time scale. Each test begins with World.StartGame or
 * World.Level, which reset the engine and delete saved slots, so no test depends on another. Most
 * tests end by asserting that the engine logged no errors.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void StartShowsTheMainMenuAndTheNotice ()
	{
		World.StartGame(1);
		Engine.Run(1f);
		string screen = Engine.Screen();
		// World.Line throws when the quoted label is absent, so this loop also proves that each
		// button is drawn; StartsWith then checks the widget kind that begins the recorded line.
		foreach (string label in new[] { "Play", "Load", "Options", "Credits", "Give feedback", "Quit" })
			Assert.StartsWith("Button", World.Line(label));
		Assert.Contains("development", screen);
		Assert.Equal(GameManager.GameState.Menu, GameManager.GetGameState());
		Assert.NotNull(GameObject.FindGameObjectWithTag("HUDManager"));
		Assert.NotNull(Camera.main);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OptionsSwitchTheLanguageOfEveryLabel ()
	{
		World.StartGame(0);
		Engine.Run(1f);
		World.Open("Options");
		// A toggle line begins with its state, so "Toggle off" means English is not yet selected.
		Assert.StartsWith("Toggle off", World.Line("Anglais"));
		World.Open("Anglais");
		Assert.Equal(1, PlayerPrefs.GetInt("Language"));
		Assert.StartsWith("Toggle on", World.Line("English"));
		// This only checks that "Back" is drawn in English after the switch; nothing is clicked
		// here.
		World.Line("Back");
		World.Open("French");
		Assert.Equal(0, PlayerPrefs.GetInt("Language"));
		Assert.StartsWith("Toggle on", World.Line("Français"));
		World.Open("Retour");
		Assert.StartsWith("Button", World.Line("Jouer"));
		Assert.Contains("Jeu en cours de développement", Engine.Screen());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CreditsScrollThenTheMainMenuComesBack ()
	{
		World.StartGame(1);
		Engine.Run(1f);
		World.Click("Credits");
		Engine.Run(5f);
		Assert.Equal("credits", Application.loadedLevelName);
		float y = World.Find("Programming").y;
		World.Line("Gameplay and tools team");
		// The raw text key must not appear; only its translation is drawn.
		Assert.DoesNotContain("creditsProgramming", Engine.Screen());
		Engine.Run(1f);
		// GUI y grows downward, so a smaller y after one more second means the heading has
		// scrolled up.
		Assert.True(World.Find("Programming").y < y);
		// After about 31 seconds in all, the credits have ended and the title menu is loaded
		// again.
		Engine.Run(25f);
		Assert.Equal("titleMenu", Application.loadedLevelName);
		Assert.Equal(GameManager.GameState.Menu, GameManager.GetGameState());
		Assert.StartsWith("Button", World.Line("Play"));

		// An empty line, as a last newline gives, is a blank row.
		CreditsManager blank = new GameObject("blank").AddComponent<CreditsManager>();
		blank.text = new TextAsset { text = "text\tOur players\n" };
		blank.skin = new GUISkin();
		Engine.Frame();
		World.Line("Our players");
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void GiveFeedbackOpensTheAddressAndQuitEndsTheRun ()
	{
		World.StartGame(1);
		Engine.Run(1f);
		World.Click("Give feedback");
		Assert.Contains("OpenURL http://home.studio.example/p/loading.html", Application.requests);
		Assert.False(Engine.QuitRequested);
		World.Click("Quit");
		Assert.True(Engine.QuitRequested);
	}

	// Options from the in-game menu come back to it.
	[Fact]
	public void EscapeOpensTheInGameMenuAndReturns ()
	{
		World.Level(() => {});
		Engine.Run(5f);
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.Equal(GameManager.GameState.Menu, GameManager.GetGameState());
		Assert.Equal(0f, Time.timeScale);
		foreach (string label in new[] { "Back to game", "Load", "Options", "Quit" })
			Assert.StartsWith("Button", World.Line(label));
		World.Open("Options");
		World.Open("Back");
		World.Open("Back to game");
		Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
		// A second Escape during play opens the menu in the InGame state, and a third Escape
		// closes it.
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.Equal(MenuManager.MenuState.InGame, MenuManager.Get().GetState());
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.Errors);
	}
}
