/*
 * Asked to flash lightning.
 */
using UnityEngine.EventSystems;

public interface ILightProfileHandler : IEventSystemHandler
{
	void OnFlashLightning();
}
