/*
 * Stretches a 3D and/or 2D box collider along y to a multiple of its height at Awake.
 */
using UnityEngine;

public class ScalableCollider : GameViewBehaviour {

    public BoxCollider collider;
    public BoxCollider2D collider2D;

    private float initialLength;

    new void Awake()
    {
        base.Awake();

        if (collider != null)
        {
            initialLength = collider.size.y;
        }
        if (collider2D != null)
        {
            // When both colliders are assigned, the 2D height is the one kept.
            initialLength = collider2D.size.y;
        }
    }

    /// <summary>
    /// The length is a factor, not a size: an initial height of 2 and length 3 give 6, and calls do
    /// not compound.
    /// </summary>
    public void SetLength(float length)
    {
        if (collider != null)
        {
            Vector3 sizeTMP = collider.size;
            sizeTMP.y = length * initialLength;
            collider.size = sizeTMP;
        }
        if (collider2D != null)
        {
            Vector2 sizeTMP = collider2D.size;
            sizeTMP.y = length * initialLength;
            collider2D.size = sizeTMP;
        }
    }

}
