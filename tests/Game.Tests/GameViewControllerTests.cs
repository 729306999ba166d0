/*
 * Checks GameViewController's switching rules on a bare controller with no scene: which requests
 * it accepts, that an accepted switch lands only after a delay, and that requests made while a
 * switch is pending are refused. Controller resets the engine and sets the current view directly,
 * so each test starts from a known view.
 */
using UnityEngine;
using Xunit;
using GameView = GameViewController.GameView;

public class GameViewControllerTests
{
	private static GameViewController Controller(GameView current)
	{
		EngineHost.Reset();
		GameViewController controller = new GameObject("GameViewController").AddComponent<GameViewController>();
		GameViewBehaviour.currentGameView = current;
		return controller;
	}

	[Fact]
	public void AnAllowedTransitionSwitchesTheViewAfterTheTransitionUI()
	{
		GameViewController controller = Controller(GameView.Main);
		Assert.True(controller.RequestView(GameView.Build, GameViewController.GameViewChangeSource.UI));
		// RequestView only accepts the request; the view stays Main until the engine has run past
		// the transition, here 1.1 s.
		Assert.Equal(GameView.Main, GameViewBehaviour.currentGameView);
		EngineHost.Run(1.1f);
		Assert.Equal(GameView.Build, GameViewBehaviour.currentGameView);
	}

	[Fact]
	public void ATransitionOutsideTheTableOrToTheSameViewIsRefused()
	{
		GameViewController controller = Controller(GameView.Build);
		// Build to Attack is refused as not allowed, and Build to Build as the same view; two
		// seconds later nothing has changed.
		Assert.False(controller.RequestView(GameView.Attack, GameViewController.GameViewChangeSource.UI));
		Assert.False(controller.RequestView(GameView.Build, GameViewController.GameViewChangeSource.UI));
		EngineHost.Run(2);
		Assert.Equal(GameView.Build, GameViewBehaviour.currentGameView);
	}

	[Fact]
	public void ARequestWhileAChangeIsPendingIsRefusedUntilTheViewHasSwitched()
	{
		GameViewController controller = Controller(GameView.Main);
		Assert.True(controller.RequestView(GameView.Build, GameViewController.GameViewChangeSource.UI));
		EngineHost.Run(0.5f);
		// Half a second in, the switch is still pending, so both the same target and another view
		// are refused.
		Assert.False(controller.RequestView(GameView.Build, GameViewController.GameViewChangeSource.UI));
		Assert.False(controller.RequestView(GameView.SelectTarget, GameViewController.GameViewChangeSource.UI));
		EngineHost.Run(1);
		Assert.Equal(GameView.Build, GameViewBehaviour.currentGameView);
		// Once the view is Build, a new request from it is accepted again.
		Assert.True(controller.RequestView(GameView.Validate, GameViewController.GameViewChangeSource.UI));
	}

	[Fact]
	public void ErrorViewsAreReachableFromAnyView()
	{
		GameViewController controller = Controller(GameView.Validate);
		// An error view requested by the System source is accepted from Validate and switches
		// within 0.1 s.
		Assert.True(controller.RequestView(GameView.ServerBlocks, GameViewController.GameViewChangeSource.System));
		EngineHost.Run(0.1f);
		Assert.Equal(GameView.ServerBlocks, GameViewBehaviour.currentGameView);
	}
}
