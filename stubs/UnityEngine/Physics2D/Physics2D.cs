// Stand-in for the Unity engine: Physics2D settings and queries (tested against collider bounds).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector2 gravity = new Vector2(0f, -9.81f);
		/// <summary>
		/// The step in Physics2DWorld does not read either value, while in Unity they set the
		/// solver's iteration counts.
		/// </summary>
		public static int velocityIterations = 8;
		public static int positionIterations = 3;

		static readonly bool[,] ignoredLayers = new bool[32, 32];

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignoredLayers[layer1, layer2] = ignore;
			ignoredLayers[layer2, layer1] = ignore;
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return ignoredLayers[layer1, layer2];
		}

		// Live, enabled colliders on active objects whose layer is in the mask.
		internal static List<Collider2D> Colliders(int layerMask)
		{
			var list = new List<Collider2D>();
			foreach (Collider2D c in Physics2DWorld.colliders) {
				if (Object.IsAlive(c) && c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0)
					list.Add(c);
			}
			return list;
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] all = OverlapPointAll(point, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			return Colliders(layerMask).FindAll(c => c.OverlapPoint(point)).ToArray();
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			// Tests the collider's axis-aligned world bounds rather than its outline, so a circle
			// near a bounds corner can count here where Unity, testing the real shape, reports
			// nothing.
			return Colliders(layerMask).FindAll(c => {
				Rect r = c.WorldRect();
				Vector2 nearest = new Vector2(Mathf.Clamp(point.x, r.xMin, r.xMax), Mathf.Clamp(point.y, r.yMin, r.yMax));
				return (nearest - point).sqrMagnitude <= radius * radius;
			}).ToArray();
		}

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] all = OverlapAreaAll(pointA, pointB, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			Rect area = Rect.MinMaxRect(Mathf.Min(pointA.x, pointB.x), Mathf.Min(pointA.y, pointB.y), Mathf.Max(pointA.x, pointB.x), Mathf.Max(pointA.y, pointB.y));
			return Colliders(layerMask).FindAll(c => {
				Rect r = c.WorldRect();
				return r.xMin <= area.xMax && r.xMax >= area.xMin && r.yMin <= area.yMax && r.yMax >= area.yMin;
			}).ToArray();
		}

		// Sweeps a box of half size `half` from origin along direction against every collider's
		// bounds; hits sorted by distance. A zero direction or distance tests the start only.
		static RaycastHit2D[] Cast(Vector2 origin, Vector2 half, Vector2 direction, float distance, int layerMask)
		{
			Vector2 d = direction.normalized;
			if (d == Vector2.zero)
				distance = 0f;
			var hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Colliders(layerMask)) {
				Rect r = c.WorldRect();
				// Casts here sweep against bounds widened by the cast's half size, so hits,
				// distances and normals follow the bounds, not the outline Unity casts against.
				Rect e = Rect.MinMaxRect(r.xMin - half.x, r.yMin - half.y, r.xMax + half.x, r.yMax + half.y);
				float t;
				Vector2 normal;
				if (!SegmentHitsRect(origin, d, distance, e, out t, out normal))
					continue;
				Vector2 centroid = origin + d * t;
				hits.Add(new RaycastHit2D {
					collider = c,
					centroid = centroid,
					point = new Vector2(Mathf.Clamp(centroid.x, r.xMin, r.xMax), Mathf.Clamp(centroid.y, r.yMin, r.yMax)),
					normal = normal,
					distance = t,
					fraction = distance > 0f && !float.IsInfinity(distance) ? t / distance : 0f
				});
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		// Slab test; a start inside the rect hits at distance 0 with the normal against the direction.
		static bool SegmentHitsRect(Vector2 o, Vector2 d, float maxDist, Rect r, out float t, out Vector2 normal)
		{
			t = 0f;
			normal = -d;
			if (o.x >= r.xMin && o.x <= r.xMax && o.y >= r.yMin && o.y <= r.yMax)
				return true;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int i = 0; i < 2; i++) {
				float lo = i == 0 ? r.xMin : r.yMin, hi = i == 0 ? r.xMax : r.yMax;
				if (Math.Abs(d[i]) < 1e-8f) {
					if (o[i] < lo || o[i] > hi)
						return false;
					continue;
				}
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if (near > tMin) {
					tMin = near;
					normal = i == 0 ? new Vector2(-Math.Sign(d.x), 0f) : new Vector2(0f, -Math.Sign(d.y));
				}
				tMax = Math.Min(tMax, far);
			}
			if (tMin > tMax || tMin < 0f || tMin > maxDist)
				return false;
			t = tMin;
			return true;
		}

		static RaycastHit2D First(RaycastHit2D[] hits)
		{
			return hits.Length > 0 ? hits[0] : new RaycastHit2D();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return First(RaycastAll(origin, direction, distance, layerMask));
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, Vector2.zero, direction, distance, layerMask);
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			return First(LinecastAll(start, end, layerMask));
		}

		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			return Cast(start, Vector2.zero, end - start, (end - start).magnitude, layerMask);
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return First(CircleCastAll(origin, radius, direction, distance, layerMask));
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			// The circle is swept as a square of half size radius, so near a corner it hits sooner
			// than Unity's true circle cast.
			return Cast(origin, new Vector2(radius, radius), direction, distance, layerMask);
		}

		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return First(BoxCastAll(origin, size, angle, direction, distance, layerMask));
		}

		// The box turned by angle (degrees) is swept as its bounds.
		public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			float a = angle * Mathf.Deg2Rad;
			float c = Math.Abs(Mathf.Cos(a)), s = Math.Abs(Mathf.Sin(a));
			// For size (2, 1) at 45 degrees c = s ≈ 0.707, so half ≈ (1.06, 1.06), a square larger
			// than the box, where Unity sweeps the turned box itself.
			Vector2 half = new Vector2(size.x * c + size.y * s, size.x * s + size.y * c) * 0.5f;
			return Cast(origin, half, direction, distance, layerMask);
		}

		public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return First(GetRayIntersectionAll(ray, distance, layerMask));
		}

		// Meets each collider on the plane z of its transform; hits sorted by distance along the ray.
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			if (Math.Abs(ray.direction.z) < 1e-8f)
				return hits.ToArray();
			foreach (Collider2D c in Colliders(layerMask)) {
				float t = (c.transform.position.z - ray.origin.z) / ray.direction.z;
				if (t < 0f || t > distance)
					continue;
				Vector3 p = ray.GetPoint(t);
				if (c.OverlapPoint(p))
					hits.Add(new RaycastHit2D { collider = c, point = p, centroid = p, normal = -(Vector2)ray.direction, distance = t });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
