/*
 * Told which PVE level is selected as target, by its level string.
 */
using UnityEngine.EventSystems;

public interface IPVELevelSelected : IEventSystemHandler
{
	void SelectPVETarget(string level);
}
