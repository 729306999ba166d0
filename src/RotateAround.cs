/*
 * Each LateUpdate resets the local pose, then orbits the target about world up by path(t × speed)
 * × range degrees, so the angle is absolute; a curve value of 0.5 with range 180 gives 90 degrees.
 * Pause holds still for the given seconds without advancing t; ResetPan rewinds t.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour {
	public float speed = 1f;
	public float range = 180f;

	public AnimationCurve path;

	float t;

	public Transform target;

	private float pauseTimer;

	void LateUpdate () {

		if (target == null) 
			return;
		if(pauseTimer > 0f)
		{
			pauseTimer -= Time.deltaTime;
			return;
		}

        Vector3 disp = (transform.position - target.position).normalized;
        var rot = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, Time.deltaTime * 180, 0), Vector3.one);
        disp = rot.MultiplyPoint(disp);
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		t += Time.deltaTime;

        transform.RotateAround(target.position, Vector3.up, path.Evaluate (t * speed) * range);
    }

	public void ResetPan()
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		t = 0;
		pauseTimer = 0;
	}

	public void Pause(float time)
	{
		pauseTimer = time;
	}
}
