/*
 * Chooses, stretches and toggles the visible model of a construction piece. Init picks the level
 * entry, capped at the last one. It then matches the length to one of four size variants and
 * stretches that variant along its length when the two differ. PieceDamageConfig switches its
 * child models between build view and game view, intact and damaged, and roof and floor. Scaled
 * meshes live in static dictionaries shared by every instance, so pieces of equal length reuse one
 * mesh. Init must run first: until then activeLevel and activePiece are null, and SetAsFloor and
 * SetRoofEndings read their Value.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PieceModelPlacer : MonoBehaviour {

    /// <summary>
    /// One size variant's child models. Copies of this struct share the same GameObject references,
    /// so toggling a copy held in activePiece acts on the real children.
    /// </summary>
    [Serializable]
    public struct PieceDamageConfig
    {
        public GameObject mintCondition;
        public GameObject damaged;
        public GameObject roof;
        public GameObject floor;
        public GameObject buildMode;

        public GameObject battlement;

        private const float flipRotationError = 8.44f;

        /// <summary>
        /// Hides floor, battlement, roof and damaged first, so roof or floor setup must be applied
        /// again after this. It then shows either the build model or the intact model.
        /// </summary>
        public void SetActive(bool active)
        {
            if (floor != null)
                floor.SetActive(false);
            if (battlement != null)
                battlement.SetActive(false);
            if (roof != null)
                roof.SetActive(false);
            if (damaged != null)
                damaged.SetActive(false);

            // The build branch is taken only when a build model exists, so variants without one
            // show the intact model even in Build view.
            if (GameViewBehaviour.currentGameView == GameViewController.GameView.Build && buildMode != null)
            {
                if (buildMode != null)
                    buildMode.SetActive(active);
                if (mintCondition != null)
                    mintCondition.SetActive(false);
            }
            else
            {
                if (mintCondition != null)
                    mintCondition.SetActive(active);
                if (buildMode != null)
                    buildMode.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the damaged model below half health, e.g. 40 of 100 gives 0.4. Without a damaged
        /// model the intact one stays shown; the intact model must be assigned.
        /// </summary>
        public void UpdateStatus(float maxHealth, float currentHealth)
        {
            // At exactly half health, 50 of 100 gives 0.5, which is not below 0.5, so the intact
            // model stays shown.
            bool isDamaged = (currentHealth / maxHealth) < 0.5f && damaged != null;
            mintCondition.SetActive(!isDamaged);
            if (damaged != null)
                damaged.SetActive(isDamaged);
        }

        /// <summary>
        /// Returns the damaged model only while it is itself active, otherwise the intact one; the
        /// roof, floor and build models are never returned.
        /// </summary>
        public GameObject GetActive(bool isRoof)
        {
            if (damaged != null && damaged.activeSelf)
                return damaged;

            return mintCondition;
        }

        /// <summary>
        /// Only the intact, damaged and roof models are stretched; floor, battlement and build
        /// models keep their size.
        /// </summary>
        public void ScaleMesh(float length, float pieceLength, ConstructionPiece.PieceType type, int level)
        {
            if (mintCondition != null)
                ScaleMeshFor(mintCondition, PiecePart.Mint, length, pieceLength, type, level);
            if (damaged != null)
                ScaleMeshFor(damaged, PiecePart.Damaged, length, pieceLength, type, level);
            if (roof != null)
                ScaleMeshFor(roof, PiecePart.Roof, length, pieceLength, type, level);
        }

        public enum PiecePart
        {
            Mint = 0,
            Damaged = 1,
            Roof = 2
        }

        /// <summary>
        /// Cache keyed by part, piece type, level, and length in hundredths with the child's unscaled
        /// mesh, so each child of pieces of equal length shares one scaled mesh.
        /// </summary>
        static Dictionary<PiecePart, Dictionary<ConstructionPiece.PieceType, Dictionary<int, Dictionary<KeyValuePair<int, Mesh>, Mesh>>>> pieceScaledMeshes = new Dictionary<PiecePart, Dictionary<ConstructionPiece.PieceType, Dictionary<int, Dictionary<KeyValuePair<int, Mesh>, Mesh>>>>();

        /// <summary>
        /// Each scaled mesh with the unscaled mesh and the factor it was made from, so a child scaled
        /// again starts from its unscaled mesh and position.
        /// </summary>
        static Dictionary<Mesh, KeyValuePair<Mesh, float>> scaledMeshSources = new Dictionary<Mesh, KeyValuePair<Mesh, float>>();


        /// <summary>
        /// The part is switched on for the duration so GetComponentsInChildren also finds the
        /// MeshFilters of its active children, and its previous state is restored at the end.
        /// </summary>
        void ScaleMeshFor(GameObject go, PiecePart partType, float length, float pieceLength, ConstructionPiece.PieceType type, int level)
        {
            bool activeState = go.activeSelf;
            go.SetActive(true);
            // Each call moves the part forward by a random 0 to 0.04 along world z, and repeated
            // scaling adds to that offset.
            go.transform.position += new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(0.0f, 0.04f));
            foreach (MeshFilter meshFilter in go.GetComponentsInChildren<MeshFilter>())
            {
                if (meshFilter == null)
                    return;

                Mesh unscaledMesh = meshFilter.sharedMesh;
                float scaledBefore = 1.0f;
                // A filter that already holds a scaled mesh is traced back to its unscaled source
                // and factor, so rescaling starts from the original rather than compounding.
                if (unscaledMesh != null && scaledMeshSources.ContainsKey(unscaledMesh))
                {
                    scaledBefore = scaledMeshSources[unscaledMesh].Value;
                    unscaledMesh = scaledMeshSources[unscaledMesh].Key;
                }

                // Length truncated to hundredths, e.g. 5.257 gives 525; lengths that truncate
                // alike reuse the first mesh built from the same unscaled mesh.
                KeyValuePair<int, Mesh> meshVariation = new KeyValuePair<int, Mesh>((int)(length * 100), unscaledMesh);
                // Each cache level is created on first use for its part, piece type and level.
                if (!pieceScaledMeshes.ContainsKey(partType))
                {
                    pieceScaledMeshes[partType] = new Dictionary<ConstructionPiece.PieceType, Dictionary<int, Dictionary<KeyValuePair<int, Mesh>, Mesh>>>();
                }

                if (!pieceScaledMeshes[partType].ContainsKey(type))
                {
                    pieceScaledMeshes[partType][type] = new Dictionary<int, Dictionary<KeyValuePair<int, Mesh>, Mesh>>();
                }

                if (!pieceScaledMeshes[partType][type].ContainsKey(level))
                {
                    pieceScaledMeshes[partType][type][level] = new Dictionary<KeyValuePair<int, Mesh>, Mesh>();
                }

                if (!pieceScaledMeshes[partType][type][level].ContainsKey(meshVariation))
                {
                    // Reading MeshFilter.mesh gives this filter its own instance of the unscaled
                    // mesh, so scaling does not alter the imported asset.
                    meshFilter.sharedMesh = unscaledMesh;
                    Mesh t_Mesh = meshFilter.mesh;
                    List<Vector3> t_Vertices = new List<Vector3>();
                    foreach (Vector3 v_Vertices in t_Mesh.vertices)
                    {
                        Vector3 t_NewVertice = v_Vertices;


                        // Only z is stretched, by length / pieceLength; length 5 on the 4-unit
                        // variant gives z * 1.25.
                        t_NewVertice.z = v_Vertices.z * length / pieceLength;
                        t_Vertices.Add(t_NewVertice);
                    }
                    t_Mesh.vertices = t_Vertices.ToArray();
                    pieceScaledMeshes[partType][type][level][meshVariation] = t_Mesh;
                    // Registering the new mesh as scaled lets a later call find its unscaled
                    // source.
                    scaledMeshSources[t_Mesh] = new KeyValuePair<Mesh, float>(unscaledMesh, length / pieceLength);
                }
                // Every filter with the same key receives this same shared instance.
                meshFilter.sharedMesh = pieceScaledMeshes[partType][type][level][meshVariation];

                Vector3 t_NewPosition = meshFilter.gameObject.transform.localPosition;
                // The old factor is divided out before the new one is applied: a y of 2.5 scaled
                // by 1.25 and rescaled to 1.5 becomes 2.5 / 1.25 * 1.5 = 3.
                t_NewPosition.y = t_NewPosition.y / scaledBefore * length / pieceLength;
                meshFilter.gameObject.transform.localPosition = t_NewPosition;
            }

            go.SetActive(activeState);
        }


        /// <summary>
        /// A roof turned near 90 or 270 degrees, as judged by Helper.IsClose, shows the battlement
        /// turned to 90 instead. Otherwise the roof is shown, and flipped when asked. The roof must
        /// be assigned, and the battlement too in the turned case.
        /// </summary>
        public void SetAsRoof(bool flip)
        {
            if (Helper.IsClose(roof.transform.eulerAngles.z, 90) || Helper.IsClose(roof.transform.eulerAngles.z, 270))
            {
                battlement.SetActive(true);
                Vector3 t_BatRotation = battlement.transform.eulerAngles;
                t_BatRotation.z = 90.0f;
                battlement.transform.eulerAngles = t_BatRotation;
            }
            else
            {
                roof.SetActive(true);
                if (flip)
                {
                    // The two half turns about forward and right, together with the negated local
                    // x, mirror the roof; the constant is then added to its local z.
                    roof.transform.Rotate(Vector3.forward, 180.0f);
                    roof.transform.Rotate(Vector3.right, 180.0f);
                    Vector3 t_Position = roof.transform.localPosition;
                    t_Position.x *= -1.0f;
                    t_Position.z += flipRotationError;
                    roof.transform.localPosition = t_Position;
                }
            }
        }


        /// <summary>
        /// Turns the floor to 270 degrees, shows it and raises it 0.15 in world y; each call raises
        /// it again.
        /// </summary>
        public void SetAsFloor()
        {
            if (floor == null)
                return;

            Vector3 t_FloorRotation = floor.transform.eulerAngles;
            t_FloorRotation.z = 270.0f;
            floor.transform.eulerAngles = t_FloorRotation;
            floor.SetActive(true);

            floor.transform.position += new Vector3(0.0f, 0.15f);
        }
    }

    /// <summary>
    /// One level's four size variants, for nominal lengths 2, 4, 6 and 8, plus the battlements at
    /// each end.
    /// </summary>
    [Serializable]
    public struct PieceLevelConfig
    {
        public GameObject battlement_end_left;
        public GameObject battlement_end_right;
        public PieceDamageConfig piece1;
        public PieceDamageConfig piece2;
        public PieceDamageConfig piece3;
        public PieceDamageConfig piece4;

        public void SetActive(bool active)
        {
            piece1.SetActive(active);
            piece2.SetActive(active);
            piece3.SetActive(active);
            piece4.SetActive(active);
        }
    }

    /// <summary>
    /// Indexed by level minus one; higher levels use the last entry.
    /// </summary>
    public PieceLevelConfig[] levelConfigs;
    /// <summary>
    /// Both stay null until Init has run.
    /// </summary>
    private PieceLevelConfig? activeLevel = null;
    private PieceDamageConfig? activePiece = null;

    public ConstructionPiece piece;
    private bool isRoof;

    private bool isFloor;

    /// <summary>
    /// Hides every child model. Init calls it again to reset all variants before showing one.
    /// </summary>
    void Awake()
    {
        foreach (PieceLevelConfig conf in levelConfigs)
        {
            if(conf.battlement_end_left != null)
                conf.battlement_end_left.SetActive(false);
            if(conf.battlement_end_right != null)
                conf.battlement_end_right.SetActive(false);

            conf.SetActive(false);
        }
    }

    public GameObject GetActivePiece()
    {
        if (activePiece != null)
            return activePiece.Value.GetActive(isRoof);
        else
            return null;
    }

    public void UpdateDamage(float maxHealth, float currentHealth)
    {
        if(activePiece != null)
            activePiece.Value.UpdateStatus(maxHealth, currentHealth);
    }

    public void Init(float length)
    {
        // Without a ConstructionPiece the defaults are level 1 and wood.
        int level = 1;
        ConstructionPiece.PieceType type = ConstructionPiece.PieceType.WOOD;
        if (piece != null)
        {
            level = piece.pieceLevel;
            type = piece.type;
        }
        // Level 5 with three entries gives index 2. The level must be at least 1, since 0 gives
        // index -1.
        int configArrayIndex = Mathf.Min(level, levelConfigs.Length) - 1;

        activeLevel = levelConfigs[configArrayIndex];

        // A negative length is treated by its size, so -6 acts as 6.
        if (length < 0.0f)
            length *= -1.0f;

        Awake();

        float outLength = length;


        int pieceLength = 0;
            
        GameObject lastActive = null;
        if (activePiece != null)
        {
            lastActive = activePiece.Value.GetActive(isRoof);
        }

        activePiece = null;
        // A length within 1 of 2, 4 or 6 picks that variant, so 4.6 picks piece2. Anything else
        // above 0.4 falls to piece4, including exactly 3.0 and 12. A length of 0.4 or less shows
        // no model.
        if (Mathf.Abs(outLength - 2.0f) < 1.0f)
        {
            pieceLength = 2;
            activePiece = activeLevel.Value.piece1;
        }
        else if (Mathf.Abs(outLength - 4.0f) < 1.0f)
        {
            pieceLength = 4;
            activePiece = activeLevel.Value.piece2;           
        }
        else if (Mathf.Abs(outLength - 6.0f) < 1.0f)
        {
            pieceLength = 6;
            activePiece = activeLevel.Value.piece3;            
        }
        else if (Mathf.Abs(outLength - 8.0f) < 1.0f || outLength > 0.4f)
        {
            pieceLength = 8;
            activePiece = activeLevel.Value.piece4;
        }

        if (lastActive != null && activePiece != null)
        {
            if (activePiece.Value.GetActive(isRoof) != lastActive)
            {
                lastActive = null;
            }
        }
        if (activePiece != null)
        {
            activePiece.Value.SetActive(true);
            if (pieceLength > 0)
            {
                // Lengths are compared in hundredths: 4.001 gives 400, equal to 4 * 100, so it is
                // not scaled; 4.5 gives 450 and is stretched by 1.125.
                if ((pieceLength * 100) != (int)(length * 100))
                {
                    activePiece.Value.ScaleMesh(length, pieceLength, type, level);
                }
            }
        }

        // Each end battlement is turned to 90 degrees and moved half the length outward in world
        // x. Length 6 moves the left one 3 units left and the right one 3 units right. Each
        // further Init adds another such offset.
        if (activeLevel.Value.battlement_end_left != null)
        {
            Vector3 battlementLeftRot = activeLevel.Value.battlement_end_left.transform.eulerAngles;
            battlementLeftRot.z = 90.0f;
            activeLevel.Value.battlement_end_left.transform.eulerAngles = battlementLeftRot;
            activeLevel.Value.battlement_end_left.transform.position += new Vector3(length / -2, 0);
        }
        if (activeLevel.Value.battlement_end_right != null)
        {
            Vector3 battlementRightRot = activeLevel.Value.battlement_end_right.transform.eulerAngles;
            battlementRightRot.z = 90.0f;
            activeLevel.Value.battlement_end_right.transform.eulerAngles = battlementRightRot;
            activeLevel.Value.battlement_end_right.transform.position += new Vector3(length / 2, 0);
        }
    }

    /// <summary>
    /// Runs once per instance. Flip is chosen when the piece's z angle lies in (90, 180) or is 270
    /// or more, so 120 flips and 45 does not.
    /// </summary>
    public void SetAsRoof()
    {
        if (isRoof)
            return;

        isRoof = true;
        if (activePiece != null)
            activePiece.Value.SetAsRoof(piece.transform.eulerAngles.z > 90.0f && piece.transform.eulerAngles.z < 180.0f || piece.transform.eulerAngles.z >= 270.0f);
    }

    /// <summary>
    /// Runs once per instance and needs Init to have set activePiece.
    /// </summary>
    public void SetAsFloor()
    {

        if (isFloor)
            return;

        isFloor = true;

        activePiece.Value.SetAsFloor();
    }

    /// <summary>
    /// Shows or hides each end battlement on its own; Init must have set activeLevel.
    /// </summary>
    public void SetRoofEndings(bool left, bool right)
    {
        if (activeLevel.Value.battlement_end_left != null)
        {
            activeLevel.Value.battlement_end_left.SetActive(left);
        }
        if (activeLevel.Value.battlement_end_right != null)
        {
            activeLevel.Value.battlement_end_right.SetActive(right);
        }
    }
}
