// Stand-in for Unity's Material (shading is art, so what is set on it goes nowhere) and MaterialPropertyBlock (holds the properties set on it).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public void SetColor(string name, Color value) { }
		public void SetTextureOffset(string name, Vector2 value) { }
	}

	public class MaterialPropertyBlock
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetColor(string name, Color value) { colors[name] = value; }
		public void SetFloat(string name, float value) { floats[name] = value; }
	}
}
