/*
 * Told when the build material changes from one value to another; BuildMaterial values carry
 * ConstructionPiece.PieceType's numbers.
 */
using UnityEngine.EventSystems;
using GameViewData = GameViewBehaviour.GameViewData;

public interface IBuildMaterialChangedHandler : IEventSystemHandler
{
	void OnBuildMaterialChanged(GameViewData.BuildMaterial oldBuildMaterial, GameViewData.BuildMaterial newBuildMaterial);
}
