/*
 * Moves the object once at start to its parent's position plus localPosition.
 */
using UnityEngine;

public class AlwaysAbove : MonoBehaviour
{
    public Vector3 localPosition;

    void Start()
    {
        transform.position = transform.parent.position + localPosition;
    }

    void Update()
    {
    }
}
