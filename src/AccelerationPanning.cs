/*
 * Orbits this object around its parent's XY point (at z = 0) from the device accelerometer every
 * frame, shaping sideways tilt with the horizontalScale curve and smoothing it into currentTilt,
 * and damps the motion toward zero while more than one finger touches. The local pose is reset
 * before each rotation, so the angles are absolute, not accumulated.
 */
using UnityEngine;

public class AccelerationPanning : GameViewBehaviour {

	public AnimationCurve horizontalScale;

	public Transform follow;
	Vector3 currentTilt;
	Vector3 lastAccel;
	Vector3 vel;


    public bool panEnabled = false;
	
	float factor = 1f;
	
	/// <summary>
	/// Static, so one value scales the tilt of every instance at once.
	/// </summary>
	public static float tiltFactor = 1f;
	
	void Update()
	{
		if(Input.touchCount > 1)
		{
			float factorVel = 0f;
			factor = Mathf.SmoothDamp(factor, 0f, ref factorVel, 0.05f);
		}
		else
		{
			if(factor < 1f)
			{
				float factorVel = 0f;
				factor = Mathf.SmoothDamp(factor, 1f, ref factorVel, 0.15f);
			}
		}

		Vector3 desiredTilt = Input.acceleration;

		//horizontal
		float horizAmt = Mathf.Sign(desiredTilt.x) * horizontalScale.Evaluate(Mathf.Abs(desiredTilt.x));

		// Example: x = -0.6 with a curve value of 0.5 gives horizAmt -0.5, a yaw input of 0.5 and
		// 16 degrees at full factors; z = -0.5 gives zero pitch.
		Vector3 targetTilt = new Vector3 (-horizAmt, -(desiredTilt.z + 0.5f));

		if(!SystemInfo.supportsAccelerometer && lastAccel == desiredTilt)
		{
			targetTilt = Vector3.zero;
		}
		
		lastAccel = desiredTilt;

        if (!panEnabled)
        {
            desiredTilt = Vector3.zero;
            currentTilt = desiredTilt;
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;
            return;
        }

		currentTilt = Vector3.SmoothDamp(currentTilt, targetTilt, ref vel, 0.25f);

		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;

		transform.RotateAround(new Vector3(transform.parent.position.x, transform.parent.position.y, 0f), new Vector3(0, 1, 0), currentTilt.x * 32f * tiltFactor * factor);
        transform.RotateAround(new Vector3(transform.parent.position.x, transform.parent.position.y, 0f), new Vector3(1, 0, 0), currentTilt.y * 20f * tiltFactor * factor);

		transform.LookAt(new Vector3(transform.parent.position.x, transform.parent.position.y, 0f));

	}
}
