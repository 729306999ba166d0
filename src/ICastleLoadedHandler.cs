/*
 * Told once a castle is loaded; ConstructionValidator starts its timed physics check from this
 * call.
 */
using UnityEngine.EventSystems;

public interface ICastleLoadedHandler : IEventSystemHandler
{
	void OnCastleLoaded();
}
