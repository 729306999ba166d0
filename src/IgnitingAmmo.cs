/*
 * On any collision, sets burning every Burnable room or piece within 1.5 units that has a clear
 * line from the ammo, then spawns the hit effect; the ammo itself stays.
 */
using UnityEngine;

public class IgnitingAmmo : MonoBehaviour {

	public GameObject hitEffect;

	float radius = 1.5f;

	void Explode()
	{
		var layerMask = 1 << LayerMask.NameToLayer ("Rooms") | 1 << LayerMask.NameToLayer ("Pieces");
		var cols = Physics2D.OverlapCircleAll(transform.position, radius, layerMask);
		foreach (var col in cols) {
			var burnable = col.GetComponent<Burnable> ();
			if (burnable) {
				//make sure that there are no obstacles.
				bool flameFree = true;
				// Any room or piece on the ray that is not Burnable blocks the flame; Burnable
				// colliders along the path do not.
				foreach (var hit in Physics2D.RaycastAll(transform.position, burnable.transform.position - transform.position, Vector3.Distance(transform.position, burnable.transform.position), layerMask)) {
					if (hit.collider.gameObject.GetComponent<Burnable> () == null) {
						flameFree = false;
						break;
					}
				}
				if (flameFree) {
					burnable.StartBurning (0.06f);
				}
			}
		}
		var effect = Instantiate (hitEffect);
		effect.transform.position = transform.position;
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		Explode ();
	}
}
