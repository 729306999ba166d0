// Stand-in for the Unity engine: Collider2D, a 2D shape placed by its transform.
using System;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		internal override void EngineEnable() { Physics2DWorld.colliders.Add(this); }
		internal override void EngineDisable() { Physics2DWorld.colliders.Remove(this); }

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		// World outline as a convex polygon (a polygon collider gives its points as they are).
		internal abstract Vector2[] WorldShape();

		internal Rect WorldRect()
		{
			return RectOf(WorldShape());
		}

		internal static Rect RectOf(Vector2[] pts)
		{
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (Vector2 p in pts) {
				x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y);
				x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y);
			}
			return Rect.MinMaxRect(x0, y0, x1, y1);
		}

		public Bounds bounds {
			get {
				Rect r = WorldRect();
				return new Bounds(new Vector3(r.center.x, r.center.y, transform.position.z), new Vector3(r.width, r.height, 0f));
			}
		}

		/// <summary>
		/// For a circle this tests the 16-sided outline, so a point just inside the rim can miss,
		/// unlike Unity, which tests the true circle.
		/// </summary>
		public virtual bool OverlapPoint(Vector2 point)
		{
			return PolygonContains(WorldShape(), point);
		}

		internal static bool PolygonContains(Vector2[] poly, Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++) {
				if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
					p.x <= (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
					inside = !inside;
			}
			return inside;
		}
	}
}
