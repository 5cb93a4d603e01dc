// Stand-in for Unity's Input (keys and the pointer), fed by the host: a press lasts the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape }

	public static class Input
	{
		static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static bool pointerHeld, pointerPending, pointerDown;

		public static bool multiTouchEnabled;
		public static Vector3 mousePosition;

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		public static bool GetMouseButtonDown(int button) { return button == 0 && pointerDown; }

		public static void PressKey(KeyCode key) { pending.Add(key); }

		public static void SetPointer(Vector2 position, bool held)
		{
			mousePosition = position;
			if (held && !pointerHeld) pointerPending = true;
			pointerHeld = held;
		}

		public static void BeginFrame()
		{
			down.Clear();
			down.UnionWith(pending);
			pending.Clear();
			pointerDown = pointerPending;
			pointerPending = false;
		}
	}
}
