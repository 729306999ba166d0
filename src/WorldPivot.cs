using UnityEngine;

/// <summary>
/// Marks the point the camera centres on when inspecting an object; scaleMultiplier scales the
/// camera's look offset from it.
/// </summary>
public class WorldPivot : MonoBehaviour
{
	public float scaleMultiplier = 1;
}
