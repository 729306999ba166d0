/*
 * Shows a wall range between two world points for a piece type, or hides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface IWallRangeHandler : IEventSystemHandler
{
	void OnShowWallRange(Vector2 world, Vector2 targetPosition, ConstructionPiece.PieceType pieceType);
	void OnHideWallRange();
}
