/*
 * Told when a game view's UI is shown and when hidden.
 */
using UnityEngine.EventSystems;

public interface IUIGameViewHandler : IEventSystemHandler
{
	void OnGameViewShown();
	void OnGameViewHidden();
}
