// Stand-in for Unity's Physics2D: the fixed-step integration, joints, contacts and their messages, and the queries.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);

		static readonly int[] ignored = new int[32];
		static int ids;
		internal static int NextId() { return ++ids; }
		const float Slop = 0.01f;

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { ignored[layer1] |= 1 << layer2; ignored[layer2] |= 1 << layer1; }
			else { ignored[layer1] &= ~(1 << layer2); ignored[layer2] &= ~(1 << layer1); }
		}

		struct Pair : IEquatable<Pair>
		{
			public readonly object a, b;
			public Pair(Collider2D a, Collider2D b) : this(a, a.id, b, b.id) { }
			public Pair(Rigidbody2D a, Rigidbody2D b) : this(a, a.id, b, b.id) { }
			Pair(object a, int ia, object b, int ib) { this.a = ia < ib ? a : b; this.b = ia < ib ? b : a; }
			public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
			public override bool Equals(object o) { return o is Pair p && Equals(p); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) * 31 + RuntimeHelpers.GetHashCode(b); }
		}

		class Hit
		{
			public Collider2D a, b;
			public bool trigger;
			public Vector2 normal, point;
		}

		static Dictionary<Pair, Hit> touching = new Dictionary<Pair, Hit>();

		static List<T> Alive<T>(List<T> all) where T : Object
		{
			all.RemoveAll(x => x == null);
			return new List<T>(all);
		}

		internal static void Simulate(float step)
		{
			var bodies = Alive(Rigidbody2D.all).Where(b => b.Live && b.bodyType != RigidbodyType2D.Static).ToList();
			var joints = Alive(Joint2D.all).Where(j => j.Live).ToList();
			foreach (var b in bodies)
			{
				b.inStep = true;
				b.start = b.position;
				if (b.Dynamic)
				{
					b.velocity = b.velocity + (gravity * b.gravityScale + b.force * b.InvMass) * step + b.impulse * b.InvMass;
					// Contacts and joints never change angularVelocity here, so a body turns only
					// by its own angularVelocity or by MoveRotation. In Unity, collisions also
					// make bodies spin.
					b.angularVelocity = b.freezeRotation ? 0f : b.angularVelocity / (1f + Rigidbody2D.AngularDrag * step);
				}
				b.force = b.impulse = Vector2.zero;
			}
			var ends = joints.Select(j => (j, a: j.body, off: (Vector2)j.transform.TransformPoint(j.anchor) - j.body.start,
				c: j.connectedBody != null && j.connectedBody.inStep ? j.connectedBody : null, w: j.ConnectedWorld())).Where(e => e.a.inStep).ToList();
			foreach (var e in ends.Where(e => e.j.Soft)) Spring(e.j as SpringJoint2D, e.a, e.a.start + e.off, e.c, e.w, step);
			foreach (var b in bodies) b.next = b.hasMove ? b.movePos : b.start + b.velocity * step;
			for (int it = 0; it < 8; it++)
				foreach (var e in ends.Where(e => !e.j.Soft))
				{
					float wa = e.a.InvMass, wc = e.c != null ? e.c.InvMass : 0f;
					if (wa + wc <= 0f) continue;
					Vector2 d = (e.c != null ? e.c.next + (e.w - e.c.start) : e.w) - (e.a.next + e.off);
					float len = d.magnitude, l = e.j.Length;
					if (l > 0f && len < 1e-6f) continue;
					Vector2 fix = l > 0f ? d * ((len - l) / len) : d;
					e.a.next += fix * (wa / (wa + wc));
					if (e.c != null) e.c.next -= fix * (wc / (wa + wc));
				}
			foreach (var b in bodies)
			{
				if (b.Dynamic && !b.hasMove) b.velocity = (b.next - b.start) / step;
				if (b.next.x != b.start.x || b.next.y != b.start.y) b.position = b.next;
				if (b.hasTurn) b.rotation = b.moveRot;
				else if (b.angularVelocity != 0f) b.rotation += b.angularVelocity * step;
				b.hasMove = b.hasTurn = b.inStep = false;
			}
			Contacts(joints);
		}

		static void Spring(SpringJoint2D j, Rigidbody2D a, Vector2 pa, Rigidbody2D c, Vector2 pc, float step)
		{
			float wa = a.InvMass, wc = c != null ? c.InvMass : 0f;
			if (wa + wc <= 0f) return;
			float w = 2f * MathF.PI * j.frequency, den = 1f + w * w * step * step + 2f * j.dampingRatio * w * step;
			Vector2 e = pa - pc, u = a.velocity - (c != null ? c.velocity : Vector2.zero), du;
			if (j.distance <= 0f) du = (u - e * (w * w * step)) / den - u;
			else
			{
				float len = e.magnitude;
				if (len < 1e-6f) return;
				Vector2 n = e / len;
				float r = Vector2.Dot(u, n);
				du = n * ((r - (len - j.distance) * w * w * step) / den - r);
			}
			if (a.Dynamic) a.velocity += du * (wa / (wa + wc));
			if (c != null && c.Dynamic) c.velocity -= du * (wc / (wa + wc));
		}

		static List<Collider2D> Colliders(int mask)
		{
			var list = Alive(Collider2D.all).Where(c => c.Live && (mask & 1 << c.gameObject.layer) != 0).ToList();
			foreach (var c in list) c.Refresh();
			return list;
		}

		static void Contacts(List<Joint2D> joints)
		{
			var cols = Colliders(-1).Where(c => { c.body = c.attachedRigidbody; return c.body == null || c.body.Live; }).OrderBy(c => c.min.x).ToList();
			var joined = new HashSet<Pair>(joints.Where(j => j.connectedBody != null).Select(j => new Pair(j.body, j.connectedBody)));
			var now = new Dictionary<Pair, Hit>();
			for (int i = 0; i < cols.Count; i++)
				for (int k = i + 1; k < cols.Count && cols[k].min.x <= cols[i].max.x; k++)
				{
					Collider2D a = cols[i], b = cols[k];
					Rigidbody2D ra = a.body, rb = b.body;
					if (a.min.y > b.max.y || b.min.y > a.max.y || ReferenceEquals(ra, rb)) continue;
					bool trigger = a.isTrigger || b.isTrigger, da = ra != null && ra.Dynamic, db = rb != null && rb.Dynamic;
					if (trigger ? !(ra != null && ra.bodyType != RigidbodyType2D.Static || rb != null && rb.bodyType != RigidbodyType2D.Static)
						: !(da || db) || ra != null && rb != null && joined.Contains(new Pair(ra, rb))) continue;
					if ((ignored[a.gameObject.layer] & 1 << b.gameObject.layer) != 0) continue;
					float sep = Shape2D.Separation(a.pieces, b.pieces, out Vector2 n, out Vector2 point);
					if (sep > (trigger ? 0f : Slop)) continue;
					Vector2 va = ra != null ? ra.velocity : Vector2.zero, vb = rb != null ? rb.velocity : Vector2.zero;
					if (!trigger)
					{
						float wa = da ? ra.InvMass : 0f, wb = db ? rb.InvMass : 0f;
						if (sep < 0f && wa + wb > 0f)
						{
							if (da) ra.position += n * (-sep * wa / (wa + wb));
							if (db) rb.position -= n * (-sep * wb / (wa + wb));
						}
						// Only the velocity component pointing into the contact is removed, with
						// no friction along the surface, so sliding bodies keep their tangential
						// speed. Unity's default material applies friction.
						if (da && Vector2.Dot(va, n) < 0f) ra.velocity = va - n * Vector2.Dot(va, n);
						if (db && Vector2.Dot(vb, n) > 0f) rb.velocity = vb - n * Vector2.Dot(vb, n);
					}
					now[new Pair(a, b)] = new Hit { a = a, b = b, trigger = trigger, normal = n, point = point };
				}
			var old = touching;
			touching = now;
			foreach (var t in now.Values)
				Send(t, old.TryGetValue(new Pair(t.a, t.b), out var o) && o.trigger == t.trigger ? "Stay" : "Enter");
			foreach (var kv in old)
				if (kv.Value.a != null && kv.Value.b != null && !(now.TryGetValue(kv.Key, out var t) && t.trigger == kv.Value.trigger))
					Send(kv.Value, "Exit");
		}

		static void Send(Hit t, string kind)
		{
			if (t.trigger)
			{
				Deliver(t.a, "OnTrigger" + kind + "2D", t.b);
				Deliver(t.b, "OnTrigger" + kind + "2D", t.a);
				return;
			}
			// Each collision carries a single contact point. Unity can report two points for a
			// contact along a face.
			Deliver(t.a, "OnCollision" + kind + "2D", new Collision2D { collider = t.b,
				contacts = new[] { new ContactPoint2D { point = t.point, normal = t.normal } } });
			Deliver(t.b, "OnCollision" + kind + "2D", new Collision2D { collider = t.a,
				contacts = new[] { new ContactPoint2D { point = t.point, normal = -t.normal } } });
		}

		static void Deliver(Collider2D c, string message, object arg)
		{
			if (c == null) return;
			var rb = c.attachedRigidbody;
			foreach (var go in rb != null && rb.gameObject != c.gameObject ? new[] { c.gameObject, rb.gameObject } : new[] { c.gameObject })
			{
				if (go == null || !go.activeInHierarchy) continue;
				foreach (var b in go.GetComponents<Behaviour>())
					if (b != null && go.activeInHierarchy) Engine.Call(b, message, arg);
			}
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			var hits = CircleCastAll(origin, radius, direction, distance, layerMask);
			return hits.Length > 0 ? hits[0] : default;
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			Vector2 dir = direction.normalized;
			if (dir == Vector2.zero) distance = 0f;
			Vector2 end = origin + dir * distance;
			var hits = new List<RaycastHit2D>();
			var s = new Shape2D(radius, origin);
			foreach (var c in Colliders(layerMask))
			{
				if (c.min.x > MathF.Max(origin.x, end.x) + radius || c.max.x < MathF.Min(origin.x, end.x) - radius ||
					c.min.y > MathF.Max(origin.y, end.y) + radius || c.max.y < MathF.Min(origin.y, end.y) - radius) continue;
				if (Cast(c, s, origin, dir, distance, out float t, out Vector2 n, out Vector2 p))
					hits.Add(new RaycastHit2D { collider = c, point = p, normal = n, distance = t });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		static bool Cast(Collider2D c, Shape2D s, Vector2 origin, Vector2 dir, float distance, out float t, out Vector2 n, out Vector2 p)
		{
			var one = new[] { s };
			t = 0f;
			if (Shape2D.Separation(one, c.pieces, out n, out p) <= 0f)
			{
				if (dir != Vector2.zero) n = -dir;
				return true;
			}
			// The cast samples at most 200 positions along the path and then bisects 8 times. The
			// reported distance is therefore approximate, and a long cast can step past a thin
			// collider, whereas Unity sweeps the circle continuously.
			int steps = Math.Clamp((int)MathF.Ceiling(distance / MathF.Max(s.r * 0.5f, 0.01f)), 1, 200);
			float lo = 0f;
			for (int k = 1; k <= steps; k++)
			{
				float hi = distance * k / steps;
				s.v[0] = origin + dir * hi;
				if (Shape2D.Separation(one, c.pieces, out n, out p) > 0f) { lo = hi; continue; }
				for (int i = 0; i < 8; i++)
				{
					t = (lo + hi) / 2f;
					s.v[0] = origin + dir * t;
					if (Shape2D.Separation(one, c.pieces, out _, out _) > 0f) lo = t; else hi = t;
				}
				t = hi;
				s.v[0] = origin + dir * t;
				Shape2D.Separation(one, c.pieces, out n, out p);
				s.v[0] = origin;
				return true;
			}
			s.v[0] = origin;
			return false;
		}

		public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask)
		{
			var hit = default(RaycastHit2D);
			if (MathF.Abs(ray.direction.z) < 1e-6f) return hit;
			var pt = new[] { new Shape2D(0f, Vector2.zero) };
			foreach (var c in Colliders(layerMask))
			{
				float t = (c.transform.position.z - ray.origin.z) / ray.direction.z;
				if (t < 0f || t > distance || hit.collider != null && t >= hit.distance) continue;
				Vector2 p = ray.origin + ray.direction * t;
				pt[0].v[0] = p;
				if (Shape2D.Separation(pt, c.pieces, out _, out _) <= 0f) hit = new RaycastHit2D { collider = c, point = p, distance = t };
			}
			return hit;
		}
	}
}
