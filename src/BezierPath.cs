/*
 * Evaluates a piecewise cubic curve over a list of points. The handles each point carries are
 * offsets from its position.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cubic Bezier curve through its points, each span taking an equal share of 0..1.
/// </summary>
public class BezierPath
{
	private List<BezierPathPoint> points = new List<BezierPathPoint>();

	public void Reset()
	{
		points.Clear();
	}

	public void AddPoint(BezierPathPoint point)
	{
		points.Add(point);
	}

	public BezierPathPoint GetPoint(int index)
	{
		return points[index];
	}

	public Vector3 GetPosition(float percent)
	{
		// At least one point is needed. With a single point, its position is returned for any
		// percent.
		if (points.Count == 1)
		{
			return points[0].position;
		}
		// percent is clamped and scaled by the span count, and the span index is capped so that
		// percent 1 lands at t 1 of the last span. For example, 4 points and 0.5 give f 1.5, span
		// 1 and t 0.5.
		float f = Mathf.Clamp01(percent) * (points.Count - 1);
		int i = Mathf.Min((int)f, points.Count - 2);
		float t = f - i;
		float s = 1f - t;
		BezierPathPoint a = points[i];
		BezierPathPoint b = points[i + 1];
		// a's nextHandle and b's prevHandle are added to their positions to form the two inner
		// control points.
		return s * s * s * a.position + 3f * s * s * t * (a.position + a.nextHandle)
			+ 3f * s * t * t * (b.position + b.prevHandle) + t * t * t * b.position;
	}
}
