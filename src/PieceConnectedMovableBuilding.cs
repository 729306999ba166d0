/*
 * Room object that, while being dragged, looks below itself for a horizontal construction piece or
 * any other destroyable piece, and on release hinges itself rigidly to the closest one.
 * UpdateObjectPos clears any connection and sets room.placedToAFloor from the search during the
 * move. MoveDone repeats the search and builds the joint. A room left unattached retries when a
 * new piece is placed. The room is tinted cyan until building starts or is finished, then made
 * fully transparent.
 */
using UnityEngine;

[RequireComponent(typeof(BuildingPiece))]
public class PieceConnectedMovableBuilding : MovableObject, IPiecePlacedHandler, IPreValidatedObject {

    public DestroyablePiece connectedPiece = null;
    public UnbreakableRoomToPieceJointController jointController = null;

    private BuildingPiece room;
    private int layerMask;

    protected override void OnStart() {
        // The search covers both placed pieces and the ground.
        layerMask = 1 << LayerMask.NameToLayer("Pieces");
        layerMask |= 1 << LayerMask.NameToLayer("Ground");
        room = GetComponent<BuildingPiece>();
    }

    protected override void OnUpdate() {
        base.OnUpdate();

        // Unity's overloaded null check is true once the object is destroyed, so the tint is
        // skipped then.
        if (this == null) {
            return;
        }
        if (room.buildingStartedTimestamp > 0.0 || room.isBuilt) {
            ColorizeObject(new Color(1f, 1f, 1f, 0f));
        }
        else {
            ColorizeObject(new Color(0f, 1f, 1f, 1f));
        }
    }

    public override void UpdateObjectPos() {
        // A room being moved is never attached, so the old connection and joint are removed before
        // the position changes.
        connectedPiece = null;
        MaybeRemoveOldJoint();
        base.UpdateObjectPos();

        if (moving) {
            BoxCollider2D col = room.buildModeCollider;
            float shortestDist = Mathf.Infinity;
            DestroyablePiece closestPiece = null;
            // A 1x1 box is cast down from the room's centre to just past the bottom of its build
            // collider. For example, size.y 4 and offset.y 0 give 4/2 - 0 + 0.5 = 2.5 units.
            foreach (RaycastHit2D hit in Physics2D.BoxCastAll(transform.position, Vector2.one, 0f, Vector2.down, (col.size.y / 2 - col.offset.y) + 0.5f, layerMask)) {
                float dist = Vector2.Distance(transform.position, hit.point);
                if (dist < shortestDist) {
                    DestroyablePiece hitPiece = hit.collider.gameObject.GetComponent<DestroyablePiece>();
                    if (hitPiece != null) {
                        ConstructionPiece hitConstructionPiece = hit.collider.gameObject.GetComponent<ConstructionPiece>();
                        if (hitConstructionPiece != null) {
                            // Construction pieces count only when their rotation is within 0.5
                            // degrees of 90 or 270, that is, horizontal. Other destroyable pieces,
                            // such as ground, count at any angle.
                            if (Mathf.Abs(hit.collider.gameObject.transform.rotation.eulerAngles.z - 270f) > 0.5f) {
                                if (Mathf.Abs(hit.collider.gameObject.transform.rotation.eulerAngles.z - 90f) > 0.5f) {
                                    continue;
                                }
                            }
                        }
                        closestPiece = hitPiece;
                        shortestDist = dist;
                    }
                }
            }
            if (closestPiece != null) {
                room.placedToAFloor = room.IsValidPosition();
            }
            else {
                room.placedToAFloor = false;
            }
        }
    }

    private void MaybeRemoveOldJoint() {
        // Both the joint and its controller are destroyed and the reference cleared, so a later
        // move or drop starts with no joint.
        if (jointController != null) {
            Destroy(jointController.controlledJoint);
            Destroy(jointController);
            jointController = null;
        }
    }

    public override void MoveDone() {
        base.MoveDone();
        if (this == null) {
            return;
        }

        MaybeRemoveOldJoint();

        BoxCollider2D col = room.buildModeCollider;
        float shortestDist = Mathf.Infinity;
        DestroyablePiece closestPiece = null;
        foreach (RaycastHit2D hit in Physics2D.BoxCastAll(transform.position, Vector2.one, 0f, Vector2.down, (col.size.y / 2 - col.offset.y) + 0.5f, layerMask)) {
            float dist = Vector2.Distance(transform.position, hit.point);
            if (dist < shortestDist) {
                DestroyablePiece hitPiece = hit.collider.gameObject.GetComponent<DestroyablePiece>();
                if (hitPiece != null) {
                    ConstructionPiece hitConstructionPiece = hit.collider.gameObject.GetComponent<ConstructionPiece>();
                    if (hitConstructionPiece != null) {
                        if (Mathf.Abs(hit.collider.gameObject.transform.rotation.eulerAngles.z - 270f) > 0.5f) {
                            if (Mathf.Abs(hit.collider.gameObject.transform.rotation.eulerAngles.z - 90f) > 0.5f) {
                                continue;
                            }
                        }
                    }
                    closestPiece = hitPiece;
                    shortestDist = dist;
                }
            }
        }

        if (closestPiece != null) {
            connectedPiece = closestPiece;
            closestPiece = null;

            // Min and max limits of 0 stop the hinge from rotating, which holds the room rigidly
            // to the piece.
            JointAngleLimits2D limits = new JointAngleLimits2D();
            limits.min = 0f;
            limits.max = 0f;

            jointController = this.gameObject.AddComponent<UnbreakableRoomToPieceJointController>();
            jointController.controlledJoint = this.gameObject.AddComponent<HingeJoint2D>();
            jointController.controlledJoint.connectedBody = connectedPiece.GetComponent<Rigidbody2D>();
            jointController.controlledJoint.limits = limits;
            jointController.controlledJoint.useLimits = true;

            // The anchor is set to the world-space offset from the room to the piece's position.
            Vector3 pieceOffset = connectedPiece.transform.position - this.transform.position;
            jointController.controlledJoint.anchor = new Vector2(pieceOffset.x, pieceOffset.y);
            room.placedToAFloor = true;
        }
        else {
            room.placedToAFloor = false;
        }
    }

    public bool IsValid() {
        // A room counts as valid only while it is attached to a piece.
        return connectedPiece != null;
    }

    public GameObject GetGameObject() {
        return gameObject;
    }

    public void OnPiecePlaced(ConstructionPiece piece) {
        // Only an unattached room reacts: it reruns the search and drop so it can attach to the
        // newly placed piece.
        if (connectedPiece == null) {
            UpdateObjectPos();
            MoveDone();
        }
    }
}
