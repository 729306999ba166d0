/*
 * Breakable hinge that also breaks when bent past breakAngle, and otherwise drives a motor back
 * toward a zero joint angle while the hinge is bent more than 0.1.
 */
using UnityEngine;

public class BreakableHingeJointController : BreakableJointController
{
    public float breakAngle;

    public float motorTorque;

    public HingeJoint2D controlledJoint;

    private JointMotor2D motor;

    protected override void Start()
    {
        base.Start();
        if (this.controlledJoint == null)
        {
            return;
        }
        this.controlledJoint.useMotor = false;
        this.motor = default(JointMotor2D);
    }

    protected override void DoFixedUpdate()
    {
        if (Mathf.Abs(this.controlledJoint.jointAngle) > this.breakAngle)
        {
            DestroyThis();
            return;
        }
        if (Mathf.Abs(this.controlledJoint.jointAngle) > 0.1f)
        {
            this.controlledJoint.useMotor = true;
            this.motor.maxMotorTorque = this.motorTorque * 1f;
            // Speed has the opposite sign to the angle, e.g. an angle of 5 gives -0.4 and an angle
            // of -5 gives 0.4, turning the hinge back toward zero.
            this.motor.motorSpeed = Mathf.Sign(this.controlledJoint.jointAngle) * -0.4f;
        }
        else
        {
            this.motor.maxMotorTorque = 0f;
            this.motor.motorSpeed = 0f;
            this.controlledJoint.useMotor = false;
        }
        // JointMotor2D is a struct, so the edited copy must be assigned back for the joint to use
        // it.
        this.controlledJoint.motor = this.motor;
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
