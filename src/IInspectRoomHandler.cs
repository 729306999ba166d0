/*
 * Shows or hides the inspection of a room.
 */
using UnityEngine.EventSystems;

public interface IInspectRoomHandler : IEventSystemHandler
{
	void OnDisplayInspectRoom(BuildingPiece buildingPiece);
	void OnHideInspectRoom();
}
