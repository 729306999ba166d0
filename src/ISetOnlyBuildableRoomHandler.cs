/*
 * Limits building to one room type, or clears that limit.
 */
using UnityEngine.EventSystems;

public interface ISetOnlyBuildableRoomHandler : IEventSystemHandler
{
	void OnSetOnlyBuildableRoom(BuildingPiece.BuildingType buildingType);
	void OnClearOnlyBuildableRoom();
}
