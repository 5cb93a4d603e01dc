// Stand-in for Unity's GameObject: active state, layer, tag, components and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool activeSelf0 = true, isAsset, pending, keep;

		public int layer;
		/// <summary>
		/// Starts null in this stub, while in Unity a new GameObject's tag is "Untagged"; setting
		/// an undefined tag is not checked here either.
		/// </summary>
		public string tag;

		public GameObject() : this("GameObject") { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (var t in components) AddComponent(t);
		}

		internal GameObject(string name, bool withTransform)
		{
			this.name = name;
			Engine.Register(this);
			if (withTransform) AddComponentRaw(typeof(Transform));
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelf0;
		public bool activeInHierarchy => !isAsset && ActiveChain;
		internal bool ActiveChain => activeSelf0 && (tr.parentT == null || tr.parentT.go.ActiveChain);
		internal bool Live => !destroyed && !pending && activeInHierarchy;

		public void SetActive(bool value)
		{
			if (activeSelf0 == value) return;
			bool was = activeInHierarchy;
			activeSelf0 = value;
			if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type)
		{
			if (tr != null && type.IsInstanceOfType(tr)) return tr;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!r.type.IsAbstract && GetComponent(r.type) == null) AddComponent(r.type);
			var c = AddComponentRaw(type);
			Engine.Added(c);
			return c;
		}

		internal Component AddComponentRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			if (c is Transform t)
			{
				if (tr != null) tr.ReplaceBy(t);
				else comps.Insert(0, t);
				tr = t;
			}
			else comps.Add(c);
			Engine.Track(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in comps) if (c is T t) return t;
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var l = new List<T>();
			foreach (var c in comps) if (c is T t) l.Add(t);
			return l.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var l = Down<T>(includeInactive, true);
			return l.Count > 0 ? l[0] : default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Down<T>(includeInactive, false).ToArray(); }

		public T GetComponentInParent<T>()
		{
			var l = Up<T>(true);
			return l.Count > 0 ? l[0] : default;
		}

		public T[] GetComponentsInParent<T>() { return Up<T>(false).ToArray(); }

		List<T> Down<T>(bool all, bool one)
		{
			var l = new List<T>();
			if (all || ActiveChain) Down(this, all, one, l);
			else if (one)
				foreach (var c in comps)
					if (c is T t) { l.Add(t); break; }
			return l;
		}

		static void Down<T>(GameObject g, bool all, bool one, List<T> l)
		{
			if (!all && !g.activeSelf0) return;
			foreach (var c in g.comps)
				if (c is T t) { l.Add(t); if (one) return; }
			foreach (var ch in g.tr.children)
			{
				Down(ch.go, all, one, l);
				if (one && l.Count > 0) return;
			}
		}

		List<T> Up<T>(bool one)
		{
			var l = new List<T>();
			for (var t = tr; t != null; t = t.parentT)
				if (t.go.ActiveChain)
					foreach (var c in t.go.comps)
						if (c is T x) { l.Add(x); if (one) return l; }
			return l;
		}

		/// <summary>
		/// Matches the whole name only in this stub; Unity also reads a name containing '/' as a
		/// path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (var g in Engine.objects)
				if (g.name == name && !g.destroyed && g.activeInHierarchy) return g;
			return null;
		}
	}
}
