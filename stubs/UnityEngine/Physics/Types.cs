// Stand-in for Unity's small 2D physics types: body enums, LayerMask, hits, collisions, materials.
using System;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }

	public enum ForceMode2D { Force, Impulse }

	public struct LayerMask
	{
		public int value;

		// The game's layers by number; only the ones it names.
		static readonly string[] names = { "Default", null, "Ignore Raycast", null, null, null, null, null,
			"Terrain", "Wall", "Entity", "Flying", "Grass", "Decorate", "Sticker", "OnlySticker", "OnlyTerrain", "OnlyPlayer", "Chain", "Player" };

		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

		public static int NameToLayer(string name) { return name == null ? -1 : Array.IndexOf(names, name); }

		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
			return m;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point, normal;
		public float distance;

		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public struct ContactPoint2D
	{
		public Vector2 point, normal;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public ContactPoint2D[] contacts;

		public GameObject gameObject => collider.attachedRigidbody != null ? collider.attachedRigidbody.gameObject : collider.gameObject;
		public Transform transform => gameObject.transform;
	}

	/// <summary>
	/// Unity's PhysicsMaterial2D carries friction and bounciness. This stub has no members, so
	/// nothing can set or read them.
	/// </summary>
	public class PhysicsMaterial2D : Object { }

	public class Rigidbody : Component
	{
		public bool isKinematic;
	}
}
