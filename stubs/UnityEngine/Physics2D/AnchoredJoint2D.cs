// Stand-in for the Unity engine: AnchoredJoint2D.
namespace UnityEngine
{
	public abstract class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor;
		public Vector2 connectedAnchor;
	}
}
