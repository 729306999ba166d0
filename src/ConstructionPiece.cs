/*
 * Represents a buildable beam that spans two connection points, with its visible model handled by
 * a separate placer object. Each instance adds itself to a static registry on Awake and removes
 * itself on OnDestroy; this runs alongside the base class registry. Init applies the settings for
 * the piece's level. Orientation checks can turn a piece into a roof or a floor. Deleting a piece
 * passes a tutorial gate, logs the deletion, returns the piece to the inventory, detaches it from
 * both points and destroys it. Every damage update refreshes the placer's damage display.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ConstructionPiece : DestroyablePiece, ConstructionPieceBase {

    public BoxCollider2D pieceCollider;
    public float hingeBreakForce;
    public float hingeBreakAngle;
    public float hingeMotorTorque;
    public ConnectionPoint startPoint;
    public ConnectionPoint endPoint;
    public PieceType type;
    public int buildingCost;

    public int materialMultiplier;
    public int upgradeMaterialMultiplier;

    public PieceModelPlacer placer;

    public bool isRoof;
    public bool isFloor;
    public bool isBattlement;
    public bool showLeftBattlement;
    public bool showRightBattlement;

    /// <summary>
    /// End positions of the one piece that may be deleted while the tutorial is running;
    /// DoDeletePiece compares both ends within 0.1 units.
    /// </summary>
    public static Vector3 allowRemoveStart;
    public static Vector3 allowRemoveEnd;

    [HideInInspector]
    public float maxStressGained = 0;
    [HideInInspector]
    public bool onlyVertical = false;
    public float pieceLength;

    public enum PieceType {
        WOOD,
        STONE,
        STEEL,
        ROPE
    }

    public int pieceLevel = 1;

    public ConnectionPoint GetStartPoint() {
        return startPoint;
    }
    
    public ConnectionPoint GetEndPoint() {
        return endPoint;
    }

    private static List<ConstructionPiece> allPieces = new List<ConstructionPiece>();

    /// <summary>
    /// Returns a copy, so pieces added or removed during the caller's loop do not change the list
    /// being iterated.
    /// </summary>
    public static List<ConstructionPiece> GetAllPieces() {
        List<ConstructionPiece> ret = new List<ConstructionPiece>();
        for (int i = 0; i < allPieces.Count; ++i) {
            ret.Add(allPieces[i]);
        }
        return ret;
    }
    
    protected new void Awake() {
        // Calling base.Awake first also puts the piece in DestroyablePiece's own registry, because
        // this method hides the base one.
        base.Awake();
        allPieces.Add(this);
    }

    protected new void OnDestroy() {
        base.OnDestroy();
        allPieces.Remove(this);
    }

    protected override void Start() {
        base.Start();
    }

    public void Init() {
        // Applies the configuration for pieceLevel first. Level 1 gets no label. Higher levels in
        // Build view reuse the first child TextMesh or create one at local z -1.05, then show the
        // level number.
        PieceConfigurations.SetConfigs(this, pieceLevel);

        if (pieceLevel > 1) {
            if (GameViewBehaviour.currentGameView == GameViewController.GameView.Build) {
                TextMesh pieceLevelText = GetComponentInChildren<TextMesh>();
                if (pieceLevelText == null) {
                    GameObject go = new GameObject();
                    go.transform.SetParent(transform);
                    go.transform.localPosition = new Vector3(0f, 0f, -1.05f);
                    pieceLevelText = go.AddComponent<TextMesh>();
                    pieceLevelText.characterSize = 0.2f;
                    pieceLevelText.fontSize = 50;
                    pieceLevelText.anchor = TextAnchor.MiddleCenter;
                }
                pieceLevelText.text = pieceLevel.ToString();
            }
        }
    }

    public void CheckAndMaybeConvertToRoof() {
        // Only non-vertical pieces are checked, since 0 and 180 degrees count as vertical here and
        // 90 and 270 as horizontal. A box 0.6 times the collider size, rotated to the piece and
        // starting 0.5 above it, is cast 1000 units up on the Pieces layer. Any hit other than
        // this piece means something lies above, so the piece is not a roof.
        if (!Helper.IsClose(transform.eulerAngles.z, 0f) && !Helper.IsClose(transform.eulerAngles.z, 180f)) {
            int layerMask = 1 << LayerMask.NameToLayer("Pieces");
            
            bool isRoof = true;
            foreach (RaycastHit2D rch in Physics2D.BoxCastAll(transform.position + new Vector3(0f, 0.5f), pieceCollider.size * 0.6f, transform.eulerAngles.z, Vector2.up, 1000, layerMask)) {
                if (rch.collider.gameObject != gameObject && rch.collider.gameObject != null) {
                    isRoof = false;
                    break;
                }
            }

            if (isRoof) {
                this.isRoof = isRoof;
                gameObject.name = "Roof";
                placer.SetAsRoof();
            }
        }
    }

    public void CheckAndMaybeConvertToRoofFloor() {
        // A piece already marked as a roof is never turned into a floor.
        if (!isRoof) {
            if (Helper.IsClose(transform.eulerAngles.z, 90f) || Helper.IsClose(transform.eulerAngles.z, 270f)) {
                isFloor = true;
                gameObject.name = "Floor";
                placer.SetAsFloor();
            }
        }
    }

    protected override void Update() {
        base.Update();
    }

    public void ShowStressLevel(float stressLevel) {
        BroadcastToAllGameObjectsWithInterface<IShowWeakPointHandler>((x, y) => x.OnShowWeakPoint(this, stressLevel));
    }

    public float GetStressLevel() {
        // Takes the highest maxStressLevel across this object's hinge controllers, or 0 if there
        // are none. Any value above 0.5 plays the creaking sound on every call.
        float ret = 0f;
        foreach (var joint in GetComponents<BreakableHingeJointController>()) {
            ret = Mathf.Max(ret, joint.maxStressLevel);
        }
        if (ret > 0.5f)
            PlayWorldSoundEvent("construction.creaking", transform.position, 1f);
        return ret;
    }

    private static Action<ITutorialWallDrawnHandler, bool> tutorialWallDrawnAction;
    protected override void DoOnMouseDown() {
        base.DoOnMouseDown();
    }

    public override void DoDeletePiece() {
        DoDeletePiece(true);
    }

    public void DoDeletePiece(bool addToMaterial) {
        // If both ends match the allowed tutorial piece, the tutorial is notified and the deletion
        // goes ahead. Any other piece is only deleted once the tutorial state is Done, and
        // otherwise the method returns with nothing changed.
        if (Vector3.Distance(allowRemoveStart, GetStartPoint().transform.position) < 0.1f
            && Vector3.Distance(allowRemoveEnd, GetEndPoint().transform.position) < 0.1f
        ) {
            // The delegate is created on first use and then reused for later broadcasts.
            if (tutorialWallDrawnAction == null) tutorialWallDrawnAction = delegate(ITutorialWallDrawnHandler x, bool y) { x.OnTutorialWallDrawn(); };
            GameViewBehaviour.BroadcastToAllGameObjectsWithInterface(tutorialWallDrawnAction);
        }
        else if (TutorialManager.tutorialState != TutorialManager.TutorialState.Done) {
            return;
        }

        LoggingHelper.Logger.Log("piece_delete", new Dictionary<string, object>() {
            { "type", type },
            { "level", pieceLevel }
        });
        RemovePiece(addToMaterial);
    }

    private void RemovePiece(bool addToMaterial) {
        // The inventory is notified before the piece detaches from its points. DestroyPiece then
        // also calls RemovePieceConnection on each point.
        ConstructionInventory.GetSingleton().PieceRemoved(this, addToMaterial);

        startPoint.pieces.Remove(this);
        endPoint.pieces.Remove(this);

        DestroyPiece();
    }

    protected override void DestroyPiece() {
        // Null checks are here because this path is also reached from falling and breaking, not
        // only from RemovePiece.
        if (startPoint != null) startPoint.RemovePieceConnection(this);
        if (endPoint != null) endPoint.RemovePieceConnection(this);

        base.DestroyPiece();
    }

    public override List<ConnectionPoint> GetPoints() {
        List<ConnectionPoint> ret = new List<ConnectionPoint>();
        ret.Add(startPoint);
        ret.Add(endPoint);
        // List.Remove drops just the first null, so with one point unset the list holds only the
        // other point.
        ret.Remove(null);
        return ret;
    }

    public override void HitDamage(float damage, bool isStructural) {
        base.HitDamage(damage, isStructural);
        // Shows total endurance against what remains; for example, endurance 10 with 4 taken
        // passes 10 and 6.
        placer.UpdateDamage(forceToEndure, forceToEndure - forceTaken);
    }
    
    protected override void OnCollisionEnter2D(Collision2D collision) {
        base.OnCollisionEnter2D(collision);
    }

    public void SetLength(float length) {
        pieceLength = length;

        foreach (ScalableCollider sc in GetComponentsInChildren<ScalableCollider>()) {
            sc.SetLength(length);
        }
        placer.Init(length);
    }

    public void SetRotation(float angle) {
        transform.eulerAngles = new Vector3(0f, 0f, angle);

        Vector3 diff = placer.transform.eulerAngles;
        // Angles strictly between 90 and 270 turn the model by 180 degrees so it does not appear
        // upside down. For example, 120 gives the model z = -60, while 45, 90 and 270 leave the
        // model at the piece's angle.
        if ((angle > 90f) && (angle < 270f)) {
            diff.z = 180f;
        } else {
            diff.z = 0f;
        }

        placer.transform.eulerAngles = transform.eulerAngles - diff;
    }

    protected override void OnDamageReceived(float damage) {
        placer.UpdateDamage(forceToEndure, forceToEndure - forceTaken);
    }

    public bool IsHorizontal() {
        return Helper.IsClose(transform.eulerAngles.z, 90f) || Helper.IsClose(transform.eulerAngles.z, 270f);
    }
}
