/*
 * Each left click toggles a child Spine skeleton's active state, rewinding its animation when
 * shown.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class AnimationTest:MonoBehaviour {
	bool show = true;
	void Start () {
		
	}
	
	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			SkeletonAnimation anim = GetComponentInChildren<SkeletonAnimation> (true);
			// The flag starts true, so the first click hides the skeleton.
			show = !show;
			if (show) {
				anim.gameObject.SetActive (true);
				var track = anim.AnimationState.GetCurrent(0);
				// Restarts track 0 from time zero.
				track.TrackTime = 0;
			} else {
				anim.gameObject.SetActive (false);
			}
		}
			
	}
}
