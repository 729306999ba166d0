/*
 * Base for breakable 2D joints: each physics step it removes itself when its joint or connected
 * body is gone, records the peak ratio of reaction force to breakForce, breaks when that force
 * exceeds breakForce, and otherwise hands off to the subclass's DoFixedUpdate.
 */
using UnityEngine;

public abstract class BreakableJointController : MonoBehaviour
{
    public float breakForce;
    /// <summary>
    /// Stays false unless the TogglePhysics singleton exists at Start; while false only the
    /// missing-joint check runs.
    /// </summary>
    private bool physicsEnabled;

    [HideInInspector]
    public float maxStressLevel = 0.0f;

    protected abstract Vector3 GetReactionForce(float deltaTime);

    protected abstract void DoFixedUpdate();

    public abstract AnchoredJoint2D GetJoint();

    protected virtual void Start()
    {
        if (TogglePhysics.GetSingleton() == null)
        {
            return;
        }
        this.physicsEnabled = TogglePhysics.GetSingleton().defaultPhysicsEnabled;
    }

    private void FixedUpdate()
    {
        var joint = this.GetJoint();
        if (joint == null || joint.connectedBody == null)
        {
            this.DestroyThis();
        }
        else if (physicsEnabled)
        {
            // A negative breakForce turns off both the force check and stress tracking.
            if (this.breakForce >= 0f)
            {
                var reactionForce = this.GetReactionForce(Time.fixedDeltaTime);
                float force = reactionForce.magnitude;
                // E.g. 50 of force against a breakForce of 100 gives 0.5.
                float stressLevel = force / this.breakForce;
                this.maxStressLevel = Mathf.Max(maxStressLevel, stressLevel);
                if (force > this.breakForce && TogglePhysics.GetSingleton().allEnabled)
                {
                    this.DestroyThis();
                    return;
                }
            }

            this.DoFixedUpdate();
        }
    }

    public void DestroyThis()
    {
        ConstructionValidator.MaybeReportInvalid(transform);
        ConnectionPoint cp = GetComponent<ConnectionPoint>();
        if (cp != null)
        {
            cp.CheckFoundationAndShouldDie(true);
        }

        Destroy(GetJoint());
        Destroy(this);
    }
}
