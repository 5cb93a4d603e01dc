// Stand-in for Unity UI's Image (holds its sprite and fill amount; draws nothing).
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		public Sprite sprite;
		[SerializeField] float fill = 1f;

		public float fillAmount
		{
			get { return fill; }
			set { fill = Mathf.Clamp01(value); }
		}
	}
}
