// Stand-in for Spine-Unity's SkeletonAnimation: plays its AnimationState on the frame loop, without skeleton art.
using UnityEngine;

namespace Spine.Unity {
	/// <summary>
	/// Loads and draws no skeleton in this stub; only the animation timing runs.
	/// </summary>
	public class SkeletonAnimation : MonoBehaviour {
		[SerializeField] string _animationName;
		public bool loop;
		public float timeScale = 1f;

		public Spine.AnimationState AnimationState { get; private set; }

		public string AnimationName {
			get { return _animationName; }
			set {
				_animationName = value;
				if (AnimationState != null && !string.IsNullOrEmpty(value)) AnimationState.SetAnimation(0, value, loop);
			}
		}

		void Awake() {
			AnimationState = new Spine.AnimationState();
			if (!string.IsNullOrEmpty(_animationName)) AnimationState.SetAnimation(0, _animationName, loop);
		}

		void Update() {
			AnimationState.Update(Time.deltaTime * timeScale);
		}
	}
}
