/*
 * On impact, damages each soldier controller within splashRadius once, spawns the optional hit
 * effect, and has all effect handlers show effectType there before the ball destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireBall : PosTargetAmmoBase {
	public GameObject hitEffectTemplate;
	public EffectManager.EffectType effectType;

	override protected void OnHitTarget()
	{
		var mask = LayerMask.GetMask("Soldier");
		HashSet<SoldierBaseController> hitControllers = new HashSet<SoldierBaseController>();
		foreach (var col in Physics2D.OverlapCircleAll(transform.position, splashRadius, mask)) {
			// Colliders sit under the soldier, so the controller is read from the parent, and the
			// set stops a multi-collider soldier being damaged twice.
			var soldierBase = col.transform.parent.GetComponent<SoldierBaseController> ();
			if (soldierBase != null && !hitControllers.Contains (soldierBase)) {
				soldierBase.ApplyDamage (damage);
				hitControllers.Add (soldierBase);
			}
		}
		if (hitEffectTemplate != null) {
			var hit = Instantiate (hitEffectTemplate);
			hit.transform.position = transform.position;
		}
		GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>((x, y) => x.SpawnEffect(effectType, transform.position, splashRadius, 0.0f));
		Destroy (gameObject);
	}
}
