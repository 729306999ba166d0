/*
 * Snaps this object to its parent's origin when it awakes.
 */
using UnityEngine;

public class SetLocalPositionToZeroOnAwake : MonoBehaviour {
    void Awake () {
        transform.localPosition = Vector3.zero;
    }
}
