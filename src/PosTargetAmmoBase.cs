using UnityEngine;

/// <summary>
/// Ammo that flies straight to a position, set after it is spawned, and hits there.
/// </summary>
public abstract class PosTargetAmmoBase : MonoBehaviour
{
	[HideInInspector]
	public float damage;
	[HideInInspector]
	public float splashRadius;
	[HideInInspector]
	public Vector3 target;

	/// <summary>
	/// Units per second.
	/// </summary>
	public float speed = 15;

	protected abstract void OnHitTarget();

	void Update()
	{
		transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
		if (transform.position == target)
		{
			// Hits once; the subclasses destroy the ammo.
			enabled = false;
			OnHitTarget();
		}
	}
}
