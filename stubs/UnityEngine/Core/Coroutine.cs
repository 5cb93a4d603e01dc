// Stand-in for Unity's coroutine handle and yield instructions (WaitForSeconds, WaitForEndOfFrame, AsyncOperation, ResourceRequest).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int frame;
		internal object wait;
		internal double until;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	/// <summary>
	/// Lacks isDone and progress here, unlike Unity's AsyncOperation.
	/// </summary>
	public class AsyncOperation { }

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
