/*
 * Keeps the arrow pointed along its velocity each physics step and, on its first collision,
 * damages any struck soldier controller and then destroys itself.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {

	[HideInInspector]
	public float damage;
	bool hit = false;

	void Start()
	{
		FixedUpdate ();
	}

	void FixedUpdate()
	{
		Vector2 velocity = GetComponent<Rigidbody2D> ().velocity;

		bool right = false;
		if (velocity.x > 0) {
			right = true;
			velocity.y *= -1;
		}

		Quaternion rotation = Quaternion.LookRotation (velocity);
		var currentRot = rotation.eulerAngles;
		float rotateZ = right ? 180 : 0;
		// Rotating by target minus current z gives an absolute z angle; rightward flight adds 180
		// after mirroring y.
		transform.Rotate (0, 0, currentRot.x - transform.rotation.eulerAngles.z + rotateZ);
	}

	void OnCollisionEnter2D(Collision2D col)
	{
		if (hit) return;
		var controller = col.gameObject.GetComponent<SoldierBaseController> ();
		if (controller != null) {
			controller.ApplyDamage (damage);
		} 
		hit = true;
		Destroy (gameObject);
	}
}
