/*
 * Breakable joint variant around a HingeJoint2D: the base class reads its reaction force for the
 * break check, and no extra per-step behaviour is added.
 */
using UnityEngine;

public class BreakableBuildingJointController : BreakableJointController
{
    public float breakAngle;

    public float motorTorque;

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
