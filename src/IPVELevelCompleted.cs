/*
 * Told that a PVE level has been completed.
 */
using UnityEngine.EventSystems;

public interface IPVELevelCompleted : IEventSystemHandler
{
	void PVELevelCompleted();
}
