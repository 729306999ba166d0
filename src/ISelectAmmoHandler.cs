/*
 * Told which ammo type is selected, or that the selection is cleared.
 */
using UnityEngine.EventSystems;

public interface ISelectAmmoHandler : IEventSystemHandler
{
	void OnAmmoSelected(AerialLauncher.AmmoType ammoType);
	void OnClearAmmoSelection();
}
