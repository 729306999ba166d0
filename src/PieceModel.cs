/*
 * Holds one piece's type, id, 2D position, scale, four rotation floats, mass, level and two point
 * ids as plain serializable fields.
 */
using UnityEngine;

[System.Serializable]
public class PieceModel {
	public ConstructionPiece.PieceType pieceType;
	public string id;

	public float posX;
	public float posY;

	public float scaleX;
	public float scaleY;

	public float rotX;
	public float rotY;
	public float rotZ;
	public float rotW;

	public float mass;

	/// <summary>
	/// Starts at 1 unless overwritten.
	/// </summary>
	public int level = 1;
	public string startPointId;
	public string endPointId;

	public PieceModel() {

	}
}
