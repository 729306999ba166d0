/*
 * Told when a unit of an ammo type is queued for training.
 */
using UnityEngine.EventSystems;

public interface ITrainUnitHandler : IEventSystemHandler
{
	void OnUnitQueued(AerialLauncher.AmmoType ammoType);
}
