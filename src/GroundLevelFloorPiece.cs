/*
 * A floor segment at ground level with two connection points. It cannot be damaged, and SetLength
 * builds its model in floor style.
 */
using UnityEngine;

public class GroundLevelFloorPiece : GameViewBehaviour, ConstructionPieceBase {
	
	public PieceModelPlacer placer;
	public float pieceLength;
    public ConnectionPoint startPoint;
    public ConnectionPoint endPoint;

    public void SetLength(float length) {
        this.pieceLength = length;
        placer.Init(length);
        placer.SetAsFloor();
    }

    public ConnectionPoint GetStartPoint() {
        return startPoint;
    }

    public ConnectionPoint GetEndPoint() {
        return endPoint;
    }
}
