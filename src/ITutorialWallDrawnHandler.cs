/*
 * Told when a wall has been drawn during the tutorial.
 */
using UnityEngine.EventSystems;

public interface ITutorialWallDrawnHandler : IEventSystemHandler
{
	void OnTutorialWallDrawn();
}
