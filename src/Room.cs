/*
 * Builds a shaded backdrop mesh from a closed ring of connection points, then follows those points
 * every physics step and removes itself when they break apart. Init centres the object on the
 * points and uses a temporary polygon collider to test whether any BuildingPiece lies inside. If
 * one does, it pushes the backdrop back, swaps its material, and prepares roof, floor or
 * ground-floor pieces for the walls. CreateGeometry and SetupMesh then build a filled inner
 * polygon with a bevelled border, rebuilding once with reversed fill triangles if the normals do
 * not all face -z. FixedUpdate uses a static tick shared by all rooms to stagger its checks, and
 * turns the room with its first wall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Room : GameViewBehaviour
{
    public class RoomModel
    {
        public List<BuildingPiece> rooms = new List<BuildingPiece>();

        public List<ConnectionPoint> points = new List<ConnectionPoint>();

        public List<ConstructionPieceBase> walls = new List<ConstructionPieceBase>();

        public int solveDirection;
    }

    /// <summary>
    /// Per-vertex lists kept in step: finalVectors[i] takes colors[i], and indices holds triangles
    /// as triples of finalVectors positions.
    /// </summary>
    public class VectorsData
    {
        public List<Vector2> finalVectors = new List<Vector2>();

        public List<int> indices = new List<int>();

        public List<Color> colors = new List<Color>();
    }

    /// <summary>
    /// Ordered ring: each point joins its neighbours, wrapping from last to first, so the order
    /// sets the polygon's outline and winding.
    /// </summary>
    public ConnectionPoint[] points;

    private Vector2[] pointInitPositions;

    private MeshFilter filter;

    public List<ConstructionPieceBase> walls = new List<ConstructionPieceBase>();

    public Material buildingMat;

    /// <summary>
    /// Stays -1 until the first sampled FixedUpdate records the wall count; any later drop below it
    /// destroys the room.
    /// </summary>
    private int startWallCount = -1;

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so this is 1 or 2 after Init and the room
    /// checks every tick or every other tick; while it is 0, checks are skipped.
    /// </summary>
    private int tickModulo;

    /// <summary>
    /// Shared by every room. In each physics step, the first room whose lastTickCount matches
    /// increments it, and the rest only copy it, so it advances about once per step.
    /// </summary>
    private static int tick;

    private int lastTickCount;

    public int solveDirection;

    public bool hasRoom;

    /// <summary>
    /// Distance in local units from each point to its bevelled inner vertex.
    /// </summary>
    private float shadowBevelAmount = 1.5f;

    private float initialRotation;

    /// <summary>
    /// Null until the first centring. Afterwards a move of more than 3 × deltaTime (0.06 at a 0.02
    /// s step) counts as the room breaking apart.
    /// </summary>
    private Vector2? lastPos;

    private Color innerVertexColor = new Color(0.8f, 0.8f, 0.8f, 1f);

    private Color outerVertexColor = new Color(0.43f, 0.43f, 0.43f, 1f);

    private float backdropDepth = 8.6f;

    public VectorsData roomVectorData = new VectorsData();

    public void Init()
    {
        // Destroys the room and stops here if any point is null; on this first call lastPos is
        // unset, so the jump test cannot fail.
        if (!PositionByCenter())
        {
            return;
        }
        int roomsMask = 1 << LayerMask.NameToLayer("Rooms");
        int piecesMask = 1 << LayerMask.NameToLayer("Pieces");
        float maxX = float.NegativeInfinity;
        float minX = float.PositiveInfinity;
        float maxY = float.NegativeInfinity;
        float minY = float.PositiveInfinity;
        int pointCount = 0;
        pointInitPositions = new Vector2[points.Length];
        Vector3 center = Vector3.zero;
        foreach (ConnectionPoint connectionPoint in points)
        {
            if (connectionPoint != null)
            {
                pointInitPositions[pointCount] = connectionPoint.transform.position - transform.position;
                pointCount++;
                maxX = Mathf.Max(connectionPoint.transform.position.x, maxX);
                minX = Mathf.Min(connectionPoint.transform.position.x, minX);
                maxY = Mathf.Max(connectionPoint.transform.position.y, maxY);
                minY = Mathf.Min(connectionPoint.transform.position.y, minY);
                center += connectionPoint.transform.position;
            }
        }
        // Every point is non-null at this step (null points were rejected above), so this is the
        // true average.
        center /= points.Length;
        hasRoom = false;
        // The collider points are world positions, and shifting them by -center maps them back,
        // because the object now sits at the centre: a point at (12,5) with centre (10,5) becomes
        // local (2,0).
        PolygonCollider2D polygonCollider2D = gameObject.AddComponent<PolygonCollider2D>();
        polygonCollider2D.CreatePrimitive(points.Length);
        polygonCollider2D.points = points.Select(x => (Vector2)x.transform.position).ToArray();
        polygonCollider2D.offset = -(Vector2)center;
        // A single enclosed BuildingPiece is enough to mark the polygon as a room.
        foreach (BuildingPiece buildingPiece in FindObjectsOfType<BuildingPiece>())
        {
            if (polygonCollider2D.OverlapPoint(buildingPiece.transform.position))
            {
                hasRoom = true;
                break;
            }
        }
        Destroy(polygonCollider2D);
        if (hasRoom)
        {
            Vector3 position = transform.position;
            position.z = backdropDepth;
            transform.position = position;
            GetComponent<MeshRenderer>().material = buildingMat;
            foreach (ConstructionPieceBase wall in walls)
            {
                ConstructionPiece constructionPiece = wall as ConstructionPiece;
                if (constructionPiece != null)
                {
                    // Counts this room's other walls crossed by a 1000-unit upward line. By the
                    // even-odd rule, an odd count means the room's inside lies above the wall.
                    RaycastHit2D[] hitsAbove = Physics2D.LinecastAll(constructionPiece.transform.position, (Vector2)constructionPiece.transform.position + new Vector2(0f, 1000f), piecesMask);
                    int wallsAbove = 0;
                    foreach (RaycastHit2D raycastHit2D in hitsAbove)
                    {
                        GameObject hitObject = raycastHit2D.collider.gameObject;
                        if (hitObject != constructionPiece.gameObject && walls.Contains(hitObject.GetComponent<ConstructionPiece>()))
                        {
                            wallsAbove++;
                        }
                    }
                    if (wallsAbove % 2 != 0)
                    {
                        constructionPiece.CheckAndMaybeConvertToRoofFloor();
                    }
                    continue;
                }
                // Walls that are not ConstructionPiece get a ground-level floor piece, placed at
                // the midpoint of their start and end points and as long as the distance between
                // them.
                GameObject floorObject = Instantiate(ConstructionSingleton.GetSingleton().templates.groundLevelFloorPiecePrefab);
                floorObject.transform.SetParent(ConstructionSingleton.GetSingleton().transform);
                GroundLevelFloorPiece floorPiece = floorObject.GetComponent<GroundLevelFloorPiece>();
                floorPiece.startPoint = wall.GetStartPoint();
                floorPiece.endPoint = wall.GetEndPoint();
                floorObject.transform.position = (floorPiece.startPoint.transform.position + floorPiece.endPoint.transform.position) / 2f;
                floorPiece.SetLength(Vector2.Distance(floorPiece.startPoint.transform.position, floorPiece.endPoint.transform.position));
            }
        }
        CreateGeometry();
        tickModulo = UnityEngine.Random.Range(1, 3);
        // FixedUpdate turns the room by the first wall's change from this angle.
        initialRotation = (walls[0] as ConstructionPiece).transform.eulerAngles.z;
    }

    private void CreateGeometry(bool secondAttempt = false)
    {
        roomVectorData = new VectorsData();
        List<Vector2> innerRing = new List<Vector2>();
        List<Vector2> outerRing = new List<Vector2>();
        for (int i = 0; i < points.Length; i++)
        {
            ConnectionPoint connectionPoint = points[i];
            ConnectionPoint previousPoint = ((i > 0) ? points[i - 1] : points[points.Length - 1]);
            ConnectionPoint nextPoint = ((i < points.Length - 1) ? points[i + 1] : points[0]);
            Vector2 previous = previousPoint.transform.position - transform.position;
            Vector2 next = nextPoint.transform.position - transform.position;
            Vector2 current = connectionPoint.transform.position - transform.position;
            Vector2 incomingDirection = (current - previous).normalized;
            Vector2 outgoingDirection = (next - current).normalized;
            // The normalised average of the incoming and outgoing directions gives the corner's
            // bisector. Its clockwise perpendicular (y, -x), scaled by solveDirection, picks the
            // side for the bevel.
            Vector2 averageDirection = outgoingDirection * 0.5f + incomingDirection * 0.5f;
            averageDirection = averageDirection.normalized;
            // Example: previous (-1,0), current (0,0), next (0,1) give average (0.707,0.707),
            // perpendicular (0.707,-0.707), and inner vertex (1.06,-1.06) when solveDirection is
            // 1.
            Vector2 perpendicular = new Vector2(averageDirection.y, 0f - averageDirection.x);
            innerRing.Add(current + perpendicular * solveDirection * shadowBevelAmount);
            outerRing.Add(current);
        }
        // The fill uses only the inner ring, so its indices are 0..n-1.
        roomVectorData.finalVectors.AddRange(innerRing);
        for (int j = 0; j < roomVectorData.finalVectors.Count; j++)
        {
            roomVectorData.colors.Add(innerVertexColor);
        }
        Triangulator triangulator = new Triangulator(roomVectorData.finalVectors.ToArray());
        List<int> triangles = new List<int>();
        triangles.AddRange(triangulator.Triangulate());
        if (secondAttempt)
        {
            // Reversing the whole list flips the winding of every fill triangle.
            triangles.Reverse();
        }
        roomVectorData.indices.AddRange(triangles);
        // Reversing both rings keeps the border quads winding the same way as the fill.
        if (solveDirection == -1)
        {
            innerRing.Reverse();
            outerRing.Reverse();
        }
        // Repeating the first vertex lets the last segment close the loop.
        innerRing.Add(innerRing[0]);
        outerRing.Add(outerRing[0]);
        // Each segment adds four unshared vertices so inner and outer colours blend across the
        // border instead of being averaged with neighbours.
        for (int k = 0; k < innerRing.Count - 1; k++)
        {
            int count = roomVectorData.finalVectors.Count;
            roomVectorData.finalVectors.Add(innerRing[k]);
            roomVectorData.finalVectors.Add(innerRing[k + 1]);
            roomVectorData.finalVectors.Add(outerRing[k]);
            roomVectorData.finalVectors.Add(outerRing[k + 1]);
            roomVectorData.colors.Add(innerVertexColor);
            roomVectorData.colors.Add(innerVertexColor);
            roomVectorData.colors.Add(outerVertexColor);
            roomVectorData.colors.Add(outerVertexColor);
            // Splits the quad along its shorter diagonal. The first branch uses inner k to outer
            // k+1, and the second uses outer k to inner k+1.
            bool firstDiagonalLonger = Vector2.Distance(innerRing[k], outerRing[k + 1]) > Vector2.Distance(outerRing[k], innerRing[k + 1]);
            if (!firstDiagonalLonger)
            {
                roomVectorData.indices.Add(count);
                roomVectorData.indices.Add(count + 2);
                roomVectorData.indices.Add(count + 3);
                roomVectorData.indices.Add(count + 3);
                roomVectorData.indices.Add(count + 1);
                roomVectorData.indices.Add(count);
            }
            else
            {
                roomVectorData.indices.Add(count + 2);
                roomVectorData.indices.Add(count + 1);
                roomVectorData.indices.Add(count);
                roomVectorData.indices.Add(count + 2);
                roomVectorData.indices.Add(count + 3);
                roomVectorData.indices.Add(count + 1);
            }
        }
        SetupMesh(roomVectorData.finalVectors, roomVectorData.indices, roomVectorData.colors, secondAttempt);
    }

    public void SetupMesh(List<Vector2> finalVectors, List<int> indices, List<Color> colors, bool secondAttempt = false)
    {
        Vector3[] vertices = new Vector3[finalVectors.Count];
        Vector2[] uvs = new Vector2[finalVectors.Count];
        // A random shift of up to 2 in each axis, added to local positions used directly as UVs,
        // makes each room's texture start in a different place.
        Vector2 uvOffset = new Vector2(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-2f, 2f));
        for (int i = 0; i < finalVectors.Count; i++)
        {
            vertices[i] = new Vector3(finalVectors[i].x, finalVectors[i].y, 0f);
            uvs[i] = finalVectors[i] + uvOffset;
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = indices.ToArray();
        mesh.colors = colors.ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.uv = uvs;
        // Only the first attempt is checked; any normal other than exactly (0,0,-1) triggers one
        // rebuild, and the rebuilt mesh is kept whatever its normals.
        if (!secondAttempt)
        {
            Vector3[] normals = mesh.normals;
            bool facesAway = false;
            for (int j = 0; j < normals.Length; j++)
            {
                if (normals[j] != new Vector3(0f, 0f, -1f))
                {
                    facesAway = true;
                    break;
                }
            }
            if (facesAway)
            {
                CreateGeometry(true);
                return;
            }
        }
        // Reached once per build, since a failed first attempt returns before adding a filter.
        filter = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
        filter.mesh = mesh;
    }

    private void FixedUpdate()
    {
        if (tick == lastTickCount)
        {
            tick++;
        }
        lastTickCount = tick;
        if (tickModulo != 0 && tick % tickModulo == 0)
        {
            // The wall count is taken on the first sampled tick, not in Init.
            if (startWallCount == -1)
            {
                startWallCount = walls.Count;
            }
            if (walls.Count == 0 || walls.Count < startWallCount)
            {
                DestroyRoom();
            }
            else if (TogglePhysics.GetSingleton().defaultPhysicsEnabled && PositionByCenter())
            {
                float z = (walls[0] as ConstructionPiece).transform.eulerAngles.z;
                Vector3 eulerAngles = transform.eulerAngles;
                eulerAngles.z = z - initialRotation;
                transform.eulerAngles = eulerAngles;
            }
        }
    }

    private void OnDestroy()
    {
        base.OnDestroy();
    }

    private void DestroyRoom()
    {
        // The effect is requested at the current position before the object is destroyed.
        BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>(delegate (ISpawnEffectHandler x, bool y)
        {
            x.SpawnEffect(EffectManager.EffectType.BackdropDestroy, transform.position, 1f, 0f);
        });
        Destroy(gameObject);
    }

    private bool PositionByCenter()
    {
        Vector3 center = Vector3.zero;
        foreach (ConnectionPoint connectionPoint in points)
        {
            if (connectionPoint == null)
            {
                DestroyRoom();
                return false;
            }
            center += connectionPoint.transform.position;
        }
        // Keeping the current z preserves backdropDepth once Init has set it.
        center /= points.Length;
        center.z = transform.position.z;
        transform.position = center;
        if (lastPos.HasValue && Vector2.Distance(lastPos.Value, transform.position) > 3f * Time.deltaTime)
        {
            DestroyRoom();
            return false;
        }
        lastPos = (Vector2)transform.position;
        return true;
    }
}
