/*
 * Sets a DestroyablePiece on fire in attack view: each physics step deals burnDamage per second as
 * structural damage, and after a second it tries to spread to the pieces and jointed bodies at its
 * connection points. Each neighbour catches with chance spreadFactor and starts burning at a
 * quarter of it, so chains weaken. The flame effect follows the piece and is left to wind down
 * when the piece is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

[RequireComponent(typeof(DestroyablePiece))]
public class Burnable : GameViewBehaviour
{
    /// <summary>
    /// Default chance, 6%, that each neighbour catches on a spread attempt.
    /// </summary>
    private const float startSpreadFactor = 0.06f;

    public GameObject burningEffectPrefab;

    private float spreadFactor;

    public float burnDamage = 1.5f;

    private DestroyablePiece piece;

    public bool burning;

	/// <summary>
	/// A spread attempt runs once sinceSpreadTick passes one second; TrySetFire clears spread when
	/// a neighbour stays unlit, so the attempt repeats every second.
	/// </summary>
	private float sinceSpreadTick;
	private bool spread = false;
	private bool attackMode = false;

	private GameObject burningEffect;
    // Use this for initialization
    void Start()
    {
        piece = GetComponent<DestroyablePiece>();
        // Read once, so a burning piece deals damage only if it started in attack view.
        attackMode = GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.ATTACK;
    }

    void FixedUpdate()
    {
        if (burning && attackMode)
        {
            sinceSpreadTick += Time.fixedDeltaTime;
			// With burnDamage 1.5 and a fixedDeltaTime of 0.02, each step deals 0.03, which is 1.5
			// per second.
			piece.HitDamage(Time.fixedDeltaTime * burnDamage, true);

			if (!spread && sinceSpreadTick > 1) {
				spread = true;
				sinceSpreadTick = 0;
				// propagate flames
				foreach (ConnectionPoint cp in piece.GetPoints()) {
					if (cp.primaryPoint != null) {
						MaybeSetFire(cp.primaryPoint);
					} else {
						MaybeSetFire(cp);
					}
				}
			}
        }

		if (burningEffect) {
			burningEffect.transform.position = this.transform.position;
			burningEffect.transform.rotation = this.transform.rotation;
		}
	}

	void MaybeSetFire(ConnectionPoint cp) {
		if (cp == null) {
			return;
		}

		// if there are combustible pieces connected to this point
		// there is no need to search further
		foreach (ConstructionPiece piece in cp.pieces) {
			if (!piece)
				continue;
			// One live piece without Burnable ends the whole method, so neither the pieces nor the
			// jointed bodies at this point are tried.
			if (piece.GetComponent<Burnable>() == null) {
				return;
			}
		}

		// light other construction pieces on fire
		foreach (ConstructionPiece piece in cp.pieces) {
			if (!piece)
				continue;
			
			Burnable burnable = piece.GetComponent<Burnable> ();
			TrySetFire (burnable);
		}

		// Bodies joined by breakable joints under the point are tried as well.
		foreach (BreakableBuildingJointController bjc in cp.GetComponentsInChildren<BreakableBuildingJointController>()) {
			if (bjc.controlledJoint.connectedBody == null) {
				continue;
			}
			Burnable burnable = bjc.controlledJoint.connectedBody.GetComponent<Burnable> ();
			TrySetFire (burnable);
		}
	}

	void TrySetFire(Burnable burnable) {
		if (burnable) {
			// Succeeds with chance spreadFactor: 0.06 gives 6%, and the new fire spreads at 0.015.
			// Pieces already burning ignore StartBurning and do not clear spread.
			if (Random.Range (0.0f, 1.0f) > 1 - spreadFactor) {
				burnable.StartBurning (spreadFactor*0.25f);
			}
			if (!burnable.burning) {
				spread = false;
			}
		}
	}
		

    public void StartBurning(float factor = startSpreadFactor)
    {
        // Only the first ignition counts, so its factor is kept.
        if (!burning)
        {
            spreadFactor = factor;
            burning = true;
            burningEffect = (GameObject)Instantiate(burningEffectPrefab);
            burningEffect.transform.position = this.transform.position;
            burningEffect.transform.rotation = this.transform.rotation;
            BroadcastToHierarchy<IRecordEventHandler>(gameObject, (x, y) => x.OnEventTriggered("START_BURNING", new Dictionary<string, string>()));
            
        }
    }

	protected override void OnDestroy() {
		base.OnDestroy();
		// The effect is not destroyed at once: it gets a Lifetime of 5 and its particle systems
		// stop emitting.
		if (burningEffect != null) {
			Lifetime lt = burningEffect.AddComponent<Lifetime>();
			lt.lifetime = 5;
			foreach(ParticleSystem ps in burningEffect.GetComponentsInChildren<ParticleSystem>()) {
				ps.Stop();
			}
		}
	}
}
