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

    public class VectorsData
    {
        public List<Vector2> finalVectors = new List<Vector2>();

        public List<int> indices = new List<int>();

        public List<Color> colors = new List<Color>();
    }

    public ConnectionPoint[] points;

    private Vector2[] pointInitPositions;

    private MeshFilter filter;

    public List<ConstructionPieceBase> walls = new List<ConstructionPieceBase>();

    public Material buildingMat;

    private int startWallCount = -1;

    private int tickModulo;

    private static int tick;

    private int lastTickCount;

    public int solveDirection;

    public bool hasRoom;

    private float shadowBevelAmount = 1.5f;

    private float initialRotation;

    private Vector2? lastPos;

    private Color innerVertexColor = new Color(0.8f, 0.8f, 0.8f, 1f);

    private Color outerVertexColor = new Color(0.43f, 0.43f, 0.43f, 1f);

    private float backdropDepth = 8.6f;

    public VectorsData roomVectorData = new VectorsData();

    public void Init()
    {
        if (!PositionByCenter())
        {
            return;
        }
        int mask = 1 << LayerMask.NameToLayer("Rooms");
        int mask2 = 1 << LayerMask.NameToLayer("Pieces");
        float num = float.NegativeInfinity;
        float num2 = float.PositiveInfinity;
        float num3 = float.NegativeInfinity;
        float num4 = float.PositiveInfinity;
        int num5 = 0;
        pointInitPositions = new Vector2[points.Length];
        Vector3 zero = Vector3.zero;
        ConnectionPoint[] array = points;
        foreach (ConnectionPoint connectionPoint in array)
        {
            if (connectionPoint != null)
            {
                // pointInitPositions is filled only up to the number of non-null points. The slots
                // after that stay at zero.
                pointInitPositions[num5] = connectionPoint.transform.position - base.transform.position;
                num5++;
                num = Mathf.Max(connectionPoint.transform.position.x, num);
                num2 = Mathf.Min(connectionPoint.transform.position.x, num2);
                num3 = Mathf.Max(connectionPoint.transform.position.y, num3);
                num4 = Mathf.Min(connectionPoint.transform.position.y, num4);
                zero += connectionPoint.transform.position;
            }
        }
        // Divides by the full array length, so null points still count in the average.
        zero /= points.Length;
        hasRoom = false;
        PolygonCollider2D polygonCollider2D = base.gameObject.AddComponent<PolygonCollider2D>();
        // The temporary collider shaped like the room is used only to test whether any
        // BuildingPiece lies inside the ring. It is destroyed right after.
        polygonCollider2D.CreatePrimitive(points.Length);
        polygonCollider2D.points = points.Select((ConnectionPoint x) => (Vector2)x.transform.position).ToArray();
        polygonCollider2D.offset = -(Vector2)zero;
        BuildingPiece[] array2 = UnityEngine.Object.FindObjectsOfType<BuildingPiece>();
        foreach (BuildingPiece buildingPiece in array2)
        {
            if (polygonCollider2D.OverlapPoint(buildingPiece.transform.position))
            {
                hasRoom = true;
                break;
            }
        }
        UnityEngine.Object.Destroy(polygonCollider2D);
        if (hasRoom)
        {
            Vector3 position = base.transform.position;
            // Rooms that contain a building piece are pushed back to the backdrop depth and given
            // the building material.
            position.z = backdropDepth;
            base.transform.position = position;
            GetComponent<MeshRenderer>().material = buildingMat;
            foreach (ConstructionPieceBase wall in walls)
            {
                ConstructionPiece constructionPiece = wall as ConstructionPiece;
                if (constructionPiece != null)
                {
                    // Counts wall pieces crossed by a vertical ray going 1000 units up. An odd
                    // count means this piece is under another part of the same ring, which is the
                    // test for converting it to a roof floor.
                    RaycastHit2D[] array3 = Physics2D.LinecastAll(constructionPiece.transform.position, (Vector2)constructionPiece.transform.position + new Vector2(0f, 1000f), mask2);
                    int num6 = 0;
                    RaycastHit2D[] array4 = array3;
                    foreach (RaycastHit2D raycastHit2D in array4)
                    {
                        GameObject gameObject = raycastHit2D.collider.gameObject;
                        if (gameObject != constructionPiece.gameObject && walls.Contains(gameObject.GetComponent<ConstructionPiece>()))
                        {
                            num6++;
                        }
                    }
                    // Parity follows the even-odd rule. A piece with one ring wall above it counts
                    // 1 (odd); a piece with two ring walls above it counts 2 (even).
                    if (num6 % 2 != 0)
                    {
                        constructionPiece.CheckAndMaybeConvertToRoofFloor();
                    }
                    continue;
                }
                // Only non-ConstructionPiece walls reach here, because the branch above always
                // continues. Each one gets a ground-level floor piece spanning its start and end
                // points, centred at their midpoint.
                GameObject obj = UnityEngine.Object.Instantiate(ConstructionSingleton.GetSingleton().templates.groundLevelFloorPiecePrefab);
                obj.transform.SetParent(ConstructionSingleton.GetSingleton().transform);
                GroundLevelFloorPiece component = obj.GetComponent<GroundLevelFloorPiece>();
                component.startPoint = wall.GetStartPoint();
                component.endPoint = wall.GetEndPoint();
                obj.transform.position = (component.startPoint.transform.position + component.endPoint.transform.position) / 2f;
                component.SetLength(Vector2.Distance(component.startPoint.transform.position, component.endPoint.transform.position));
            }
        }
        CreateGeometry();
        tickModulo = UnityEngine.Random.Range(1, 3);
        // Stores the base angle that later rotation in FixedUpdate is measured from. walls must
        // not be empty here.
        initialRotation = (walls[0] as ConstructionPiece).transform.eulerAngles.z;
    }

    private void CreateGeometry(bool secondAttempt = false)
    {
        roomVectorData = new VectorsData();
        List<Vector2> list = new List<Vector2>();
        List<Vector2> list2 = new List<Vector2>();
        for (int i = 0; i < points.Length; i++)
        {
            ConnectionPoint connectionPoint = points[i];
            // Neighbours wrap around, so index 0 uses the last point as its previous point and the
            // last point uses index 0 as its next.
            ConnectionPoint connectionPoint2 = ((i > 0) ? points[i - 1] : points[points.Length - 1]);
            ConnectionPoint connectionPoint3 = ((i < points.Length - 1) ? points[i + 1] : points[0]);
            Vector2 vector = connectionPoint2.transform.position - base.transform.position;
            Vector2 vector2 = connectionPoint3.transform.position - base.transform.position;
            Vector2 vector3 = connectionPoint.transform.position - base.transform.position;
            Vector2 vector4 = (vector3 - vector).normalized;
            Vector2 vector5 = (vector2 - vector3).normalized;
            Vector2 vector6 = vector5 * 0.5f + vector4 * 0.5f;
            vector6 = vector6.normalized;
            Vector2 vector7 = new Vector2(vector6.y, 0f - vector6.x);
            // Offsets each vertex inward or outward along the perpendicular of the averaged edge
            // direction. solveDirection (+1 or -1) picks the side, and shadowBevelAmount sets the
            // width of the shaded band.
            list.Add(vector3 + vector7 * solveDirection * shadowBevelAmount);
            list2.Add(vector3);
        }
        roomVectorData.finalVectors.AddRange(list);
        for (int j = 0; j < roomVectorData.finalVectors.Count; j++)
        {
            roomVectorData.colors.Add(innerVertexColor);
        }
        Triangulator triangulator = new Triangulator(roomVectorData.finalVectors.ToArray());
        List<int> list3 = new List<int>();
        list3.AddRange(triangulator.Triangulate());
        if (secondAttempt)
        {
            list3.Reverse();
        }
        roomVectorData.indices.AddRange(list3);
        // Reverses both rings so the bevel strip winds the same way as the interior for either
        // solve direction.
        if (solveDirection == -1)
        {
            list.Reverse();
            list2.Reverse();
        }
        // Repeats the first vertex at the end so the strip loop also builds the closing edge from
        // the last point back to the first.
        list.Add(list[0]);
        list2.Add(list2[0]);
        for (int k = 0; k < list.Count - 1; k++)
        {
            int count = roomVectorData.finalVectors.Count;
            roomVectorData.finalVectors.Add(list[k]);
            roomVectorData.finalVectors.Add(list[k + 1]);
            roomVectorData.finalVectors.Add(list2[k]);
            roomVectorData.finalVectors.Add(list2[k + 1]);
            roomVectorData.colors.Add(innerVertexColor);
            roomVectorData.colors.Add(innerVertexColor);
            roomVectorData.colors.Add(outerVertexColor);
            roomVectorData.colors.Add(outerVertexColor);
            // Splits each bevel quad along its shorter diagonal, which keeps the two triangles
            // from going long and thin.
            bool flag = Vector2.Distance(list[k], list2[k + 1]) > Vector2.Distance(list2[k], list[k + 1]);
            if (!flag)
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
        Vector3[] array = new Vector3[finalVectors.Count];
        Vector2[] array2 = new Vector2[finalVectors.Count];
        // A random UV offset of up to ±2 on each axis, so rooms do not all sample the same part of
        // the texture.
        Vector2 vector = new Vector2(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-2f, 2f));
        for (int i = 0; i < finalVectors.Count; i++)
        {
            array[i] = new Vector3(finalVectors[i].x, finalVectors[i].y, 0f);
            array2[i] = finalVectors[i] + vector;
        }
        Mesh mesh = new Mesh();
        mesh.vertices = array;
        mesh.triangles = indices.ToArray();
        mesh.colors = colors.ToArray();
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.uv = array2;
        // On the first pass, any normal other than (0,0,-1) means some triangles face away. The
        // geometry is then rebuilt once with the interior triangle order reversed. The second pass
        // never checks again, so this cannot recurse more than once.
        if (!secondAttempt)
        {
            Vector3[] normals = mesh.normals;
            bool flag = false;
            Vector3[] array3 = normals;
            for (int j = 0; j < array3.Length; j++)
            {
                if (array3[j] != new Vector3(0f, 0f, -1f))
                {
                    flag = true;
                    break;
                }
            }
            if (flag)
            {
                CreateGeometry(true);
                return;
            }
        }
        // Adds a new MeshFilter every time this runs. It is reached only once per CreateGeometry
        // chain, because the retry path returns first.
        filter = base.gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
        filter.mesh = mesh;
    }

    private void FixedUpdate()
    {
        // tick is static and shared by every room. Only the first room to run in a physics step
        // advances it, so all rooms see one count per step.
        if (tick == lastTickCount)
        {
            tick++;
        }
        lastTickCount = tick;
        // tickModulo is 1 or 2, set in Init. Each room checks its walls either every step or every
        // other step, which spreads the work across rooms. A value of 0 means Init has not run
        // yet.
        if (tickModulo != 0 && tick % tickModulo == 0)
        {
            // The wall count is recorded on the first check. Losing any wall after that destroys
            // the room.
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
                Vector3 eulerAngles = base.transform.eulerAngles;
                // Rotates the backdrop by how far the first wall has turned since Init. This
                // assumes walls[0] is a ConstructionPiece.
                eulerAngles.z = z - initialRotation;
                base.transform.eulerAngles = eulerAngles;
            }
        }
    }

    private void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Asks every ISpawnEffectHandler to spawn the backdrop-destroy effect at the room's position,
    /// then destroys the room.
    /// </summary>
    private void DestroyRoom()
    {
        BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>(delegate (ISpawnEffectHandler x, bool y)
        {
            x.SpawnEffect(EffectManager.EffectType.BackdropDestroy, base.transform.position, 1f, 0f);
        });
        UnityEngine.Object.Destroy(base.gameObject);
    }

    /// <summary>
    /// Moves the room to the average of its points and keeps its own z. It returns false and
    /// destroys the room if any point is missing or the centre jumped.
    /// </summary>
    private bool PositionByCenter()
    {
        Vector3 zero = Vector3.zero;
        ConnectionPoint[] array = points;
        foreach (ConnectionPoint connectionPoint in array)
        {
            if (connectionPoint == null)
            {
                DestroyRoom();
                return false;
            }
            zero += connectionPoint.transform.position;
        }
        zero /= points.Length;
        zero.z = base.transform.position.z;
        base.transform.position = zero;
        // A centre that moves more than 3 * deltaTime in one step counts as a jump and destroys
        // the room. With a 0.02 fixed step that limit is 0.06 units.
        if (lastPos.HasValue && Vector2.Distance(lastPos.Value, base.transform.position) > 3f * Time.deltaTime)
        {
            DestroyRoom();
            return false;
        }
        lastPos = (Vector2)base.transform.position;
        return true;
    }
}
