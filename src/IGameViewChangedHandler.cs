/*
 * Told when the game view changes, with the old view, the new view and the source.
 */
using UnityEngine.EventSystems;

public interface IGameViewChangedHandler : IEventSystemHandler
{
	void OnGameViewChanged(GameViewController.GameView oldView, GameViewController.GameView newView, GameViewController.GameViewChangeSource source);
}
