/*
 * Build menu view that sets the construction singleton's selected piece type: wood on start, then
 * wood or stone through SelectWood and SelectStone.
 */
using UnityEngine;

public class BuildGUIView : GUIViewController
{
	protected override void Start()
    {
        base.Start();
        // Reset to wood on each start, so an earlier stone choice does not carry over.
        ConstructionSingleton.GetSingleton().selectedPieceType = ConstructionPiece.PieceType.WOOD;

    }

    public void SelectWood()
    {
        ConstructionSingleton.GetSingleton().selectedPieceType = ConstructionPiece.PieceType.WOOD;
    }

    public void SelectStone()
    {
        ConstructionSingleton.GetSingleton().selectedPieceType = ConstructionPiece.PieceType.STONE;
    }
    

}
