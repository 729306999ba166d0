/*
 * Hides a view's UI knowing the next view, and shows a new view's UI knowing the old one; both
 * carry a transition-UI flag.
 */
using UnityEngine.EventSystems;

public interface IViewTransitionHandler : IEventSystemHandler
{
	void OnHideViewUI(GameViewController.GameView view, GameViewController.GameView nextView, bool showTransitionUI);
	void OnDisplayNewUI(GameViewController.GameView view, GameViewController.GameView oldView, bool showTransitionUI);
}
