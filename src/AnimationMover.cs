using UnityEngine;

/// <summary>
/// Tutorial hint that moves from a UI position to the UI projection of a world target, over and
/// over; its "move" clip animates movementFactor.
/// </summary>
[RequireComponent(typeof(Animation))]
public class AnimationMover : GameViewBehaviour
{
	/// <summary>
	/// Fraction of the way: 0 at the start, 1 at the target.
	/// </summary>
	public float movementFactor;

	private Animation moveAnimation;
	private Vector3 startPos;
	private Vector2 worldTarget;
	private bool moving;

	protected override void Awake()
	{
		base.Awake();
		moveAnimation = GetComponent<Animation>();
	}

	/// <summary>
	/// from is already in UI space; the world target is projected again each frame, so the hint
	/// follows the camera.
	/// </summary>
	public void UpdateTarget(Vector3 from, Vector2 worldTarget)
	{
		startPos = from;
		this.worldTarget = worldTarget;
		moving = true;
		moveAnimation.Play("move");
		Update();
	}

	public void Disable()
	{
		moving = false;
		moveAnimation.Stop();
	}

	void Update()
	{
		if (!moving)
		{
			return;
		}
		Vector3 targetPos = uiCamera.cam.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(new Vector3(worldTarget.x, worldTarget.y, 0)));
		transform.position = Vector3.Lerp(startPos, targetPos, movementFactor);

		// Keeps the hint on its parent's plane.
		Vector3 pos = transform.localPosition;
		pos.z = 0;
		transform.localPosition = pos;
	}
}
