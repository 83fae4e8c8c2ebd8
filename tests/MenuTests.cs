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
		foreach (string label in new[] { "Play", "Load", "Options", "Credits", "Give feedback", "Quit" })
			Assert.StartsWith("Button", World.Line(label));
		Assert.Contains("development", screen);
		Assert.Equal(GameManager.GameState.Menu, GameManager.GetGameState());
		Assert.NotNull(GameObject.FindGameObjectWithTag("HUDManager"));
		Assert.NotNull(Camera.main);
		Assert.Empty(Engine.Errors);
	}
}
