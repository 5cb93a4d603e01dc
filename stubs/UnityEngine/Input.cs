// Stand-in for Unity's Input (keys and the pointer), fed by the host: a press lasts the next frame.
namespace UnityEngine
{
	public enum KeyCode { Escape }

	public static class Input
	{
		// Escape is the only key, so a key press is one flag.
		static bool keyPending, keyDown;
		static bool pointerHeld, pointerPending, pointerDown;

		public static bool multiTouchEnabled;
		public static Vector3 mousePosition;

		public static bool GetKeyDown(KeyCode key) { return keyDown; }

		public static bool GetMouseButtonDown(int button) { return pointerDown; }

		public static void PressKey(KeyCode key) { keyPending = true; }

		internal static void SetPointer(Vector2 position, bool held)
		{
			mousePosition = position;
			if (held && !pointerHeld) pointerPending = true;
			pointerHeld = held;
		}

		internal static void BeginFrame()
		{
			keyDown = keyPending;
			keyPending = false;
			pointerDown = pointerPending;
			pointerPending = false;
		}
	}
}
