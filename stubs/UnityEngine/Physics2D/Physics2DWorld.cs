// Stand-in for the Unity engine: the plain 2D physics step (bodies fall and move, collide, rest; messages).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Physics2DWorld
	{
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		internal static readonly List<Joint2D> joints = new List<Joint2D>();

		class Shape
		{
			public Collider2D collider;
			public Rigidbody2D body;
			public Vector2[] poly;
			public Rect rect;
			// Moved since the last step, or free to move: its overlaps are tested again.
			public bool active;
		}

		class Contact
		{
			public Shape a, b;
			public Vector2 relativeVelocity, point, normal;
		}

		// Pairs touching after the last step (key: lower instance id first).
		static Dictionary<(Collider2D, Collider2D), bool> s_Touching = new Dictionary<(Collider2D, Collider2D), bool>();
		static Dictionary<Collider2D, Vector2[]> s_LastShapes = new Dictionary<Collider2D, Vector2[]>();

#pragma warning disable CA2255 // hooks into the frame when the engine assembly loads
		[ModuleInitializer]
#pragma warning restore CA2255
		internal static void Init()
		{
			EngineHost.OnFixedStep += Step;
			EngineHost.OnReset += () => { colliders.Clear(); bodies.Clear(); joints.Clear(); s_Touching.Clear(); s_LastShapes.Clear(); };
		}

		static bool Dynamic(Rigidbody2D rb) { return rb != null && rb.simulated && !rb.isKinematic; }

		static Shape MakeShape(Collider2D c)
		{
			var s = new Shape { collider = c, body = c.attachedRigidbody, poly = c.WorldShape() };
			s.rect = Collider2D.RectOf(s.poly);
			return s;
		}

		internal static bool Overlaps(Vector2[] a, Rect ra, Vector2[] b, Rect rb)
		{
			if (ra.xMax <= rb.xMin || rb.xMax <= ra.xMin || ra.yMax <= rb.yMin || rb.yMax <= ra.yMin)
				return false;
			return !Separated(a, b) && !Separated(b, a);
		}

		static bool Separated(Vector2[] a, Vector2[] b)
		{
			for (int i = 0; i < a.Length; i++) {
				Vector2 e = a[(i + 1) % a.Length] - a[i];
				Vector2 axis = new Vector2(-e.y, e.x);
				if (axis.sqrMagnitude < 1e-12f)
					continue;
				float a0 = float.MaxValue, a1 = float.MinValue, b0 = float.MaxValue, b1 = float.MinValue;
				foreach (Vector2 p in a) { float d = Vector2.Dot(p, axis); a0 = Math.Min(a0, d); a1 = Math.Max(a1, d); }
				foreach (Vector2 p in b) { float d = Vector2.Dot(p, axis); b0 = Math.Min(b0, d); b1 = Math.Max(b1, d); }
				float eps = 1e-4f * axis.magnitude;
				if (a1 <= b0 + eps || b1 <= a0 + eps)
					return true;
			}
			return false;
		}

		static bool Ignored(Shape a, Shape b, HashSet<(Rigidbody2D, Rigidbody2D)> jointed)
		{
			if (a.body != null && a.body == b.body)
				return true;
			if (Physics2D.GetIgnoreLayerCollision(a.collider.gameObject.layer, b.collider.gameObject.layer))
				return true;
			return a.body != null && b.body != null && jointed.Contains((a.body, b.body));
		}

		static Vector2[] Shift(Vector2[] poly, Vector2 d)
		{
			var r = new Vector2[poly.Length];
			for (int i = 0; i < r.Length; i++)
				r[i] = poly[i] + d;
			return r;
		}

		// The first solid shape that `mine` would newly overlap when moved by d.
		static Shape Blocker(List<Shape> mine, List<Shape> solids, Vector2 d, HashSet<(Rigidbody2D, Rigidbody2D)> jointed)
		{
			foreach (Shape m in mine) {
				Vector2[] moved = Shift(m.poly, d);
				Rect mr = new Rect(m.rect.position + d, m.rect.size);
				foreach (Shape o in solids) {
					if (mr.xMax <= o.rect.xMin || o.rect.xMax <= mr.xMin || mr.yMax <= o.rect.yMin || o.rect.yMax <= mr.yMin)
						continue;
					if (o.body == m.body || Ignored(m, o, jointed))
						continue;
					// Only a new overlap blocks, so a body already overlapping a solid moves
					// freely through it, while Unity pushes overlapping bodies apart.
					if (Overlaps(moved, mr, o.poly, o.rect) && !Overlaps(m.poly, m.rect, o.poly, o.rect))
						return o;
				}
			}
			return null;
		}

		static void Step()
		{
			float dt = Time.fixedDeltaTime;
			colliders.RemoveAll(c => !Object.IsAlive(c));
			bodies.RemoveAll(b => !Object.IsAlive(b));
			joints.RemoveAll(j => !Object.IsAlive(j));

			var shapes = new List<Shape>();
			var byBody = new Dictionary<Rigidbody2D, List<Shape>>();
			foreach (Collider2D c in colliders) {
				if (!c.isActiveAndEnabled)
					continue;
				Shape s = MakeShape(c);
				shapes.Add(s);
				if (s.body != null && !s.collider.isTrigger) {
					List<Shape> l;
					if (!byBody.TryGetValue(s.body, out l))
						byBody[s.body] = l = new List<Shape>();
					l.Add(s);
				}
			}
			List<Shape> solids = shapes.FindAll(s => !s.collider.isTrigger);
			var lastShapes = new Dictionary<Collider2D, Vector2[]>();
			foreach (Shape s in shapes) {
				Vector2[] last;
				s.active = !s_LastShapes.TryGetValue(s.collider, out last) || !Same(last, s.poly);
				lastShapes[s.collider] = s.poly;
			}
			s_LastShapes = lastShapes;

			// Enabled joints hold their own body and the connected one.
			var holders = new Dictionary<Rigidbody2D, int>();
			var jointed = new HashSet<(Rigidbody2D, Rigidbody2D)>();
			foreach (Joint2D j in joints) {
				if (!j.isActiveAndEnabled)
					continue;
				Rigidbody2D own = j.GetComponent<Rigidbody2D>(), other = j.connectedBody;
				foreach (Rigidbody2D rb in new[] { own, other }) {
					if (Object.IsAlive(rb)) {
						int n;
						holders.TryGetValue(rb, out n);
						holders[rb] = n + 1;
					}
				}
				if (Object.IsAlive(own) && Object.IsAlive(other) && !j.enableCollision) {
					jointed.Add((own, other));
					jointed.Add((other, own));
				}
			}

			var load = new Dictionary<Rigidbody2D, Vector2>();
			var contacts = new List<Contact>();
			foreach (Rigidbody2D rb in bodies.ToArray()) {
				if (!Object.IsAlive(rb) || !rb.gameObject.activeInHierarchy || !rb.simulated)
					continue;
				Vector2 force = rb.force;
				rb.force = Vector2.zero;
				// This step never moves a kinematic body by its velocity, while in Unity a
				// kinematic Rigidbody2D moves at its set velocity.
				if (rb.isKinematic)
					continue;
				Vector2 accel = Physics2D.gravity * rb.gravityScale + force / rb.mass;
				// A body held by any enabled joint is frozen here, its gravity and force only
				// added to the load, unlike Unity, where a hinge lets the body swing about its
				// anchor.
				if (holders.ContainsKey(rb)) {
					load[rb] = (load.ContainsKey(rb) ? load[rb] : Vector2.zero) + accel * rb.mass;
					rb.velocity = Vector2.zero;
					rb.angularVelocity = 0f;
					continue;
				}
				rb.velocity = (rb.velocity + accel * dt) * (1f / (1f + rb.drag * dt));
				if (rb.angularVelocity != 0f)
					rb.rotation += rb.angularVelocity * dt;
				List<Shape> mine;
				if (!byBody.TryGetValue(rb, out mine))
					mine = new List<Shape>();
				List<Shape> near = Near(mine, solids, rb.velocity * dt);
				Vector2 moved = Vector2.zero;
				// Motion is resolved on x and then on y, each axis stopped separately, whereas
				// Unity's solver works along the contact normal; collisions here also never change
				// a body's rotation or angular velocity.
				for (int axis = 0; axis < 2; axis++) {
					Vector2 d = Vector2.zero;
					d[axis] = rb.velocity[axis] * dt;
					if (d[axis] == 0f)
						continue;
					Shape hit = Blocker(mine, near, d, jointed);
					if (hit == null) {
						Move(mine, d);
						moved += d;
						continue;
					}
					// Closes the gap to the blocker, then stops on this axis.
					float lo = 0f, hi = 1f;
					for (int i = 0; i < 6; i++) {
						float mid = (lo + hi) * 0.5f;
						if (Blocker(mine, near, d * mid, jointed) == null) lo = mid; else hi = mid;
					}
					Move(mine, d * lo);
					moved += d * lo;
					Vector2 otherVel = hit.body != null ? hit.body.velocity : Vector2.zero;
					Vector2 normal = Vector2.zero;
					normal[axis] = -Math.Sign(d[axis]);
					Shape me = mine[0];
					foreach (Shape s in mine) {
						if (Overlaps(Shift(s.poly, d * hi - d * lo), new Rect(s.rect.position + d * hi - d * lo, s.rect.size), hit.poly, hit.rect))
							me = s;
					}
					// The point is this shape's bounds centre clamped into the blocker's bounds
					// and the normal lies along x or y, not the exact contact Unity reports.
					contacts.Add(new Contact {
						a = me, b = hit, relativeVelocity = otherVel - rb.velocity, normal = normal,
						point = new Vector2(Mathf.Clamp(me.rect.center.x, hit.rect.xMin, hit.rect.xMax), Mathf.Clamp(me.rect.center.y, hit.rect.yMin, hit.rect.yMax))
					});
					Vector2 v = rb.velocity;
					float before = v[axis];
					if (hit.body != null && holders.ContainsKey(hit.body)) {
						load[hit.body] = (load.ContainsKey(hit.body) ? load[hit.body] : Vector2.zero) + v * rb.mass / dt;
						v[axis] = 0f;
					} else if (Dynamic(hit.body)) {
						Vector2 ov = hit.body.velocity;
						float shared = (v[axis] * rb.mass + ov[axis] * hit.body.mass) / (rb.mass + hit.body.mass);
						v[axis] = shared;
						ov[axis] = shared;
						hit.body.velocity = ov;
					} else {
						v[axis] = 0f;
					}
					// Friction (Unity's default 0.4) slows the slide along the blocker by its share of the stopping impulse.
					v[1 - axis] = Mathf.MoveTowards(v[1 - axis], otherVel[1 - axis], 0.4f * Math.Abs(before - v[axis]));
					rb.velocity = v;
				}
				if (moved != Vector2.zero)
					rb.position += moved;
			}

			// Each joint takes its share of what its held bodies would have had to bear.
			foreach (Joint2D j in joints) {
				Vector2 f = Vector2.zero;
				foreach (Rigidbody2D rb in new[] { j.GetComponent<Rigidbody2D>(), j.connectedBody }) {
					Vector2 l;
					int n;
					if (Object.IsAlive(rb) && load.TryGetValue(rb, out l) && holders.TryGetValue(rb, out n))
						f -= l / n;
				}
				j.lastReactionForce = f;
			}

			FindOverlaps(shapes, contacts, jointed);
			SendMessages(contacts);
		}

		// The solids within reach of the body's shapes over a move by d.
		static List<Shape> Near(List<Shape> mine, List<Shape> solids, Vector2 d)
		{
			var near = new List<Shape>();
			if (mine.Count == 0)
				return near;
			Rect r = mine[0].rect;
			foreach (Shape m in mine)
				r = Rect.MinMaxRect(Math.Min(r.xMin, m.rect.xMin), Math.Min(r.yMin, m.rect.yMin), Math.Max(r.xMax, m.rect.xMax), Math.Max(r.yMax, m.rect.yMax));
			r = Rect.MinMaxRect(r.xMin + Math.Min(0f, d.x), r.yMin + Math.Min(0f, d.y), r.xMax + Math.Max(0f, d.x), r.yMax + Math.Max(0f, d.y));
			foreach (Shape o in solids) {
				if (o.body != mine[0].body && r.xMax > o.rect.xMin && o.rect.xMax > r.xMin && r.yMax > o.rect.yMin && o.rect.yMax > r.yMin)
					near.Add(o);
			}
			return near;
		}

		static bool Same(Vector2[] a, Vector2[] b)
		{
			if (a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++) {
				if (a[i].x != b[i].x || a[i].y != b[i].y)
					return false;
			}
			return true;
		}

		static void Move(List<Shape> mine, Vector2 d)
		{
			foreach (Shape s in mine) {
				s.poly = Shift(s.poly, d);
				s.rect.position += d;
				s.active = true;
			}
		}

		// Overlapping pairs with a dynamic body (any body for triggers), swept along x.
		static void FindOverlaps(List<Shape> shapes, List<Contact> contacts, HashSet<(Rigidbody2D, Rigidbody2D)> jointed)
		{
			var seen = new HashSet<(Collider2D, Collider2D)>();
			foreach (Contact c in contacts)
				seen.Add(Key(c.a.collider, c.b.collider));
			shapes.Sort((p, q) => p.rect.xMin.CompareTo(q.rect.xMin));
			for (int i = 0; i < shapes.Count; i++) {
				Shape a = shapes[i];
				for (int k = i + 1; k < shapes.Count && shapes[k].rect.xMin < a.rect.xMax; k++) {
					Shape b = shapes[k];
					if (a.rect.yMax <= b.rect.yMin || b.rect.yMax <= a.rect.yMin)
						continue;
					bool trigger = a.collider.isTrigger || b.collider.isTrigger;
					if (trigger ? (a.body == null || !a.body.simulated) && (b.body == null || !b.body.simulated) : !Dynamic(a.body) && !Dynamic(b.body))
						continue;
					var key = Key(a.collider, b.collider);
					if (Ignored(a, b, jointed) || seen.Contains(key))
						continue;
					// Two shapes that stayed still keep touching or not as before.
					if (a.active || b.active ? !Overlaps(a.poly, a.rect, b.poly, b.rect) : !s_Touching.ContainsKey(key))
						continue;
					Vector2 va = a.body != null ? a.body.velocity : Vector2.zero, vb = b.body != null ? b.body.velocity : Vector2.zero;
					// The normal runs between the bounds centres, from b towards a, rather than
					// across the touching surfaces as in Unity.
					Vector2 n = (a.rect.center - b.rect.center).normalized;
					Rect r = Rect.MinMaxRect(Math.Max(a.rect.xMin, b.rect.xMin), Math.Max(a.rect.yMin, b.rect.yMin), Math.Min(a.rect.xMax, b.rect.xMax), Math.Min(a.rect.yMax, b.rect.yMax));
					contacts.Add(new Contact { a = a, b = b, relativeVelocity = vb - va, normal = n, point = r.center });
				}
			}
		}

		static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b)
		{
			return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
		}

		static void SendMessages(List<Contact> contacts)
		{
			var now = new Dictionary<(Collider2D, Collider2D), bool>();
			var send = new List<KeyValuePair<Contact, string>>();
			foreach (Contact c in contacts) {
				var key = Key(c.a.collider, c.b.collider);
				if (now.ContainsKey(key))
					continue;
				bool trigger = c.a.collider.isTrigger || c.b.collider.isTrigger;
				now[key] = trigger;
				bool was = s_Touching.ContainsKey(key);
				// Triggers get only Enter and Exit here; Unity also sends OnTriggerStay2D each
				// step while a trigger pair keeps overlapping.
				if (!was)
					send.Add(new KeyValuePair<Contact, string>(c, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D"));
				else if (!trigger)
					send.Add(new KeyValuePair<Contact, string>(c, "OnCollisionStay2D"));
			}
			foreach (var old in s_Touching) {
				if (now.ContainsKey(old.Key) || !Object.IsAlive(old.Key.Item1) || !Object.IsAlive(old.Key.Item2))
					continue;
				Collider2D a = old.Key.Item1, b = old.Key.Item2;
				Vector2 va = Velocity(a), vb = Velocity(b);
				var c = new Contact { a = new Shape { collider = a, body = a.attachedRigidbody }, b = new Shape { collider = b, body = b.attachedRigidbody }, relativeVelocity = vb - va };
				send.Add(new KeyValuePair<Contact, string>(c, old.Value ? "OnTriggerExit2D" : "OnCollisionExit2D"));
			}
			s_Touching = now;
			foreach (var s in send) {
				Contact c = s.Key;
				if (s.Value.StartsWith("OnTrigger")) {
					Deliver(c.a, s.Value, c.b.collider);
					Deliver(c.b, s.Value, c.a.collider);
				} else {
					Deliver(c.a, s.Value, Collision(c.a, c.b, c.relativeVelocity, c.point, c.normal, s.Value.EndsWith("Exit2D")));
					Deliver(c.b, s.Value, Collision(c.b, c.a, -c.relativeVelocity, c.point, -c.normal, s.Value.EndsWith("Exit2D")));
				}
			}
		}

		static Vector2 Velocity(Collider2D c)
		{
			Rigidbody2D rb = c.attachedRigidbody;
			return rb != null ? rb.velocity : Vector2.zero;
		}

		static Collision2D Collision(Shape self, Shape other, Vector2 relativeVelocity, Vector2 point, Vector2 normal, bool exit)
		{
			return new Collision2D {
				collider = other.collider, otherCollider = self.collider, rigidbody = other.body, otherRigidbody = self.body,
				relativeVelocity = relativeVelocity,
				contacts = exit ? new ContactPoint2D[0] : new[] { new ContactPoint2D { point = point, normal = normal, collider = other.collider, otherCollider = self.collider } }
			};
		}

		// To the collider's object and, when it differs, its body's object.
		static void Deliver(Shape self, string message, object arg)
		{
			if (!Object.IsAlive(self.collider))
				return;
			GameObject go = self.collider.gameObject;
			Messages.SendToObject(go, message, arg);
			if (self.body != null && self.body.gameObject != go)
				Messages.SendToObject(self.body.gameObject, message, arg);
		}
	}
}
