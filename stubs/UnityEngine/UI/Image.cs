// Stand-in for Unity UI's Image (holds its sprite and fill amount; draws nothing).
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		public Sprite sprite;
		[SerializeField] float m_FillAmount = 1f;

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}
}
