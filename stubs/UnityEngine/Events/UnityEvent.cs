// Stand-in for Unity's UnityEvent and UnityAction (runtime listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		List<UnityAction> calls;
		List<UnityAction> Calls => calls ?? (calls = new List<UnityAction>());
		public void AddListener(UnityAction call) { Calls.Add(call); }
		public void RemoveListener(UnityAction call) { Calls.Remove(call); }
		public void RemoveAllListeners() { Calls.Clear(); }
		public void Invoke() { foreach (var call in Calls.ToArray()) call(); }
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> calls;
		List<UnityAction<T0>> Calls => calls ?? (calls = new List<UnityAction<T0>>());
		public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Calls.Remove(call); }
		public void RemoveAllListeners() { Calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (var call in Calls.ToArray()) call(arg0); }
	}
}
