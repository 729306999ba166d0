/*
 * On impact, damages each soldier controller within splashRadius and freezes it for 2 seconds,
 * then spawns the hit effect and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class IceBall : PosTargetAmmoBase {
	public GameObject hitEffectTemplate;

	override protected void OnHitTarget()
	{
		var mask = LayerMask.GetMask("Soldier");
		// Several colliders of one soldier share a parent controller; the set limits that soldier
		// to one hit and one freeze.
		HashSet<SoldierBaseController> hitControllers = new HashSet<SoldierBaseController>();
		foreach (var col in Physics2D.OverlapCircleAll(transform.position, splashRadius, mask)) {
			var soldierBase = col.transform.parent.GetComponent<SoldierBaseController> ();
			if (soldierBase != null && !hitControllers.Contains (soldierBase)) {
				soldierBase.ApplyDamage (damage);
				soldierBase.FreezeFor (2.0f);
				hitControllers.Add (soldierBase);
			}
		}
		var hit = Instantiate (hitEffectTemplate);
		hit.transform.position = transform.position;
		Destroy (gameObject);
	}
}
