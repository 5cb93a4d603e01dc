// Stand-in for Unity UI's ScrollRect (holds its scroll position).
namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition = 1f;
	}
}
