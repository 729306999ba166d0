/*
 * Each physics step, picks a defender target within visionRange, with preferred tags first and
 * then wider searches. It sets a move point near that target, spread out from other fliers, and
 * either steers there or stops and attacks once GetAttackTarget yields something. An attack plays
 * the animation, fires the particle after attackDelay, and after the particle's travel time
 * applies the attack type's area effect and the damage. The static allFliers list, kept from Awake
 * to OnDestroy, feeds FindFreeSpot, and the attack-ended callback holds the flier still.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Flier that keeps minDistanceToOtherFliers from the others and attacks through a delayed
/// projectile.
/// </summary>
public class FlyingSoldierController : SoldierBaseController, IAttackHandler {

	private Rigidbody2D rb;

	public Animator modelAnimator;
	public Transform modelTransform;
	public Vector2 lookDirectionTarget;

	/// <summary>
	/// Point the steering force pulls toward; Move or Stop recomputes it each step unless the
	/// tracked target has vanished.
	/// </summary>
	private Vector2 moveTarget;

	[SerializeField]
	public float minDistanceToOtherFliers = 3;

	/// <summary>
	/// Static, so every flier sees all the others when spacing itself in FindFreeSpot.
	/// </summary>
	private static List<FlyingSoldierController> allFliers = new List<FlyingSoldierController>();

	public ParticleSystem projectile;

	public float attackDelay;
	public string attackSoundKey;
	public string hitSoundKey;

	public enum AttackType
	{
		DirectDamage = 0,
		Ignite = 1,
		Freeze = 2
	}

	private float zLookOffset;
	bool attackEnded = false;

	/// <summary>
	/// Time of Awake; for the first 0.2 s the model turns 100 times faster, so it reaches its
	/// facing almost at once.
	/// </summary>
	private float awokenAt;

	public AttackType attackType;
	public float damageRadius;

	public enum ParticleMode
	{
		Projectile = 0,
		Vomit = 1
	}

	public ParticleMode particleMode;
	/// <summary>
	/// Non-null only while a vomit stream plays; FixedUpdate re-aims the particle system at it each
	/// step.
	/// </summary>
	private Vector2? vomitTarget;

	protected override void Awake()
	{
		base.Awake();

		rb = GetComponent<Rigidbody2D>();

		if(null == allFliers)
			allFliers = new List<FlyingSoldierController>();

		allFliers.Add(this);
		zLookOffset = Random.Range(0.0f, 2.0f);
		awokenAt = Time.time;
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        allFliers.Remove(this);
    }

    void FixedUpdate()
	{
        if (attackEnded)
        {
            this.rb.velocity = Vector2.zero;
            return;
        }

        // Move and Stop below choose moveTarget afresh, so this floor of 10 only holds in a step
        // where Move finds its target gone; fliers come down to rooms at any height.
        moveTarget.y = Mathf.Max(moveTarget.y, 10.0f);

        // A new search runs only when there is no tracked target or it is no longer targetable.
        if (trackedTarget == null || !trackedTarget.IsTargetable())
        {
            trackedTarget = Target.GetClosestTarget(transform.position, visionRange, Target.Team.Defender,
                preferredTarget, new List<Target.TargetTag>(){ Target.TargetTag.UndergroundRoom });

            // Look for targets through walls
            if (trackedTarget == null)
            {
                if (ignoreWalls)
                {
                    trackedTarget = Target.GetClosestTarget(transform.position, visionRange, Target.Team.Defender,
                        new List<Target.TargetTag>() { Target.TargetTag.Room }, new List<Target.TargetTag>() { Target.TargetTag.UndergroundRoom });
                }
                else
                {
                    trackedTarget = Target.GetClosestTarget(transform.position, visionRange, Target.Team.Defender,
                    new List<Target.TargetTag>(), new List<Target.TargetTag>() { Target.TargetTag.UndergroundRoom });                    
                }                
            }     
        }       

        if (trackedTarget == null)
        {
            Stop();
            modelAnimator.SetBool("moving", false);
        }
        else        
        {
            // At this point, it doesn't matter if their current attack target doesn't exist,
            // we'll pick a new one next frame anyway. Defenders will forget about attacking
            // if the target doesn't exist.

            modelAnimator.SetBool("moving", false);

            ITargetHandler attackTarget = GetAttackTarget(forceWallCheck: false);
            if (attackTarget == null)
            {
                Move();
                modelAnimator.SetBool("moving", true);
                lookDirectionTarget = moveTarget;
            }
            else
            {
                Stop();
                Attack(attackTarget);
                // The look point keeps the flier's own height, so the model turns level toward the
                // target.
                lookDirectionTarget = new Vector2(trackedTarget.GetGameObject().transform.position.x, transform.position.y);
            }
        }

        modelAnimator.SetBool("moving", rb.velocity.magnitude > 1.0f);

        Vector3 lookDirection = (Vector3)lookDirectionTarget + new Vector3(0.0f, 0.0f, -this.zLookOffset) - transform.position;
        Vector3 lookDirectionNormalized = lookDirection.normalized;
        // Turn rate is π/2 radians per second; with a 0.02 s step that is about 0.031 radians per
        // step.
        modelTransform.forward = Vector3.RotateTowards(modelTransform.forward, lookDirectionNormalized, Time.deltaTime * Mathf.PI * 0.5f * (Time.time - this.awokenAt < 0.2f ? 100.0f : 1.0f), float.PositiveInfinity);
        // When facing within 90 degrees of the look point, the flier is pushed toward moveTarget;
        // otherwise it brakes against its velocity with ten times that force. For example, speed
        // 5, step 0.02 and mass 1 give 2 forward or 20 braking.
        if (Vector2.Angle(modelTransform.forward, lookDirectionNormalized) < 90.0f)
            rb.AddForce((moveTarget - rb.position).normalized * movementSpeed * Time.deltaTime * 20.0f * rb.mass);
        else
            rb.AddForce(-rb.velocity.normalized * movementSpeed * Time.deltaTime * 200.0f * rb.mass);

        if (this.vomitTarget.HasValue)
        {
            projectile.transform.forward = ((Vector3)this.vomitTarget.Value - projectile.transform.position).normalized;
        }
    }

    protected override bool Attack(ITargetHandler target)
	{
		// Returns false with no side effects while cooling down or with no target; true means the
		// attack was queued.
		if (this.attackCooldown > 0.0f)
			return false;

		if (null == target)
			return false;

		this.canMove = true;

		Rect targetRect = target.GetAttackableRect();
		// A random point inside the target's attackable rect, so repeated shots land at different
		// spots.
		Vector2 hitSpot = new Vector2(Random.Range(targetRect.xMin, targetRect.xMax), Random.Range(targetRect.yMin, targetRect.yMax));

		DoAttackAnimations();
        GameViewBehaviour.BroadcastToHierarchy<IRecordEventHandler>(
                        gameObject,
                        (x, y) => x.OnEventTriggered("START_ATTACK", new Dictionary<string, string>()));

        DelayThenDo(attackDelay, () =>
        {
			// Travel time comes from the particle's own speed, e.g. 12 units at startSpeed 24
			// gives 0.5 s; DoAttackEffects sets the particle lifetime to the same value.
			float delay = Vector3.Distance(hitSpot, this.projectile.transform.position) / this.projectile.startSpeed;
            DoAttackEffects(hitSpot, delay);
            GameViewBehaviour.BroadcastToHierarchy<IRecordEventHandler>(
                        gameObject,
                        (x, y) => x.OnEventTriggered("ATTACK",
                            new Dictionary<string, string> { { "hitSpotX", hitSpot.x.ToString() },
                                                             { "hitSpotY", hitSpot.y.ToString() },
                                                             { "delay", delay.ToString() } }));

			DelayThenDo (delay, () => {
				// The target may have been destroyed during the two delays; in that case neither
				// the effect nor the damage applies.
				if(target.GetGameObject() != null)
				{
					switch(attackType)
					{
					// No area effect; like every type, this one still receives the damage applied
					// after the switch.
					case AttackType.DirectDamage:
						break;
					case AttackType.Ignite:
						// Burnables within damageRadius of the target are lit only if the ray from
						// the flier to each one meets nothing but Burnable colliders.
						int mask = 1 << LayerMask.NameToLayer ("Rooms") | 1 << LayerMask.NameToLayer ("Pieces");
						var cols = Physics2D.OverlapCircleAll (target.GetGameObject ().transform.position, damageRadius, mask);
						foreach (var col in cols) {
							var burnable = col.GetComponent<Burnable> ();
							if (burnable) {
								//make sure that there are no obstacles.
								bool flameFree = true;
								foreach (var hit in Physics2D.RaycastAll(transform.position, burnable.transform.position - transform.position, Vector3.Distance(transform.position, burnable.transform.position), mask)) {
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
						break;
					// Uses the same line-of-sight check for shooting defenses, which are frozen
					// for 0.5.
					case AttackType.Freeze:
						int mask2 = 1 << LayerMask.NameToLayer ("Rooms") | 1 << LayerMask.NameToLayer ("Pieces");
						var cols2 = Physics2D.OverlapCircleAll (target.GetGameObject ().transform.position, damageRadius, mask2);
						foreach (var col in cols2) {
							var shootingDefense = col.GetComponent<ShootingDefense> ();
							if (shootingDefense) {
								//make sure that there are no obstacles.
								bool freeze = true;
								foreach (var hit in Physics2D.RaycastAll(transform.position, shootingDefense.transform.position - transform.position, Vector3.Distance(transform.position, shootingDefense.transform.position), mask2)) {
									if (hit.collider.gameObject.GetComponent<ShootingDefense> () == null) {
										freeze = false;
										break;
									}
								}
								if (freeze) {
									shootingDefense.Freeze (0.5f);
								}
							}
						}
						break;
					}
					target.ApplyDamage (damage);
				}
			});
		});

		// The cooldown starts when the attack is queued, not when the damage lands.
		this.attackCooldown = attackTime;
		
		return true;
	}

    public void DoAttackAnimations()
    {
        this.modelAnimator.SetTrigger("attack");
    }

    public void DoAttackEffects(Vector2 hitSpot, float delay)
    {
        // Aims the emitter at the hit spot; its lifetime equals the travel time, so the particle
        // ends on arrival.
        projectile.transform.forward = ((Vector3)hitSpot - projectile.transform.position).normalized;

		projectile.startLifetime = delay;
        switch (particleMode)
        {
            case ParticleMode.Projectile:
                projectile.Emit(1);
                break;
            case ParticleMode.Vomit:
                // A vomit stream plays for 0.5 s, and vomitTarget keeps it aimed while the flier
                // moves.
                vomitTarget = hitSpot;
                projectile.Play();
                this.DelayThenDo(0.5f, () => { projectile.Stop(); this.vomitTarget = null; });
                break;
        }

        GameViewBehaviour.PlayWorldSoundEvent(attackSoundKey, transform.position, 1.0f);

        DelayThenDo(delay, () =>
        {
            GameViewBehaviour.PlayWorldSoundEvent(hitSoundKey, hitSpot, 1.0f);
        });
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.position, moveTarget);

        var attackTarget = GetAttackTarget(false);
        if (attackTarget != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, attackTarget.GetGameObject().transform.position);
            Gizmos.color = Color.white;
        }
    }

    void Move()
    {
        this.canMove = true;

        // A vanished target is dropped, and moveTarget is left as it was.
        if (trackedTarget == null || trackedTarget.GetGameObject() == null)
        {
            trackedTarget = null;
            return;
        }

        // The point lies attackRange - 1 beyond the target on the line from the flier before
        // spacing is applied. For example, flier (0,20), target (10,20) and attackRange 5 give
        // (14,20).
        moveTarget = FindFreeSpot((Vector2)trackedTarget.GetGameObject().transform.position + ((Vector2)trackedTarget.GetGameObject().transform.position - rb.position).normalized * (attackRange - 1.0f));

        // A room or piece within minDistanceToOtherFliers toward that point cancels movement and
        // holds the flier where it is.
        RaycastHit2D obstacleHit = Physics2D.Raycast(transform.position, (moveTarget - (Vector2)transform.position).normalized, minDistanceToOtherFliers, 
            1 << LayerMask.NameToLayer("Pieces") | 1 << LayerMask.NameToLayer("Rooms"));

        if (obstacleHit.collider != null)
        {
            canMove = false;
            moveTarget = transform.position;
        }

        lookDirectionTarget = trackedTarget.GetGameObject().transform.position;
    }

    void Stop()
    {
        // Holds the current position, nudged away from nearby fliers, unless a room or piece lies
        // in that direction.
        moveTarget = FindFreeSpot(rb.position);
        RaycastHit2D obstacleHit = Physics2D.Raycast(transform.position, (moveTarget - (Vector2)transform.position).normalized, minDistanceToOtherFliers, 
            1 << LayerMask.NameToLayer("Pieces") | 1 << LayerMask.NameToLayer("Rooms"));

        if (obstacleHit.collider != null)
            moveTarget = transform.position;
    }

    Vector2 FindFreeSpot(Vector2 target)
    {
        // 'target' is where we want to go

        Vector2 result = target;        // 'result' is where we'll end up after accounting for any other fliers in the way

        // Each push starts from the already shifted result, so list order matters; a flier exactly
        // on result has a zero direction and adds no push.
        foreach (var flier in allFliers)
        {
            if (flier == this)
                continue;

            var otherTarget = flier.transform.position;

            float dist = Vector2.Distance(result, otherTarget);

            // Pushes to 2 beyond the minimum, e.g. minimum 3 and distance 1 move result 4 further
            // away, to a distance of 5.
            if (dist < minDistanceToOtherFliers)
                result += (result - (Vector2)otherTarget).normalized * (minDistanceToOtherFliers - dist + 2.0f);
        }

        return result;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Touching soldiers or their feet never counts; any other impact faster than
        // minForceToCount adds this flier's damage value to forceTaken.
        if (collision.gameObject.layer == LayerMask.NameToLayer("Soldier") || collision.gameObject.layer == LayerMask.NameToLayer("SoldierFeet"))
            return;

        if (collision.relativeVelocity.magnitude > minForceToCount)
        {
            forceTaken += damage;
        }
    }

    public void OnAttackStarted(AttackManager attackManager)
    {
    }

    public void OnAttackEnded(AttackManager attackManager, bool victory)
    {
        this.attackEnded = true;
    }

    public void OnStarAchieved(int stars)
    {
    }
}
