// Stand-in for Unity's Collider2D and its shapes (circle, box, capsule, polygon by its bounds).
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		internal static readonly List<Collider2D> all = new List<Collider2D>();

		public bool isTrigger;
		public Vector2 offset;

		internal Shape2D[] pieces;
		internal Vector2 min, max;
		internal Rigidbody2D body;
		internal readonly int id = Physics2D.NextId();

		internal Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

		internal abstract void Build(List<Shape2D> into);

		internal Vector2 P(Vector2 local) { return transform.TransformPoint(local + offset); }

		internal float Scale(float r)
		{
			Vector2 c = P(Vector2.zero);
			return r * System.MathF.Max((P(Vector2.right) - c).magnitude, (P(Vector2.up) - c).magnitude);
		}

		internal void Refresh()
		{
			var l = new List<Shape2D>();
			Build(l);
			pieces = l.ToArray();
			min = new Vector2(float.MaxValue, float.MaxValue);
			max = -min;
			foreach (var s in pieces)
				foreach (var v in s.v)
				{
					min = new Vector2(System.MathF.Min(min.x, v.x - s.r), System.MathF.Min(min.y, v.y - s.r));
					max = new Vector2(System.MathF.Max(max.x, v.x + s.r), System.MathF.Max(max.y, v.y + s.r));
				}
		}

		internal bool Live => this != null && enabled && gameObject.activeInHierarchy;

		void OnEnable() { all.Add(this); }

		void OnDisable() { all.Remove(this); }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override void Build(List<Shape2D> into) { into.Add(new Shape2D(Scale(radius), P(Vector2.zero))); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override void Build(List<Shape2D> into)
		{
			Vector2 h = size / 2f;
			into.Add(new Shape2D(0f, P(new Vector2(-h.x, -h.y)), P(new Vector2(h.x, -h.y)), P(h), P(new Vector2(-h.x, h.y))));
		}
	}

	public class CapsuleCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(0.5f, 1f);

		internal override void Build(List<Shape2D> into)
		{
			// The capsule's axis follows the longer side of size. Unity takes it from the
			// capsule's direction property, whatever the size.
			bool up = size.y >= size.x;
			float r = (up ? size.x : size.y) / 2f, h = System.MathF.Max(0f, (up ? size.y : size.x) / 2f - r);
			Vector2 a = up ? new Vector2(0f, h) : new Vector2(h, 0f);
			into.Add(new Shape2D(Scale(r), P(-a), P(a)));
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

		internal override void Build(List<Shape2D> into)
		{
			Vector2 lo = new Vector2(float.MaxValue, float.MaxValue), hi = -lo;
			foreach (var q in points)
			{
				Vector2 p = P(q);
				lo = new Vector2(System.MathF.Min(lo.x, p.x), System.MathF.Min(lo.y, p.y));
				hi = new Vector2(System.MathF.Max(hi.x, p.x), System.MathF.Max(hi.y, p.y));
			}
			if (points.Length > 0) into.Add(new Shape2D(0f, lo, new Vector2(hi.x, lo.y), hi, new Vector2(lo.x, hi.y)));
		}
	}
}
