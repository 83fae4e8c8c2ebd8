using UnityEngine;
using Xunit;

public class DialogTests
{
	[Fact]
	public void DialogShowsItsLinesTakesAnAnswerAndHandsItsAction ()
	{
		World.Level(() => {});
		PlayerPrefs.SetInt("Language", 0);
		DialogPlayer player = MasterManager.GetDialogPlayer();
		string actions = "";
		player.SetCallback(d => actions += d.GetAction() + ";");
		player.Play("masterJoshTutorialSelect");
		Engine.Frame();
		World.Line("Maître Josh");
		World.Line("Te revoilà, apprenti.");
		Assert.Equal(GameManager.InGameState.Dialog, GameManager.GetInGameState());
		Assert.True(Screen.lockCursor);

		// Fire1 moves on to the question; it waits for an answer with the cursor free.
		World.Press("Fire1");
		World.Line("Quelle arme veux-tu apprendre ?");
		Assert.False(Screen.lockCursor);
		World.Press("Fire1");
		Assert.StartsWith("Button", World.Line("Le bâton"));
		World.Click("La fronde");
		Engine.Frame();
		Assert.True(SaveData.story.ContainsKey("tutorialSlingshotToDo"));
		Assert.False(SaveData.story.ContainsKey("tutorialBoToDo"));

		// A click on the last line ends the dialog.
		World.Click("Bon choix. La salle d'entraînement t'attend.");
		Engine.Frame();
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
		Assert.True(Screen.lockCursor);
		Assert.DoesNotContain("Bon choix", Engine.Screen());
		Assert.True(SaveData.dialogs.ContainsKey("masterJoshTutorialSelect"));
		Assert.Equal(";", actions);

		// Played paused, the guard's dialog stops time until it ends and hands its action.
		player.Play("tutoBo", true);
		Engine.Frame();
		World.Press("Fire1");
		Assert.Equal(0f, Time.timeScale);
		World.Press("Fire1");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(";EnableBob;", actions);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DialogsAskedTogetherShowOneAfterTheOtherWithTheirOwnPause ()
	{
		World.Level(() => {});
		DialogPlayer master = MasterManager.GetDialogPlayer();
		DialogPlayer other = new GameObject("reno").AddComponent<DialogPlayer>();
		master.Play("tutoBo", true);
		other.Play("tuto02WellDone");
		// Already showing or waiting: not asked twice.
		master.Play("tutoBo", true);
		other.Play("tuto02WellDone");
		Engine.Frame();
		World.Line("This is Bob, our guard. Sneak up on him and knock him out with your staff.");
		Assert.DoesNotContain("Quick legs", Engine.Screen());
		World.Press("Fire1");
		Assert.Equal(0f, Time.timeScale);

		// The paused one ends: the other shows, with time running, and the game is still in dialog.
		World.Press("Fire1");
		World.Line("Quick legs. That's a start.");
		Assert.DoesNotContain("This is Bob", Engine.Screen());
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(GameManager.InGameState.Dialog, GameManager.GetInGameState());
		World.Press("Fire1");
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
		Engine.Frame();
		Assert.DoesNotContain("Quick legs", Engine.Screen());
		Assert.DoesNotContain("This is Bob", Engine.Screen());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EmptyOrUnknownKeyPlaysNothing ()
	{
		World.Level(() => {});
		foreach (string key in new[] { "", "noSuchDialog" }) {
			MasterManager.GetDialogPlayer().Play(key);
			Engine.Frame();
			Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
			Assert.Equal(0, MasterManager.GetDialogPlayer().GetDialog().GetAnswersCount());
		}
		Assert.Empty(Engine.Errors);
	}
}
