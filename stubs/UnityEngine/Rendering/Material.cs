// Stand-in for Unity's Material and MaterialPropertyBlock (shading is art, so what is set on them goes nowhere).
namespace UnityEngine
{
	public class Material : Object
	{
		public void SetColor(string name, Color value) { }
		public void SetTextureOffset(string name, Vector2 value) { }
	}

	public class MaterialPropertyBlock
	{
		public void SetColor(string name, Color value) { }
		public void SetFloat(string name, float value) { }
	}
}
