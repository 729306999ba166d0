/*
 * Boot tests with the client pointed at a closed port: the game must land in the CheckServer view,
 * and Retry must restart it into that view with only one GameViewController.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void WithNoServerTheGameBootsToTheCheckServerView()
	{
		GameTest.PointAt(GameTest.ClosedPort);
		GameTest.Boot(5);
		Assert.Equal(GameViewController.GameView.CheckServer, GameViewBehaviour.currentGameView);
		Assert.NotNull(Object.FindObjectOfType<UICheckServer>());
		Assert.NotNull(Object.FindObjectOfType<GUIViewController>());
	}

	[Fact]
	public void RetryRestartsTheGameIntoTheSameView()
	{
		GameTest.PointAt(GameTest.ClosedPort);
		GameTest.Boot(5);
		Object.FindObjectOfType<UICheckServer>().OnRetryClicked();
		// Retry drops the view to None at once; five more engine seconds boot the game into
		// CheckServer again.
		Assert.Equal(GameViewController.GameView.None, GameViewBehaviour.currentGameView);
		EngineHost.Run(5);
		Assert.Equal(GameViewController.GameView.CheckServer, GameViewBehaviour.currentGameView);
		Assert.Single(Object.FindObjectsOfType<GameViewController>());
	}
}
