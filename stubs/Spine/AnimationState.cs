// Stand-in for the Spine runtime's AnimationState, TrackEntry and Animation (skeletons are art: every animation lasts a placeholder 1 s).
using System;
using System.Collections.Generic;

namespace Spine {
	public class Animation {
		public string name;
		/// <summary>
		/// Every animation lasts 1 s in this stub, while Spine takes each duration from the
		/// skeleton data.
		/// </summary>
		public float duration = 1f;
	}

	public class TrackEntry {
		public Animation animation;
		public bool loop;
		public float timeScale = 1f;
		public float TrackTime;
		public event AnimationState.TrackEntryDelegate Complete;

		internal void Advance(float delta) {
			float last = TrackTime, d = animation.duration;
			TrackTime += delta * timeScale;
			bool completed = loop ? MathF.Floor(TrackTime / d) > MathF.Floor(last / d) : last < d && TrackTime >= d;
			if (completed && Complete != null) Complete(this);
		}
	}

	public class AnimationState {
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
			while (tracks.Count <= trackIndex) tracks.Add(null);
			return tracks[trackIndex] = new TrackEntry { animation = new Animation { name = animationName }, loop = loop };
		}

		public TrackEntry GetCurrent(int trackIndex) {
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public void Update(float delta) {
			for (int i = 0; i < tracks.Count; i++) if (tracks[i] != null) tracks[i].Advance(delta);
		}
	}
}
