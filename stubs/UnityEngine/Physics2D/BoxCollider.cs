// Stand-in for the Unity engine: 3D BoxCollider, holds its centre and size.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}
}
