// Stand-in for Unity's Animator: no state machine runs, so the parameters set on it go nowhere.

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public void SetBool(string name, bool value) { }
		public void SetTrigger(string name) { }
		public void ResetTrigger(string name) { }
	}
}
