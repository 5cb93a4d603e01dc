// Stand-in for Unity's Transform: the hierarchy and local/world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		[SerializeField] Vector3 lp;
		[SerializeField] Quaternion lr = Quaternion.identity;
		[SerializeField] Vector3 ls = Vector3.one;
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentT != null ? parentT.TransformPoint(lp) : lp; }
			set { lp = parentT != null ? parentT.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return parentT != null ? parentT.rotation * lr : lr; }
			set { lr = parentT != null ? Quaternion.Inverse(parentT.rotation) * value : value; }
		}

		internal Vector3 lossyScale => parentT != null ? Mul(parentT.lossyScale, ls) : ls;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = lp + lr * Mul(ls, p);
			return parentT != null ? parentT.TransformPoint(v) : v;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(lr) * (p - lp), ls);
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }

		/// <summary>
		/// Setting a parent inside this Transform's own subtree is not refused in this stub; Unity
		/// refuses it.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == null) p = null;
			if (ReferenceEquals(p, parentT)) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				ls = p != null ? Div(ws, p.lossyScale) : ws;
			}
			if (was != go.activeInHierarchy) Engine.ActiveChanged(go, !was);
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// A root Transform keeps its place in this stub; Unity also orders root objects within the
		/// scene.
		/// </summary>
		public void SetAsLastSibling() { if (parentT != null) SetSiblingIndex(parentT.children.Count); }
		public void SetSiblingIndex(int index)
		{
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Insert(System.Math.Clamp(index, 0, parentT.children.Count), this);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
				if (part.Length > 0 && (t = t.children.Find(c => c.name == part)) == null) return null;
			return t;
		}

		internal void ReplaceBy(Transform n)
		{
			n.lp = lp; n.lr = lr; n.ls = ls;
			n.parentT = parentT;
			if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = n;
			n.children.AddRange(children);
			foreach (var c in children) c.parentT = n;
			go.comps[go.comps.IndexOf(this)] = n;
			destroyed = true;
		}

		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f); }
	}
}
