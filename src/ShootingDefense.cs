/*
 * Defensive building feature that, during the Attack view, aims at the nearest attacking troop in
 * range and fires a projectile or a single particle at it. Init loads stats for the building
 * level. Update rescans for a target every half second, and FireAtTarget() gates shots on the
 * reload timer, then fires after attackDelay through FireAtTarget(target). worldAimTarget exposes
 * the aim point for turret animation. Freeze pauses all of this, and on destruction nearby bodies
 * are pushed away.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShootingDefense : BuildingFeature
{
    /// <summary>
    /// The hidden stats below are filled by BuildingConfigurations in Init, not in the inspector.
    /// </summary>
    [HideInInspector]
    public float reloadTime;
    [HideInInspector]
    public float maxRange;
    [HideInInspector]
    public float minRange;
    [HideInInspector]
    public float damage;
    [HideInInspector]
    public float splashRadius;
    [HideInInspector]
    public bool supportInDirect;
    [HideInInspector]
    public bool supportDirect;
    [HideInInspector]
    public float explosiveForce;

    public enum FireMode
    {
        ParticleSystem,
        Projectile
    }

    public Transform launchTransform;
    public List<Target.TargetTag> preferredTarget = new List<Target.TargetTag>();
    private ITargetHandler target;
    private bool frozen = false;
    private float freezeDuration = 1.0f;
    private float frozenAt = 0.0f;
    public FireMode fireMode;
    public bool requireLineOfSight;
    public GameObject projectilePrefab;
    public ParticleSystem projectileParticle;
    /// <summary>
    /// Starts at infinity, so the first shot is not held back by reloadTime.
    /// </summary>
    private float sinceLastFire = float.PositiveInfinity;
    private const float explosionRange = 10.0f;
	/// <summary>
	/// Null when there is no target; TurretAnimator reads it each frame to aim.
	/// </summary>
	public Vector3? worldAimTarget;
    public Animator modelAnimator;
    public float attackDelay;

    public override void Init()
    {
        int buildingLevel = GetBuilding().buildingLevel;
        
        BuildingConfigurations.SetDefensiveConfigs(this, buildingLevel);
    }

    public override void OnUpgradeFinished()
    {
        base.OnUpgradeFinished();
        Init();
    }

    private float runSince = 0.0f;

    void Update()
    {
        if (GameViewBehaviour.currentGameView != GameViewController.GameView.Attack)
            return;

        // While frozen nothing runs, including the reload timer below, so a freeze also delays the
        // next shot; it thaws once more than freezeDuration has passed since Freeze.
        if (frozen)
        {
            if ((Time.time - frozenAt) > freezeDuration)
            {
                frozen = false;
            }
            return;
        }

        if (isBuilt && !isUpgrading)
        {
            runSince += Time.deltaTime;
            if (runSince > 0.5f)
            {
                runSince = 0.0f;
                // Dropped every 0.5 s and found again only when supportDirect is set; otherwise
                // target stays null and the defense never fires.
                target = null;

                if (supportDirect)
                {
                    FindFireTarget();
                }
            }

            if (target != null)
            {
                FireAtTarget();
            }
        }
        sinceLastFire += Time.deltaTime;
    }

    private void FindFireTarget()
    {
        float dist = maxRange;
        worldAimTarget = null;
        // Candidates come from a maxRange circle around the building, but distance is measured
        // from launchTransform, and only those strictly between minRange and dist are kept, so the
        // nearest valid troop wins.
        foreach (var t in Target.GetTargetsWithAllTags(transform.position, maxRange, Target.Team.Attacker, new List<Target.TargetTag>() { Target.TargetTag.Troop}))
        {
            
            var targetDist = Vector3.Distance(launchTransform.position, t.GetGameObject().transform.position);
            if (targetDist < dist && targetDist > minRange)
            {
                target = t;
                dist = targetDist;
            }
        }
        
        if (target != null)
        {
			worldAimTarget= target.GetGameObject().transform.position;
        }
        else
        {
			worldAimTarget= null;
        }
    }

    private void FireAtTarget()
    {
        if (sinceLastFire < reloadTime) return;
        if(modelAnimator != null){
        	modelAnimator.SetTrigger("fire");
		}
        sinceLastFire = 0.0f;
		// The target field is read when the delay ends, not now, so a retarget or clear in between
		// changes or cancels the shot; the null checks in FireAtTarget(target) cover the cleared
		// case.
		DelayThenDo (attackDelay, delegate {
			FireAtTarget(target);
		});
    }
	public void DoFireEffect(Vector3 targetPos, float dist = 0){
		if (fireMode == FireMode.Projectile)
        {
            var projectileObj = GameObject.Instantiate<GameObject>(projectilePrefab);
            var projectile = projectileObj.GetComponent<PosTargetAmmoBase>();
            projectile.damage = damage;
            projectile.splashRadius = splashRadius;
            projectile.target = targetPos;
            projectileObj.transform.position = launchTransform.position;
        }
        else if (fireMode == FireMode.ParticleSystem)
        {
            // Lifetime is distance over speed, so the particle dies at the target; e.g. dist 12
            // and startSpeed 24 give 0.5 s.
            projectileParticle.startLifetime = dist / projectileParticle.startSpeed;
            projectileParticle.Emit(1);
        }
	}

    public virtual void FireAtTarget(ITargetHandler target)
    {
        if (target == null) return;
        var targetGameObject = target.GetGameObject();
        if (targetGameObject == null) return;
        var dist = Vector3.Distance(launchTransform.position, targetGameObject.transform.position);
        // Reports each shot, with the target's coordinates and distance, to IRecordEventHandler
        // components reached by BroadcastToHierarchy from this object.
        BroadcastToHierarchy<IRecordEventHandler>(gameObject, 
		                                          (x, y) => x.OnEventTriggered("FIRE", new Dictionary<string, string>() 
		{ { "targetX", target.GetGameObject().transform.position.x.ToString() }, 
                { "targetY", target.GetGameObject().transform.position.y.ToString() }, 
            	{ "targetZ", target.GetGameObject().transform.position.z.ToString() }, 
                { "dist", dist.ToString() } }));

        if (fireMode == FireMode.Projectile)
        {
            
			DoFireEffect(target.GetGameObject().transform.position);
            // This branch applies no damage itself, since the projectile got damage and
            // splashRadius in DoFireEffect; clearing the target makes the next shot wait for the
            // next rescan.
            this.target = null;
        }
        else if(fireMode == FireMode.ParticleSystem)
        {
			DoFireEffect(Vector3.zero, dist);
			// Damage lands after the same flight time the particle was given, so the hit and the
			// visual line up.
			DelayThenDo(dist / projectileParticle.startSpeed, 
			            () => target.ApplyDamage(damage));

            
        }
        
    }

    public override void StartConstruction()
    {
    }

    public override void AfterConstructed()
    {
        
    }

    public override bool OnClick()
    {
        return false;
    }

    public override void OnSelect()
    {
        BroadcastToAllGameObjectsWithInterface<IDefenseSelectHandler>((x, _) => x.OnDefenseSelected(this));
    }

    public override void OnDeselect()
    {
        BroadcastToAllGameObjectsWithInterface<IDefenseSelectHandler>((x, _) => x.OnDefenseDeselected());
    }

    public override void OnBuildingDestroyed()
    {
        var explosiveMask = 1 << LayerMask.NameToLayer("Pieces") | 1 <<  LayerMask.NameToLayer("Rooms") | 1 <<  LayerMask.NameToLayer("Soldier");
        foreach (var c in Physics2D.OverlapCircleAll(transform.position, explosionRange, explosiveMask))
        {
            if (c.gameObject != gameObject)
            {
                var otherBody = c.attachedRigidbody;
                var diff = otherBody.transform.position - transform.position;
                // distFactor runs from 1 at the centre to 0 at explosionRange. For example, a body
                // 2 units away gets factor 0.8.
                var distFactor = 1 - Vector2.Distance(otherBody.transform.position, transform.position) / explosionRange;
                // Pushes each other body away from the building, with the force applied at the
                // building's position.
                otherBody.AddForceAtPosition(diff.normalized * explosiveForce * distFactor, transform.position);
            }

        }

        BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>(
            (x, y) => x.SpawnEffect(EffectManager.EffectType.DefensiveRoomDestroy, transform.position, 1f, 0f));
    }

    public void Freeze(float time)
    {
        // A new freeze restarts the timer and replaces its length rather than adding to one in
        // progress.
        frozen = true;
        freezeDuration = time;
        frozenAt = Time.time;
        Debug.Log("HRRH!");
    }
}
