using UnityEngine;

/// <summary>
/// Physics settings of a castle scene, and the switch that turns physics on or off for the
/// castle's bodies. Foundation points and the ground always stay fixed.
/// </summary>
public class TogglePhysics : MonoBehaviour
{
	/// <summary>
	/// Connection points take taps (to draw walls) only while this is set.
	/// </summary>
	public bool showConnectionPoints = false;
	/// <summary>
	/// Joints measure their stress, and room backdrops turn with their walls, only while this is
	/// set.
	/// </summary>
	public bool defaultPhysicsEnabled = true;
	/// <summary>
	/// Whether the castle's bodies are simulated; overloaded joints break only while this is set.
	/// Restored castles start with physics off.
	/// </summary>
	public bool allEnabled = false;

	private static TogglePhysics singleton;

	public static TogglePhysics GetSingleton()
	{
		if (!singleton)
		{
			singleton = FindObjectOfType<TogglePhysics>();
		}
		return singleton;
	}

	public void Toggle()
	{
		allEnabled = !allEnabled;
		foreach (Rigidbody2D body in ConstructionSingleton.GetSingleton().GetComponentsInChildren<Rigidbody2D>())
		{
			ConnectionPoint point = body.GetComponent<ConnectionPoint>();
			if (body.GetComponent<GroundPiece>() != null || (point != null && point.isFoundation))
			{
				continue;
			}
			body.isKinematic = !allEnabled;
		}
	}
}
