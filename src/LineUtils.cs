using UnityEngine;

public static class LineUtils
{
	/// <summary>
	/// Returns 1 and sets p when segment ab crosses segment cd (ends included), else 0; parallel
	/// segments never cross.
	/// </summary>
	public static int GetIntersection(Vector2 a, Vector2 b, Vector2 c, Vector2 d, ref Vector2 p)
	{
		Vector2 r = b - a;
		Vector2 s = d - c;
		Vector2 ac = c - a;
		float denom = r.x * s.y - r.y * s.x;
		if (denom == 0f)
		{
			return 0;
		}
		float t = (ac.x * s.y - ac.y * s.x) / denom;
		float u = (ac.x * r.y - ac.y * r.x) / denom;
		if (t < 0f || t > 1f || u < 0f || u > 1f)
		{
			return 0;
		}
		p = a + r * t;
		return 1;
	}
}
