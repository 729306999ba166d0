/*
 * Told when a shooting defense is selected and when the selection is cleared.
 */
using UnityEngine.EventSystems;

public interface IDefenseSelectHandler : IEventSystemHandler
{
	void OnDefenseSelected(ShootingDefense defense);
	void OnDefenseDeselected();
}
