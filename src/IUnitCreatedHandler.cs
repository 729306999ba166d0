/*
 * Told when a soldier unit is created and when destroyed.
 */
using UnityEngine.EventSystems;

public interface IUnitCreatedHandler : IEventSystemHandler
{
	void OnUnitCreated(SoldierBaseController soldier);
	void OnUnitDestroyed(SoldierBaseController soldier);
}
