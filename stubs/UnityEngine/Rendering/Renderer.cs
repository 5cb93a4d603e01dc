// Stand-in for Unity's renderers (hold their materials, sprite, colour and points; nothing is drawn).
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public Material[] materials = new Material[0];
		MaterialPropertyBlock propertyBlock;

		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { materials = new[] { value }; }
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties) { propertyBlock = properties; }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public float startWidth = 1f;
		public float endWidth = 1f;
		public float widthMultiplier = 1f;
		public AnimationCurve widthCurve;
		[SerializeField] Vector3[] m_Positions = new Vector3[2];

		public int positionCount
		{
			get { return m_Positions.Length; }
			set { Array.Resize(ref m_Positions, value); }
		}

		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
	}

	public class TrailRenderer : Renderer
	{
		public void Clear() { }
	}
}
