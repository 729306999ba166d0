/*
 * On impact, damages every DestroyablePiece on the Pieces or Rooms layers within splashRadius,
 * spawns the hit effect there and destroys the projectile.
 */
using UnityEngine;

public class WizardProjectile : PosTargetAmmoBase {

	public GameObject hitEffectTemplate;

	protected override void OnHitTarget(){
		// Shift binds tighter than |, so the mask holds both layer bits.
		int buildingLayer = 1 << LayerMask.NameToLayer ("Pieces") | 1 << LayerMask.NameToLayer ("Rooms");
		Collider2D[] cols = Physics2D.OverlapCircleAll (transform.position + Vector3.right * 0.1f, splashRadius, buildingLayer);
		foreach (Collider2D col in cols) {
			DestroyablePiece dpiece = col.transform.GetComponent<DestroyablePiece> ();
			if (dpiece != null) {
				dpiece.HitDamage (damage, false);
			}
		}
		GameObject hitEffect = Instantiate (hitEffectTemplate);
		hitEffect.transform.position = transform.position;
		Destroy (gameObject);
	}
}
