// Stand-in for Unity's renderers (hold their materials, sprite, colour and points; nothing is drawn).
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public Material[] materials = new Material[0];

		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { materials = new[] { value }; }
		}

		/// <summary>
		/// Drops the block. Unity applies the block's values over the materials' when this renderer
		/// draws.
		/// </summary>
		public void SetPropertyBlock(MaterialPropertyBlock properties) { }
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
		[SerializeField] Vector3[] points = new Vector3[2];

		public int positionCount
		{
			get { return points.Length; }
			set { Array.Resize(ref points, value); }
		}

		public void SetPosition(int index, Vector3 position) { points[index] = position; }
	}

	public class TrailRenderer : Renderer
	{
		public void Clear() { }
	}
}
