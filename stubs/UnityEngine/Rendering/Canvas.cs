// Stand-in for Unity's Canvas and CanvasGroup (hold their settings; nothing is drawn).
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;

		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Behaviour { }
}
