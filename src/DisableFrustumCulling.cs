/*
 * Inflates the shared mesh's bounds to a 10000-unit cube, so culling keeps it drawn.
 */
using UnityEngine;

public class DisableFrustumCulling : MonoBehaviour
{
    void Start()
    {
        var mesh = GetComponent<MeshFilter>().sharedMesh;
        mesh.bounds = new Bounds(Vector3.zero, new Vector3(10000.0f, 10000.0f, 10000.0f));
    }

    void Update()
    {
    }
}
