/*
 * Asked by the tutorial to refresh the attack inventory.
 */
using UnityEngine.EventSystems;

public interface ITutorialRefreshAttackInventoryHandler : IEventSystemHandler
{
	void OnTutorialRefreshAttackInventory();
}
