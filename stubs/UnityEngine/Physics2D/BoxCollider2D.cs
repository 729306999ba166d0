// Stand-in for the Unity engine: BoxCollider2D.
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Vector2[] WorldShape()
		{
			Vector2 h = size * 0.5f;
			return new Vector2[] {
				transform.TransformPoint(offset + new Vector2(-h.x, -h.y)),
				transform.TransformPoint(offset + new Vector2(-h.x, h.y)),
				transform.TransformPoint(offset + new Vector2(h.x, h.y)),
				transform.TransformPoint(offset + new Vector2(h.x, -h.y))
			};
		}
	}
}
