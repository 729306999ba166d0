/*
 * Shared behaviour for attacking soldiers. Each soldier registers as a target, loads its stats for
 * its type and upgrade level from configuration, counts down its attack cooldown, and dies when
 * accumulated damage exceeds its hit points. GetAttackTarget raycasts toward the tracked target
 * and returns the nearest target handler in the way, which subclasses pass to Attack. Creation and
 * destruction are announced to every IUnitCreatedHandler. In replay view mode, registration, stat
 * loading and updates are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using Ionic.Zip;
using UnityEngine.EventSystems;

public abstract class SoldierBaseController : GameViewBehaviour, ITargetHandler
{
    /// <summary>
    /// Total damage from attacks and collisions; it only grows, and death is judged against
    /// healthPoints.
    /// </summary>
    public float forceTaken = 0;
    public SoldierType type;
    float freezedFor = 0;
    public int level = 0;

    public float healthPoints;
    protected float movementSpeed;
    protected float attackTime;
    protected float damage;
    protected float attackRange;
    public float visionRange;
    protected List<Target.TargetTag> preferredTarget;
    public Rect attackableRect;

    protected float attackCooldown = 0;
    const float hitRange = 2f;

    protected ITargetHandler trackedTarget = null;
    protected bool ignoreWalls = false;
    protected bool canMove;

    /// <summary>
    /// Collision speed a hit must exceed to count as damage; subclasses use it.
    /// </summary>
    protected float minForceToCount = 10;

    public enum SoldierType
    {
        WARRIOR,
        WIZARD,
        YETI,
        DRAGON,
        WHELP,
        FIRE_DRAGON,
        ICE_DRAGON,
        BOLT_DRAGON,
    }
    [HideInInspector] protected List<Target.TargetTag> targetTags = new List<Target.TargetTag>();
    /// <summary>
    /// Maps a soldier type to the launcher ammo type, which is the key for upgrade level and troop
    /// configuration; an unmapped type throws.
    /// </summary>
    static AerialLauncher.AmmoType GetAmmoType(SoldierType type)
    {
        switch(type)
        {
        case SoldierType.WARRIOR: return AerialLauncher.AmmoType.WARRIOR;
        case SoldierType.WIZARD: return AerialLauncher.AmmoType.WIZARD;
        case SoldierType.YETI: return AerialLauncher.AmmoType.YETI;
        case SoldierType.DRAGON: return AerialLauncher.AmmoType.DRAGON;
        case SoldierType.WHELP: return AerialLauncher.AmmoType.WHELP;
        case SoldierType.ICE_DRAGON: return AerialLauncher.AmmoType.ICE_DRAGON;
        case SoldierType.FIRE_DRAGON: return AerialLauncher.AmmoType.FIRE_DRAGON;
        case SoldierType.BOLT_DRAGON: return AerialLauncher.AmmoType.BOLT_DRAGON;
        default: throw new UnityException();
        }
    }

	protected override void Awake ()
	{
		// In replay mode the soldier neither runs the base Awake nor registers as a target.
		if (GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.REPLAY) {
			return;
		}

		base.Awake ();

		Target.TargetCreated (this);
	}

    protected void Start()
    {
         
		if (GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.REPLAY) {
			return;
		}

        // The level must be read first, because the configuration is looked up per ammo type and
        // level.
        level = UpgradeManager.GetSingleton().GetTroopLevel(GetAmmoType(type));
        
        var troopConfig = Configurations.GetSingleton().GetTroopConfigurations(
            GetAmmoType(type), level);

        healthPoints = troopConfig.hitpoints;
        attackTime = troopConfig.attackSpeed;
        damage = troopConfig.damage;
        movementSpeed = troopConfig.movementSpeed;
        attackRange = troopConfig.attackRange;
        preferredTarget = troopConfig.preferredTargetsArray;
        // The list is replaced rather than appended to, so only the configured tags apply.
        targetTags = new List<Target.TargetTag>();
        targetTags.AddRange(troopConfig.targetTagsArray);
        ignoreWalls = troopConfig.ignoreWalls;

        GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IUnitCreatedHandler>(
            (x, y) => x.OnUnitCreated(this));
    }

    protected void Update()
    {
		if (GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.REPLAY) {
			return;
		}

        var pos = transform.position;
        // A soldier that has fallen below y -40 is destroyed.
        if (pos.y < -40)
        {
            Destroy(gameObject);
        }
        if (trackedTarget != null && trackedTarget.GetGameObject() != null)
        {
            // A target that drops below y 0 is released so a new one can be chosen.
            if (trackedTarget.GetGameObject().transform.position.y < 0)
            {
                trackedTarget = null;
            }
        }
        // The cooldown falls by one per second of frame time and stops at 0.
        attackCooldown = Mathf.MoveTowards(attackCooldown, 0, Time.deltaTime);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Target.TargetDestroyed(this);

        GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IUnitCreatedHandler>(
            (x, y) => x.OnUnitDestroyed(this));
    }

    public void OnSoldierDestroyed()
    {
        GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>(
            (x, y) => x.SpawnEffect(EffectManager.EffectType.SoldierDeath, transform.position, 1, 0));

        Destroy(gameObject);
    }

    /// <summary>
    /// Casts from this soldier toward the tracked target, up to attackRange, and returns the
    /// nearest hit whose rigidbody carries an ITargetHandler. That may be a wall or room in the way
    /// rather than the target. A tracked target whose object is gone is cleared first.
    /// </summary>
    protected ITargetHandler GetAttackTarget(bool forceWallCheck = false)
    {
        if (trackedTarget == null)
        {
            return null;
        }
        if (trackedTarget.GetGameObject() == null)
        {
            trackedTarget = null;
            return null;
        }

        int layerMask;
        // Pieces are included unless the soldier ignores walls; a forced check also includes them
        // when canMove is false.
        if (!ignoreWalls || (forceWallCheck && !canMove))
        {
            layerMask = (1 << LayerMask.NameToLayer("Pieces"))
                    | (1 << LayerMask.NameToLayer("Rooms"))
                    | (1 << LayerMask.NameToLayer("RoomFloors"));
        }
        else
        {
            layerMask = (1 << LayerMask.NameToLayer("Rooms"))
                   | (1 << LayerMask.NameToLayer("RoomFloors"));
        }

        var hits = Physics2D.RaycastAll(transform.position,
            (trackedTarget.GetGameObject().transform.position - transform.position).normalized,
            attackRange,
            layerMask);
        var hitList = new List<RaycastHit2D>();
        hitList.AddRange(hits);
        if (hitList.Count == 0)
        {
            // A wall-ignoring soldier that hit nothing retries once with forceWallCheck set; the
            // retry skips this branch, so recursion stops at one level.
            if (ignoreWalls && !forceWallCheck)
            {
                return GetAttackTarget(true);
            }
            return null;
        }

        // Sorted nearest first, so the first handler found is the closest obstacle or target along
        // the ray.
        hitList.Sort((hit1, hit2) => Vector2.Distance(transform.position, hit1.point) < Vector2.Distance(transform.position, hit2.point)?-1:1);

        foreach (var hit in hitList)
        {
            var handler = hit.rigidbody.GetComponent<ITargetHandler>();
            if (handler != null)
            {
                return handler;
            }
        }

        return null;
    }

    /// <summary>
    /// Fails while on cooldown or with no target; otherwise it deals damage once and restarts the
    /// cooldown at attackTime.
    /// </summary>
    protected virtual bool Attack(ITargetHandler target)
    {
        if (attackCooldown > 0)
        {
            return false;
        }

        if (target == null)
        {
            return false;
        }

        target.ApplyDamage(damage);
        attackCooldown = attackTime;
        return true;
    }

    public void ApplyDamage(float damage)
    {
        this.forceTaken += damage;
        CheckForDeath();
    }

	public void FreezeFor(float time) {
		freezedFor = time;
	}

    /// <summary>
    /// The Unity null comparison catches a destroyed component. Death needs forceTaken strictly
    /// above healthPoints: with 100 hit points, 100 survives and 100.5 dies.
    /// </summary>
    protected void CheckForDeath()
    {
        if (this == null)
        {
            return;
        }
        if (forceTaken > healthPoints)
        {
            OnSoldierDestroyed();
        }
    }

    public bool IsTargetable()
    {
        return gameObject != null;
    }

    /// <summary>
    /// An empty tag list gives false here but true in HasAllTargetingTags.
    /// </summary>
    public bool HasAnyTargetingTag(params Target.TargetTag[] tags)
    {
        foreach (var tag in tags)
        {
            if (targetTags.Contains(tag))
            {
                return true;
            }
        }
        return false;
    }

    public bool HasAllTargetingTags(params Target.TargetTag[] tags)
    {
        foreach (var tag in tags)
        {
            if (!targetTags.Contains(tag))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Every soldier is on the attacking team.
    /// </summary>
    public Target.Team GetTeam()
    {
        return Target.Team.Attacker;
    }

    /// <summary>
    /// Returns null once the component is destroyed, through Unity's overloaded null check.
    /// </summary>
    public GameObject GetGameObject()
    {
        if (this == null)
        {
            return null;
        }
        return gameObject;
    }

    public Rect GetAttackableRect()
    {
        // Width and height are set before center, because setting center moves the rect while
        // keeping its size. A rect centred at (0, 1) on a soldier at (5, 2) becomes centred at (5,
        // 3).
        return new Rect {
            width = attackableRect.width,
            height = attackableRect.height,
            center = (Vector2)transform.position + attackableRect.center
        };
    }
}
