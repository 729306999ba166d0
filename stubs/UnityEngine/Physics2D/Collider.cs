// Stand-in for the Unity engine: the 3D Collider base.
namespace UnityEngine
{
	public class Collider : Component
	{
	}
}
