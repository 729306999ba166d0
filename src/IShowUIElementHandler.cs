/*
 * Told when a UI element is shown.
 */
using UnityEngine.EventSystems;

public interface IShowUIElementHandler : IEventSystemHandler
{
	void OnUIElementShown();
}
