/*
 * Told when a room is created and when it is destroyed.
 */
using UnityEngine.EventSystems;

public interface IRoomCreatedHandler : IEventSystemHandler
{
	void OnRoomCreated(BuildingPiece buildingPiece);
	void OnRoomDestroyed(BuildingPiece buildingPiece);
}
