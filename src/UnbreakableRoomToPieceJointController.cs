/*
 * Holds one HingeJoint2D reference; nothing in this class acts on it.
 */
using UnityEngine;

public class UnbreakableRoomToPieceJointController : MonoBehaviour
{
    public HingeJoint2D controlledJoint;
}
