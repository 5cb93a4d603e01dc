// Stand-in for Unity UI's Outline effect (holds its colour; draws nothing).
namespace UnityEngine.UI
{
	public class Outline : MonoBehaviour
	{
		public Color effectColor;
	}
}
