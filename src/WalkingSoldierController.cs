/*
 * Walking attacker that, each physics step, either picks the nearest defender Room as its target
 * or moves toward and attacks the current one. GetAttackTarget supplies the closest target handler
 * on the line to the target. If that handler is the target and it is in reach, the soldier stands
 * and attacks; otherwise it walks using rigidbody forces. Standing still too long sends it to
 * HandleStuck, which attacks a nearby destroyable piece or jumps. Contact flags set by
 * OnCollisionStay2D for the foot, mid and head colliders steer walking and jumping, and collisions
 * also add damage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using Ionic.Zip;

public abstract class WalkingSoldierController : SoldierBaseController
{
    public ITargetHandler currentTarget = null;
    protected ITargetHandler ignoredTarget = null;
    protected ITargetHandler closestObject = null;
    public DestroyablePiece objectToDamage = null;

    public GameObject footCollider;
    public GameObject headCollider;
    public GameObject midCollider;

    public GameObject graphic;

    /// <summary>
    /// Seconds with horizontal speed at or below 0.3; reset to a small random value when the
    /// soldier moves.
    /// </summary>
    float notMovingFor = 0;

    bool footContact = false;
    bool midContact = false;
    bool headContact = false;
    bool soldierContact = false;

    /// <summary>
    /// Fixed time of the last reset of midContact and soldierContact, which are cleared every 0.1 s
    /// instead of every step.
    /// </summary>
    float lastClearance = 0;

    /// <summary>
    /// Reach used for hit-distance and stuck checks, set in each subclass's Start.
    /// </summary>
    protected float range;
    /// <summary>
    /// Seconds since the last attack, compared with attackTime in FixedUpdate.
    /// </summary>
    private float sinceAttack = 0;

    protected bool attacking = false;
    /// <summary>
    /// Lets the attack animation be cleared on the step after it was triggered.
    /// </summary>
    bool didAttackLastTick = false;

    static AerialLauncher.AmmoType GetAmmoType(SoldierType type)
    {
        switch(type)
        {
        case SoldierType.WARRIOR: return AerialLauncher.AmmoType.WARRIOR;
        case SoldierType.WIZARD: return AerialLauncher.AmmoType.WIZARD;
        case SoldierType.YETI: return AerialLauncher.AmmoType.YETI;
        case SoldierType.DRAGON: return AerialLauncher.AmmoType.DRAGON;
        default: throw new UnityException();
        }
    }

    // Use this for initialization
    protected void Start()
	{
        base.Start();
        Vector3 pos = graphic.transform.position;
        // Only the graphic child is offset, so sprites spread out visually while the physics body
        // stays where it is.
        pos.z += UnityEngine.Random.Range(-1f, 2.6f);

        pos.x += UnityEngine.Random.Range(-0.4f, 0.4f);

        graphic.transform.position = pos;
    }

    private void FixedUpdate()
    {
        // Cleared each step and set again only when the target, or a piece found while stuck, is
        // in reach.
        attacking = false;
        if (currentTarget == null || !currentTarget.IsTargetable())
        {
            LookForTarget();
        }
        else
        {
            bool withinHitDistance = false;
            // GetAttackTarget looks along the line to trackedTarget, the target being walked to.
            trackedTarget = currentTarget;
            // closestObject may be a piece in the way; the attack and the stuck handling act on
            // it.
            closestObject = GetAttackTarget();

            if (currentTarget != null)
            {
                var target = currentTarget.GetGameObject().transform.position;
                // Distances use only x and y.
                target.z = 0;
                var pos = transform.position;
                pos.z = 0;
                if (closestObject != null && closestObject.GetGameObject() == currentTarget.GetGameObject())
                {
                    // In reach if the centre is within range, or the point range away along the
                    // direction lies inside the target's attackable rect.
                    if (Vector3.Distance(pos, target) < range ||
                        currentTarget.GetAttackableRect().Contains(pos + (target - pos).normalized * range))
                    {
                        withinHitDistance = true;
                        var objectToDamage = currentTarget.GetGameObject().GetComponent<DestroyablePiece>();
                        if (objectToDamage != null)
                        {
                            this.objectToDamage = objectToDamage;
                            attacking = true;
                        }
                    }
                }


            }

            // An attacking soldier stops moving; otherwise MoveCloser runs, and it may set
            // attacking through HandleStuck.
            if (!attacking)
            {
                MoveCloser(withinHitDistance);
            }
			

            // The foot and head flags are rebuilt by OnCollisionStay2D before the next step, so
            // they reflect only current contact.
            footContact = false;
            headContact = false;
        }


        if (lastClearance + 0.1f < Time.fixedTime)
        {
            lastClearance = Time.fixedTime;
            midContact = false;
            soldierContact = false;
        }

        // Ends the attack animation one step after it started.
        if (didAttackLastTick)
        {
            didAttackLastTick = false;
            GetComponentInChildren<SoldierAnimator>().ClearAttack();
        }
        // Needs more than attackTime since the last swing and also a finished cooldown inside
        // Attack. The target is closestObject, which may be a blocking piece rather than
        // currentTarget.
        if (attacking && sinceAttack > attackTime)
        {
            Attack(closestObject);
            GetComponentInChildren<SoldierAnimator>().DoAttack();
            didAttackLastTick = true;
            sinceAttack = 0;
        }

        // Inside FixedUpdate, Unity reports the fixed step as deltaTime.
        sinceAttack += Time.deltaTime;
    }

    /// <summary>
    /// Scans defender targets tagged Room at any distance. It keeps the nearest one that is not
    /// ignoredTarget and is either more than 1 to the side or less than 2 above: a room 0.5 right
    /// and 3 up is skipped, and one 3 right and 3 up is kept.
    /// </summary>
    void LookForTarget()
    {
        float distance = float.PositiveInfinity;
        Vector3 position = transform.position;
        float visionRange = float.PositiveInfinity; // vision range is inifinity because when spawned because soldier is on the walls
        foreach (var t in Target.GetTargetsWithAllTags(position, visionRange, Target.Team.Defender, new List<Target.TargetTag>{Target.TargetTag.Room}))
        {
            if (t == null)
            {
                continue;
            }

            var newDistance = Vector3.Distance(transform.position, t.GetGameObject().transform.position);

            if (t != ignoredTarget && newDistance < distance)
            {
                var diff = t.GetGameObject().transform.position - transform.position;
                if (Mathf.Abs(diff.x) > 1 || diff.y < 2)
                {
                    currentTarget = t;
                    distance = newDistance;
                }
            }
        }

        // If nothing qualified, the ignored target is taken back; ignoredTarget is then cleared
        // either way.
        if (currentTarget == null && ignoredTarget != null)
        {
            currentTarget = ignoredTarget;
        }
        ignoredTarget = null;
    }

    protected virtual void MoveCloser(bool canHitTarget)
    {
        float dt = Time.fixedDeltaTime;

        var diff = currentTarget.GetGameObject().transform.position - transform.position;

        // Within 0.5 horizontally the soldier stops moving sideways and waits; otherwise it turns
        // and pushes.
        if (Mathf.Abs(diff.x) > 0.5f)
        {

            RotateTowardsTarget(diff.x);

            if (footContact)
            {
                // The force is speed times mass over the step, so one step changes velocity by
                // movementSpeed. Speed 2, mass 1 and step 0.02 give a force of 100 and a change of
                // 2 units per second. Without foot contact the push uses 0.1 instead.
                GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(diff.x, 0).normalized * movementSpeed * GetComponent<Rigidbody2D>().mass / (Time.fixedDeltaTime));

            }
            else
            {
                GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(diff.x, 0).normalized * 0.1f * GetComponent<Rigidbody2D>().mass / (Time.fixedDeltaTime));
            }

        }
        else
        {
            var velocity = GetComponent<Rigidbody2D>().velocity;
            velocity.x = 0;
            GetComponent<Rigidbody2D>().velocity = velocity;

            // A target more than 2 above that cannot be hit after 0.3 s standing still is dropped,
            // so LookForTarget runs on the next step.
            if (
                diff.y > 2 && notMovingFor > 0.3f && !canHitTarget)
            {
                currentTarget = null;
            }
        }
        if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) <= 0.3f)
        {
            notMovingFor += dt;
        }
        else
        {
            notMovingFor = UnityEngine.Random.Range(-0.1f, 0.1f);
        }
        // After 0.5 s of near-zero horizontal speed the soldier tries to get unstuck.
        if (notMovingFor > 0.5f)
        {
            HandleStuck(diff.x);
        }
    }

	protected virtual void RotateTowardsTarget(float diffX)
    {
        // Flips the sign of localScale.x to face the target; callers pass an offset larger than
        // 0.5, so the sign is never 0.
        float direction = Mathf.Sign(diffX);


        if (Mathf.Sign(transform.localScale.x) != direction)
        {
            var scale = transform.localScale;
            scale.x *= -1;
            transform.localScale = scale;
        }
    }

    protected virtual void HandleStuck(float diffX)
    {
        bool movedAway = false;
        // A remembered obstacle farther away than range no longer counts, and a new one is
        // searched for.
        if (closestObject != null)
        {
            var target = closestObject.GetGameObject().transform.position;
            target.z = 0;
            var pos = transform.position;
            pos.z = 0;
            movedAway = Vector3.Distance(pos, target) > range;
        }

        if (closestObject == null || movedAway)
        {
            float distance = Mathf.Infinity;
            int layerMask = (1 << LayerMask.NameToLayer("Pieces"));
            // A zero-length circle cast of radius 2 acts as an overlap test; the nearest
            // DestroyablePiece by hit point becomes closestObject.
            foreach (RaycastHit2D hit in Physics2D.CircleCastAll(transform.position, 2f, Vector2.zero, 0f, layerMask))
            {
                if (hit.collider.gameObject.GetComponent<DestroyablePiece>() != null)
                {

                    float dist = Vector2.Distance(transform.position, hit.point);

                    if (dist < distance)
                    {
                        closestObject = hit.collider.gameObject.GetComponent<ITargetHandler>();
                        distance = dist;
                    }
                }
            }
        }

        // A piece other than the target is attacked in the next attack window, and the stuck timer
        // is reset.
        if (closestObject != null && currentTarget != null && closestObject.GetGameObject() != currentTarget.GetGameObject())
        {
            var objectToDamage = closestObject.GetGameObject().GetComponent<DestroyablePiece>();
            if (objectToDamage != null)
            {
                this.objectToDamage = objectToDamage;
                this.attacking = true;
                notMovingFor = UnityEngine.Random.Range(-0.1f, 0.1f);
            }
        }


        // Jumps only when the target is more than 2 away horizontally, the feet are on something,
        // and there is no mid, head or soldier contact. The upward push changes vertical speed by
        // 8 in one step.
        if (Mathf.Abs(diffX) > 2 && notMovingFor > 0.2f && !attacking && !midContact && footContact && !soldierContact && !headContact)
        {
            GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(0, 8) * GetComponent<Rigidbody2D>().mass / Time.fixedDeltaTime);
            notMovingFor = UnityEngine.Random.Range(-0.1f, 0.1f);
        }
    }

	void OnCollisionEnter2D(Collision2D collision)
    {
		// Soldiers and arrows deal no collision damage.
		if (collision.gameObject.GetComponent<SoldierBaseController>() != null || collision.gameObject.GetComponent<Arrow>() != null)
        {
            return;
        }

        var vel = collision.relativeVelocity;
        // Only hits faster than minForceToCount count, and then in full: with the default of 10,
        // speed 12 adds 12 and speed 9 adds nothing.
        if (vel.magnitude > minForceToCount)
        {
            forceTaken += collision.relativeVelocity.magnitude;
           
        }
        CheckForDeath();
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        // Kinematic bodies skip contact tracking and damage.
        if (GetComponent<Rigidbody2D>().isKinematic)
        {
            return;
        }
        if (collision.gameObject.GetComponent<SoldierBaseController>() != null || collision.gameObject.GetComponent<Arrow>() != null)
        {
            return;
        }

        bool handled = false;
        bool headHit = false;
        foreach (var point in collision.contacts)
        {
            // otherCollider is this soldier's own collider in the contact, which shows which body
            // part is touching.
            if (point.otherCollider == footCollider.GetComponent<Collider2D>())
            {
                footContact = true;
                handled = true;
                Debug.DrawRay(point.point, point.normal, Color.green);
            }
            if (point.otherCollider == midCollider.GetComponent<Collider2D>())
            {
                midContact = true;
                Debug.DrawRay(point.point, point.normal, Color.blue);
            }
            if (point.otherCollider == headCollider.GetComponent<Collider2D>())
            {
                headContact = true;
                headHit = true;
                Debug.DrawRay(point.point, point.normal, Color.red);
            }

        }
        // Head contact adds 30% of the relative speed on every physics step it lasts, with no
        // threshold: speed 5 adds 1.5 per step. Foot contact without head contact adds nothing;
        // other contacts use the same threshold as on enter.
        if (headHit)
        {
            forceTaken += collision.relativeVelocity.magnitude * 0.3f;
        }
        else if (!handled)
        {
            var vel = collision.relativeVelocity;
            if (vel.magnitude > minForceToCount)
            {
                forceTaken += collision.relativeVelocity.magnitude;

            }
        }

        CheckForDeath();
    }

}
