/*
 * Told when moving a room starts, when it has moved, and when it is selected.
 */
using UnityEngine.EventSystems;

public interface IRoomMoveHandler : IEventSystemHandler
{
	void OnRoomMoveStarted(BuildingPiece room);
	void OnRoomMoved(BuildingPiece room);
	void OnRoomSelected(BuildingPiece room);
}
