/*
 * Breakable joint wrapping a HingeJoint2D that only uses the base force check and adds no per-step
 * behaviour.
 */
using UnityEngine;

public class BreakableJointToJointController : BreakableJointController
{
    public HingeJoint2D controlledJoint;

    protected override void DoFixedUpdate()
    {
    }

    protected override Vector3 GetReactionForce(float deltaTime)
    {
        return this.controlledJoint.GetReactionForce(Time.fixedDeltaTime);
    }

    public override AnchoredJoint2D GetJoint()
    {
        return this.controlledJoint;
    }
}
