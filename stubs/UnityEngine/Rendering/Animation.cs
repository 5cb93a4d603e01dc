// Stand-in for Unity's legacy Animation (a state per clip name holding speed and time; clips are placeholders 1 s long).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue(name, out state)) states[name] = state = new AnimationState();
				return state;
			}
		}
	}

	public class AnimationState
	{
		public float speed = 1f;
		public float time;
		public float length { get; } = 1f;
	}
}
