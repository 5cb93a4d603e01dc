using UnityEngine;

/// <summary>
/// A key of a BezierPath: its handles are offsets from position toward the previous and the next
/// key.
/// </summary>
public class BezierPathPoint
{
	public Vector3 position;
	public Vector3 direction;
	public Vector3 prevHandle;
	public Vector3 nextHandle;

	public BezierPathPoint(Vector3 pos, Vector3 dir)
	{
		position = pos;
		direction = dir;
	}
}
