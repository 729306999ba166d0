/*
 * Told when a room takes damage, with the amount.
 */
using UnityEngine.EventSystems;

public interface IRoomDamagedHandler : IEventSystemHandler
{
	void RoomDamaged(BuildingPiece piece, float damage);
}
