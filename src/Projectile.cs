/*
 * Base for launched ammo that registers itself as an attacker-team target from Awake to OnDestroy
 * and, in attack view, asks camera handlers to follow it. The first hit stops its particles, plays
 * an optional burst, and starts a coroutine that detaches child particles, waits three seconds,
 * resets the camera if no pan finished, and destroys the object. Tag checks serve target queries,
 * while damage does nothing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class Projectile : InputObject, ITargetHandler
{
    public AerialLauncher.AmmoType type;

    public bool readyToDie;

    Vector3 touchStartPos;
	public float startSpeed;

    public System.Collections.Generic.List<Target.TargetTag> targetTags;

    public string hitSoundKey;

    public AerialLauncher myLauncher;

    bool panEnded = false;

    protected bool rotate = true;
    public ParticleSystem hitParticle;
    bool destroying = false;

	void Awake()
	{
		base.Awake ();
        Target.TargetCreated(this);
	}

    void OnDestroy()
    {
		base.OnDestroy ();
        Target.TargetDestroyed(this);
    }

    protected void Start()
    {
        if (rotate)
        {
            // Applying the force at world point (0, 20) rather than at the centre of mass also
            // adds spin.
            GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(100.0f, 0.0f), Vector2.up * 20);
        }

        foreach(var ps in GetComponentsInChildren<ParticleSystem>())
        {
            ps.Clear();
            // Clearing the system and restarting it with a near-zero simulate step resets each
            // system before it plays.
            ps.Simulate(0.0001f, false, true);
            ps.Play();
        }

        this.panEnded = false;
        if (GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.ATTACK)
        {
			// Passing the camera's own z keeps its depth, and MyPanEnded flags when the pan
			// completes.
			BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnPanCameraToTarget(transform, new Vector3(0.0f, 0.0f, Camera.main.transform.position.z), true, MyPanEnded, false));
        }
    }

    void MyPanEnded()
    {
        this.panEnded = true;
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        OnHit();
    }
    
    void Update()
    {
        if (!panEnded)
        {
            // A projectile that falls below y -5 before any pan has ended resets the camera once;
            // the flag stops repeats.
            if (transform.position.y < -5.0f && GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.ATTACK)
            {
				BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnResetCameraPan());
                panEnded = true;
            }
        }
    }

    IEnumerator DestroyBall()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            ps.enableEmission = false;
            // Detached systems outlive the ball by the 5-second timer, so their remaining
            // particles can fade out.
            ps.transform.parent = null;
            
            Destroy(ps.gameObject, 5.0f);
        }
        
        yield return new WaitForSeconds(3.0f);

        if (!panEnded && GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.ATTACK)
        {
			BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnResetCameraPan());
        }

        Destroy(gameObject);
    }

    public virtual void OnHit()
    {
        // The guard limits the destroy path to the first hit, but the hit sound below still plays
        // on every collision.
        if(!destroying){
            destroying = true;
			PinchZoom.GetSingleton ().StopFollowing (gameObject);
			var main = GetComponent<ParticleSystem> ();
			if (main) {
				main.Stop ();
			}
            if(hitParticle != null){
                hitParticle.Emit(10);
            }
            StartCoroutine (DestroyBall ());
        }

        if (hitSoundKey != string.Empty)
        {
            BroadcastToAllGameObjectsWithInterface<IPlaySoundHandler>((x, y) => x.OnPlayWorldSoundEvent(hitSoundKey, transform.position, 1.0f));
        }
    }

    public bool IsTargetable()
    {
        // Unity's overloaded equality makes this false once the object has been destroyed.
        return this != null;
    }

    public bool HasAnyTargetingTag(params Target.TargetTag[] tags)
    {
        foreach (var tag in tags)
        {
            if (targetTags.Contains(tag))
                return true;
        }

        return false;
    }

    public bool HasAllTargetingTags(params Target.TargetTag[] tags)
    {
        foreach (var tag in tags)
        {
            if (!targetTags.Contains(tag))
                return false;
        }

        return true;
    }

    public Target.Team GetTeam()
    {
        return Target.Team.Attacker;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void ApplyDamage(float amount)
    {
    }

    public Rect GetAttackableRect()
    {
        // A zero-size rect centred on the projectile, so attackers aim at its position.
        return new Rect() { center = transform.position };
    }
}
