/*
 * Base for damageable pieces that add up forceTaken from collisions and direct hits and break once
 * it reaches forceToEndure. Damage from collisions is only resolved in FixedUpdate while the view
 * is Attack or Validate, whereas HitDamage resolves it at once. Pieces also keep a static
 * registry, are destroyed when they fall below y = -40, can be deleted by double-click in build
 * mode, and are targeted as Defender walls.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public abstract class DestroyablePiece : InputObject, ITargetHandler {
    
	public float forceToEndure = 10;
    public float minForceToCount = 0.1f;
    public float forceTaken;
    protected bool tutorialCantGoBelow25PercentHealth = false;
    protected bool tutorialCantTakeStructuralDamage = false;
    private bool broken;

    public string id;

    public string damagedSoundKey;
    public string crashSoundKey;

    protected new void Awake() {
        base.Awake();
        allPieces.Add(this);
    }

    protected new void OnDestroy() {
        base.OnDestroy();
        allPieces.Remove(this);
    }

    private static List<DestroyablePiece> allPieces = new List<DestroyablePiece>();

    public static List<DestroyablePiece> GetAllPieces() {
        List<DestroyablePiece> ret = new List<DestroyablePiece>();
        for (int i = 0; i < allPieces.Count; ++i) {
            ret.Add(allPieces[i]);
        }
        return ret;
    }

    protected virtual void Start() {
        // A GUID is assigned only when id is an empty string; a null id stays null.
        if (id != null && id.Length == 0) id = System.Guid.NewGuid().ToString();
    }

    protected virtual void Update() {
        // This path skips OnPieceDestroyed, so a piece that falls out of the world leaves no
        // rubble and plays no crash sound.
        if (transform.position.y < -40f) {
            DestroyPiece();
        }
    }

    public virtual void DoDeletePiece() {
        
    }

    protected override void DoOnDoubleClick() {
        if (GUIViewController.GetSingleton().currentViewMode != GUIViewController.ViewMode.BUILD) {
            return;
        }
        DoDeletePiece();
    }

    protected virtual void OnCollisionEnter2D(Collision2D collision) {
        
		Rigidbody2D rb = GetComponent<Rigidbody2D>();
		if (rb == null || rb.isKinematic) {
			return;
		}
		if (collision.gameObject.layer == LayerMask.NameToLayer("Soldier") || collision.gameObject.layer == LayerMask.NameToLayer("SoldierFeet")) {
			return;
		}

        // Damage equals the relative impact speed. With the tutorial cap, a hit may not push
        // forceTaken past 75% of endurance: endurance 10, 6 taken and a hit of 3 gives 9 > 7.5, so
        // the hit is cut to 1.5. If 7.5 has already been passed, the hit becomes 0.
        if (collision.relativeVelocity.magnitude > this.minForceToCount && !tutorialCantTakeStructuralDamage) {
            float damageReceived = collision.relativeVelocity.magnitude;
            if (tutorialCantGoBelow25PercentHealth && damageReceived + forceTaken > 0.75f*forceToEndure) {
                damageReceived = Mathf.Max(0f, 0.75f * forceToEndure - forceTaken);
            }
            // The damage sound plays only when a single hit exceeds 20% of endurance, for example
            // more than 2 for endurance 10.
            if (damageReceived > forceToEndure * 0.2f && damagedSoundKey != string.Empty) {
                BroadcastToAllGameObjectsWithInterface<IPlaySoundHandler>((x, y) => x.OnPlayWorldSoundEvent(damagedSoundKey, transform.position, 1f));
            }
			forceTaken += damageReceived;
            OnDamageReceived(damageReceived);
		}
	}

    public virtual void FixedUpdate() {
        if (GameViewBehaviour.currentGameView == GameViewController.GameView.Attack || GameViewBehaviour.currentGameView == GameViewController.GameView.Validate) {
            SolveDamage();
        }
    }

    public virtual void HitDamage(float damage, bool isStructural) {
        forceTaken += damage;
        OnDamageReceived(damage);

        if (damage > forceToEndure * 0.2f && damagedSoundKey != string.Empty) {
            BroadcastToAllGameObjectsWithInterface<IPlaySoundHandler>((x, y) => x.OnPlayWorldSoundEvent(damagedSoundKey, transform.position, 1f));
        }

        SolveDamage();
    }

    protected abstract void OnDamageReceived(float damage);

    public abstract List<ConnectionPoint> GetPoints();

    // Below is ITargetHandler

    public bool IsTargetable() {
        return true;
    }

    /// <summary>
    /// Returns true if any requested tag is Wall; an empty request returns false.
    /// </summary>
    public virtual bool HasAnyTargetingTag(params Target.TargetTag[] tags) {
        foreach (Target.TargetTag tag in tags) {
            if (tag == Target.TargetTag.Wall) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true only if every requested tag is Wall, so an empty request returns true.
    /// </summary>
    public virtual bool HasAllTargetingTags(params Target.TargetTag[] tags) {
        foreach (Target.TargetTag tag in tags) {
            if (tag != Target.TargetTag.Wall) {
                return false;
            }
        }
        return true;
    }

    public Target.Team GetTeam() {
        return Target.Team.Defender;
    }

    public GameObject GetGameObject() {
        // Unity's overloaded equality reports a destroyed component as null, so callers get null
        // instead of a destroyed object.
        if (this == null) {
            return null;
        }
        return gameObject;
    }

    public Rect GetAttackableRect() {
        // The rectangle has zero size, so it is just the piece's position.
        Vector3 pos = transform.position;
        return new Rect(pos.x, transform.position.y, 0, 0);
    }

    public void ApplyDamage(float amount) {
        HitDamage(amount, true);
    }

    private void SolveDamage() {
        // Reaching the endurance exactly is enough to break the piece. It breaks once, though the
        // destroy only takes effect at the end of the frame.
        if (forceTaken >= forceToEndure && !broken) {
            broken = true;
            OnPieceDestroyed();
            DestroyPiece();
        }
    }

    public virtual void OnPieceDestroyed() {
        BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>((x, y) => x.SpawnEffect(EffectManager.EffectType.BuildingRubble, transform.position, 1f, 0f));
        if (crashSoundKey != string.Empty) {
            BroadcastToAllGameObjectsWithInterface<IPlaySoundHandler>((x, y) => x.OnPlayWorldSoundEvent(crashSoundKey, transform.position, 1f));
        }
    }

    protected virtual void DestroyPiece() {
        ConstructionValidator.MaybeReportInvalid(this.transform);
        Destroy(gameObject);
    }
}
