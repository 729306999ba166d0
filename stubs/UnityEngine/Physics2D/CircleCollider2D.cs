// Stand-in for the Unity engine: CircleCollider2D (its outline is a 16-sided polygon).
namespace UnityEngine
{
	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Vector2[] WorldShape()
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			Vector2 c = transform.TransformPoint(offset);
			var pts = new Vector2[16];
			for (int i = 0; i < pts.Length; i++) {
				float a = i * Mathf.PI * 2f / pts.Length;
				pts[i] = c + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * r;
			}
			return pts;
		}
	}
}
