/*
 * Asked to hide the rooms for a while and later to return them.
 */
using UnityEngine.EventSystems;

public interface IBuildShowRoomsHandler : IEventSystemHandler
{
	void OnTemporarilyHideRooms();
	void OnReturnRooms();
}
