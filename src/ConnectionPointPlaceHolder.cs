/*
 * Destroys its own GameObject on Awake, so it never persists at runtime.
 */
using UnityEngine;

public class ConnectionPointPlaceHolder : MonoBehaviour {

	public GameObject connectionPointPrefab;

	public float breakForce;
	public float breakAngle;
	public float motorTorque;

	void Awake () {
		Destroy(this.gameObject);
	}
}
