/*
 * Holds a room and two connection points for a piece inside a room. SetLength ignores the length
 * given.
 */
using UnityEngine;

public class InnerConstructionPiece : ConstructionPieceBase {
    
    public BuildingPiece room;
    public ConnectionPoint startPoint;
    public ConnectionPoint endPoint;

    public ConnectionPoint GetStartPoint() {
        return startPoint;
    }

    public ConnectionPoint GetEndPoint() {
        return endPoint;
    }

    public void SetLength(float length) {}
}
