// Stand-in for Unity's RectTransform (anchors and pivot at the centre: anchoredPosition is the local position).
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);
	}

	public static class RectTransformUtility
	{
		// The root RectTransform is the canvas, centred on the screen; its width in canvas units sets the scale.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector2 offset = Vector2.zero;
			RectTransform root = rect;
			while (root.parent is RectTransform parent)
			{
				offset += root.anchoredPosition;
				root = parent;
			}
			float scale = root.sizeDelta.x > 0f ? root.sizeDelta.x / Screen.width : 1f;
			localPoint = (screenPoint - new Vector2(Screen.width, Screen.height) * 0.5f) * scale - offset;
			return true;
		}
	}
}
