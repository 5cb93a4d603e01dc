// Stand-in for Unity's Debug: each log is one line on standard output; drawing is a no-op.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }

		public static void LogError(object message) { Console.WriteLine("Error: " + message); }

		public static void DrawLine(Vector3 start, Vector3 end) { }

		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}
}
