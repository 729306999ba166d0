/*
 * Told when a trainer completes a troop of an ammo type.
 */
using UnityEngine.EventSystems;

public interface ITroopCompletedHandler : IEventSystemHandler
{
	void OnTroopCompleted(TroopTrainer trainer, AerialLauncher.AmmoType ammoType);
}
