/*
 * Shows the training window for a building, or hides it.
 */
using UnityEngine.EventSystems;

public interface IShowTrainWindowHandler : IEventSystemHandler
{
	void OnShowTrainWindow(BuildingPiece buildingPiece);
	void OnHideTrainWindow();
}
