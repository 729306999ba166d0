/*
 * Asked to show a piece's weak point at a given stress level.
 */
using UnityEngine.EventSystems;

public interface IShowWeakPointHandler : IEventSystemHandler
{
	void OnShowWeakPoint(ConstructionPiece piece, float stressLevel);
}
