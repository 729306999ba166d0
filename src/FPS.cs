/*
 * Holds two private float fields and no methods.
 */
using UnityEngine;

public class FPS : MonoBehaviour {
    private float deltaTime = 0.0F;
    private float last = 0;
}
