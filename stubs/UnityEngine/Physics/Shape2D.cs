// Stand-in geometry for the 2D physics: convex pieces (a point, a segment or a polygon) rounded by a radius.
namespace UnityEngine
{
	internal class Shape2D
	{
		public readonly Vector2[] v;
		public readonly float r;

		public Shape2D(float r, params Vector2[] v) { this.r = r; this.v = v; }

		Vector2 Center()
		{
			Vector2 c = Vector2.zero;
			foreach (var p in v) c += p;
			return c / v.Length;
		}

		static Vector2 OnSegment(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 d = b - a;
			float l = d.sqrMagnitude, t = l > 1e-12f ? Vector2.Dot(p - a, d) / l : 0f;
			return a + d * (t < 0f ? 0f : t > 1f ? 1f : t);
		}

		Vector2 ClosestCore(Vector2 p)
		{
			if (v.Length == 1) return v[0];
			if (v.Length == 2) return OnSegment(p, v[0], v[1]);
			Vector2 best = v[0];
			float bd = float.MaxValue;
			for (int i = 0; i < v.Length; i++)
			{
				Vector2 q = OnSegment(p, v[i], v[(i + 1) % v.Length]);
				float d = (q - p).sqrMagnitude;
				if (d < bd) { bd = d; best = q; }
			}
			return best;
		}

		void Project(Vector2 axis, out float lo, out float hi)
		{
			lo = float.MaxValue; hi = float.MinValue;
			foreach (var p in v) { float d = Vector2.Dot(p, axis); if (d < lo) lo = d; if (d > hi) hi = d; }
		}

		// Separating-axis test on the cores; on overlap gives the smallest push for a out of b.
		static bool Sat(Shape2D a, Shape2D b, out float depth, out Vector2 n)
		{
			depth = float.MaxValue; n = Vector2.up;
			int count = 0;
			foreach (var s in new[] { a, b })
			{
				int edges = s.v.Length == 1 ? 0 : s.v.Length == 2 ? 1 : s.v.Length;
				for (int i = 0; i < edges; i++)
				{
					Vector2 e = (s.v[(i + 1) % s.v.Length] - s.v[i]).normalized;
					if (e == Vector2.zero) continue;
					foreach (var axis in s.v.Length == 2 ? new[] { new Vector2(-e.y, e.x), e } : new[] { new Vector2(-e.y, e.x) })
					{
						count++;
						a.Project(axis, out float alo, out float ahi);
						b.Project(axis, out float blo, out float bhi);
						float up = bhi - alo, down = ahi - blo;
						if (up < 0f || down < 0f) return false;
						if (up < depth) { depth = up; n = axis; }
						if (down < depth) { depth = down; n = -axis; }
					}
				}
			}
			return count > 0;
		}

		// Signed distance between a and b (negative when they overlap), n the unit normal from b towards a.
		public static float Separation(Shape2D a, Shape2D b, out Vector2 n, out Vector2 point)
		{
			if (Sat(a, b, out float depth, out n))
			{
				point = (a.Center() + b.Center()) / 2f;
				return -depth - a.r - b.r;
			}
			Vector2 pa = a.v[0], pb = b.v[0];
			float best = float.MaxValue;
			foreach (var p in a.v) { Vector2 q = b.ClosestCore(p); float d = (p - q).sqrMagnitude; if (d < best) { best = d; pa = p; pb = q; } }
			foreach (var p in b.v) { Vector2 q = a.ClosestCore(p); float d = (p - q).sqrMagnitude; if (d < best) { best = d; pa = q; pb = p; } }
			float dist = System.MathF.Sqrt(best);
			n = dist > 1e-6f ? (pa - pb) / dist : (a.Center() - b.Center()).normalized;
			if (n == Vector2.zero) n = Vector2.up;
			point = pb + n * b.r;
			return dist - a.r - b.r;
		}

		public static float Separation(Shape2D[] a, Shape2D[] b, out Vector2 n, out Vector2 point)
		{
			float best = float.MaxValue;
			n = Vector2.up; point = Vector2.zero;
			foreach (var x in a)
				foreach (var y in b)
				{
					float s = Separation(x, y, out Vector2 sn, out Vector2 sp);
					if (s < best) { best = s; n = sn; point = sp; }
				}
			return best;
		}
	}
}
