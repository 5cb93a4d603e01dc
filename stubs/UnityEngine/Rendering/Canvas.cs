// Stand-in for Unity's Canvas and CanvasGroup (hold their settings; nothing is drawn).
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;

		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Behaviour { }
}
