/*
 * Faces the sprite along horizontal travel; once a piece, room or ground collider is within 2
 * units, it spawns a soldier there at z 0 and destroys itself.
 */
using UnityEngine;

public class ParaAmmo : Projectile {

	public GameObject soldierPrefab;

	bool firstHit = true;

	void Awake()
	{
		base.Awake ();
		rotate = false;
	}

    public new void FixedUpdate()
    {
		Vector3 localScale = transform.localScale;
		localScale.x = Mathf.Sign (GetComponent<Rigidbody2D> ().velocity.x);
		transform.localScale = localScale;

		int pieceLayer = 1 << LayerMask.NameToLayer ("Pieces") | 1 << LayerMask.NameToLayer ("Rooms") | 1 << LayerMask.NameToLayer ("Ground");
		var hit = Physics2D.OverlapCircle (transform.position, 2.0f, pieceLayer);
		// Destroy waits for the end of the frame, so the flag stops a second spawn in the
		// meantime.
		if (hit != null && firstHit) {
			firstHit = false;
			var soldier = Instantiate (soldierPrefab);
			var pos = transform.position;
			pos.z = 0.0f;
			soldier.transform.position = pos;
			Destroy (gameObject);
		}
	}
}
