// Stand-in for the Shapes package: src only imports the Shapes namespace and uses none of its types.
namespace Shapes {
	public abstract class ShapeRenderer : UnityEngine.MonoBehaviour { }
}
