/*
 * Told of a room once it is built, with its BuildingPiece.
 */
using UnityEngine.EventSystems;

public interface IBuildRoomHandler : IEventSystemHandler
{
	void OnRoomBuilt(BuildingPiece room);
}
