// Stand-in for the Unity engine: PolygonCollider2D.
namespace UnityEngine
{
	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];

		public void CreatePrimitive(int sides)
		{
			CreatePrimitive(sides, Vector2.one, Vector2.zero);
		}

		// A regular polygon of the given side count, radius scale/2 around offset.
		public void CreatePrimitive(int sides, Vector2 scale, Vector2 offset)
		{
			points = new Vector2[sides];
			for (int i = 0; i < sides; i++) {
				float a = Mathf.PI * 0.5f + i * Mathf.PI * 2f / sides;
				points[i] = offset + Vector2.Scale(new Vector2(Mathf.Cos(a), Mathf.Sin(a)), scale * 0.5f);
			}
		}

		internal override Vector2[] WorldShape()
		{
			var pts = new Vector2[points.Length];
			for (int i = 0; i < pts.Length; i++)
				pts[i] = transform.TransformPoint(points[i] + offset);
			return pts;
		}
	}
}
