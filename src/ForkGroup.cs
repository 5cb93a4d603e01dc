/*
 * Builds a row of forks from the first child Fork at Awake. It clones that fork count - 1 times
 * under the same parent, spaces the clones evenly over xAxisDistance, lifts them on an arch, and
 * sets every fork's Platform axis and per-fork delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class ForkGroup : CopyableBase {
	public int count = 5;
	public float yAxisDistance = 2f;
	public float xAxisDistance = 10f;
	public bool xRevert = false;
	public bool yRevert = false;
	public Vector2 vibreateAxis = Vector2.zero;
	public List<float> delays = new List<float>();

	private Fork original;

	public override void Copy(CopyableBase copy) {
		base.Copy(copy);
		if (copy) {
			ForkGroup fg = copy.GetComponent<ForkGroup>();
			if (fg) {
				count = fg.count;
				yAxisDistance = fg.yAxisDistance;
				xAxisDistance = fg.xAxisDistance;
				xRevert = fg.xRevert;
				yRevert = fg.yRevert;
				vibreateAxis = fg.vibreateAxis;
				// Copied into a new list so the two groups don't share one list.
				delays = new List<float>(fg.delays.ToArray());
			}
		}
	}

	private void Awake() {
		original = GetComponentInChildren<Fork>();
		if (original) {
			// For example, count 5 and distance 10 give 2.5 per step; count 1 divides by zero, but
			// the loop then makes no clones.
			float xDelta = xAxisDistance / (count - 1);
			float xDir = xRevert ? -1 : 1;
			float yDir = yRevert ? -1 : 1;
			original.GetComponentInChildren<Platform>().axis = (Vector2)transform.TransformDirection(vibreateAxis);
			if (delays.Count > 0) {
				original.GetComponentInChildren<Platform>().delayTime = delays[0];
			}
			for (int i = 1; i < count; i ++) {
				GameObject clone = Instantiate(original.gameObject, original.transform.parent);
				clone.transform.localPosition = original.transform.localPosition + Vector3.left * xDelta * i * xDir;
				float xNormalized = (float)i / (float)(count - 1);
				// Half-sine arch: with yRevert off, the middle fork of five sits yAxisDistance up and
				// the two end forks sit at 0.
				clone.transform.localPosition += Vector3.up * Mathf.Sin(Mathf.PI * xNormalized) * yAxisDistance * yDir;
				// Clones beyond the end of delays keep the delay copied from the original, which
				// is delays[0] when that was set.
				if (i < delays.Count) {
					clone.GetComponentInChildren<Platform>().delayTime = delays[i];
				}
				clone.GetComponentInChildren<Platform>().axis = (Vector2)transform.TransformDirection(vibreateAxis);
			}
		}
	}
}
