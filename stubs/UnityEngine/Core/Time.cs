// Stand-in for Unity's Time: frame-based (1/60 s a frame, scaled by timeScale), never the wall clock.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal const float Frame = 1f / 60f;
		internal static double now, fixedNow;
		internal static bool inFixed;
		static float scale = 1f, fixedStep = 0.02f;

		public static float deltaTime => inFixed ? fixedStep : Frame * scale;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
		public static float fixedDeltaTime { get { return fixedStep; } set { fixedStep = Math.Max(0.0001f, value); } }
		internal static float time => (float)(inFixed ? fixedNow : now);

		internal static void Advance()
		{
			now += Frame * scale;
		}
	}
}
