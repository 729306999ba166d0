/*
 * Steers the dragon with physics forces toward a point on the base found by a downward box cast.
 * After it touches something on that run, it heads to a rest point 30 units above its spawn for
 * attackTime seconds and then casts again. Update handles targeting, force and model turning each
 * frame, and OnCollisionEnter2D switches it to the rest run.
 */
using UnityEngine;

public class DragonController : SoldierBaseController {

	Vector3? currentTarget;
	Vector3 startPos;
	Rigidbody2D rigid;
	float resetAt;
	bool resting;

	//for flying 
	public GameObject graphics;

	protected void Start() {
		base.Start ();
		startPos = transform.position + new Vector3 (0,30);
		rigid = GetComponent<Rigidbody2D> ();
		animator = GetComponentInChildren<Animator> ();
	}

	protected void Update() {
		base.Update ();
		animator.SetFloat ("hSpeed", rigid.velocity.magnitude);

		// Ending the rest clears the target, so the cast below picks a new one in this same frame.
		if (resting && Time.time > resetAt) {
			currentTarget = null;
			resting = false;
		}

		if (currentTarget == null 
			&& Time.time > resetAt) {
			int mask = 1 << LayerMask.NameToLayer ("Rooms") | 1 << LayerMask.NameToLayer ("Pieces");
			// A 1000-wide box swept 200 down from y=200 covers the whole base. On a miss hit.point
			// is the zero vector, so the dragon heads for the origin.
			var hit = Physics2D.BoxCast (new Vector2 (0, 200), new Vector2 (1000, 1), 0, -Vector2.up, 200, mask);
			currentTarget = hit.point;
		} 

		//movement
		Vector3 dir;
		if (currentTarget != null) {
			var delta = currentTarget.Value - transform.position;
			dir = delta;
			if (rigid.velocity.magnitude < movementSpeed) {
				//go away when near obstacles.
				var xDamp = Mathf.Sign (rigid.velocity.x) == Mathf.Sign(delta.x)?1:8;
				var yDamp = Mathf.Sign (rigid.velocity.y) == Mathf.Sign(delta.y)?1:8;
					
				var force = new Vector3 (delta.x * xDamp, delta.y * yDamp) * 12;
				rigid.AddForce (force);
			}
		} else {
			dir = rigid.velocity;
		}

		//rotations
		float step = 5.0f * Time.deltaTime;
		var newForward = Vector3.RotateTowards(graphics.transform.forward, dir, step, 0.0f);
		graphics.transform.rotation = Quaternion.LookRotation (newForward);
	}

	void OnCollisionEnter2D(Collision2D col) {
		if (resting) return;
		if (currentTarget != null 
			&& Time.time > resetAt) {
			currentTarget = startPos;
			resetAt = Time.time + attackTime;
			resting = true;
		}
	}

		

}
