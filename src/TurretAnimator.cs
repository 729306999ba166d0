/*
 * Turns a turret's yaw and pitch pivots toward ShootingDefense.worldAimTarget; with no target, the
 * muzzle stays on the last target while the base glances at random nearby points.
 */
using UnityEngine;

public class TurretAnimator : GameViewBehaviour
{
    public ShootingDefense shootingDefense;

    public Transform zPivot;
    public Transform xPivot;

    public Transform firingTransform;

    private float zVel;
    private float xVel;
    private float zRot;
    private float xRot;
    private Vector3 lastTarget;

    void LateUpdate()
    {
        if (zPivot != null)
        {
            // Yaw only: height is dropped, so zPivot turns about the world up axis.
            var diff = target - zPivot.position;
            diff.y = 0.0f;
            var dir = diff.normalized;
            var rot = Quaternion.LookRotation(dir);
            var euler = rot.eulerAngles;
            // Turn speed runs from 144 to 360 degrees per second, rising with the raw angle gap
            // clamped at 180; e.g. a 90 degree gap gives 252.
            zRot = Mathf.MoveTowardsAngle(zRot, euler.y, Time.deltaTime * 360.0f* (0.4f + Mathf.InverseLerp(0.0f, 180.0f, Mathf.Abs(euler.y - zRot)) *
                0.6f));
            zPivot.transform.eulerAngles = new Vector3(0, zRot, 0);

        }

        if (xPivot != null)
        {
            var diff = target - xPivot.transform.position;
            var dir = diff.normalized;
            // Pitch is worked out in the parent's space, so it stays right after the yaw pivot
            // turns.
            var localDir = xPivot.parent.InverseTransformDirection(dir);

            var localRot = Quaternion.LookRotation(localDir);
            var euler = localRot.eulerAngles;
            
            xRot = Mathf.MoveTowardsAngle(xRot, euler.x, Time.deltaTime * 360.0f * (0.4f + Mathf.InverseLerp(0.0f, 180.0f, Mathf.Abs(euler.x - xRot)) *
                0.6f));
            xPivot.transform.localEulerAngles = new Vector3(xRot, 0, 0);
        }

        // target is updated after the pivots move, so they follow the previous frame's aim point.
        if (shootingDefense.worldAimTarget != null)
        {
            target = shootingDefense.worldAimTarget.Value;
            lastTarget = target;
            firingTransform.LookAt(target);
        }
        else
        {
            firingTransform.LookAt(lastTarget);
            if (zPivot != null && Time.time > nextLookAroundAt)
            {
                // nextLookAroundAt starts at 0, so the first idle frame picks a point at once;
                // later picks come every 3 to 8 s.
                target = zPivot.position + new Vector3(Random.Range(-5.0f, 5.0f), Random.Range(0.0f, 5.0f), Random.Range(-5.0f, 0.0f));
                nextLookAroundAt = Time.time + Random.Range(3.0f, 8.0f);
            }
        }
    }

    private float nextLookAroundAt = 0.0f;
    private Vector3 target;
}
