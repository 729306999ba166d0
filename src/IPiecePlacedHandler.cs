/*
 * Told when a construction piece has been placed.
 */
using UnityEngine.EventSystems;

public interface IPiecePlacedHandler : IEventSystemHandler
{
	void OnPiecePlaced(ConstructionPiece piece);
}
