// Stand-in for Unity's Object: name, fake null after destruction, Destroy, Instantiate, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }

		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj, float t = 0f) { if (obj) Engine.DestroyLater(obj, t); }

		public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, parent != null); }

		// Unity's Instantiate: the hierarchy is copied, then each component's serialized fields, with references
		// into the copied hierarchy pointed at the copies; the copy wakes once it is whole.
		static Object Clone(Object original, Transform parent, bool underParent)
		{
			// Anything but a GameObject or Component throws InvalidCastException here, because it
			// is cast to Component; Unity's Instantiate also copies other Objects, such as assets.
			var src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var made = new List<GameObject>();
			var root = CloneTree(src, map, made);
			root.name = src.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component c) CopyFields(c, pair.Value, c.GetType(), map, 0);
			var rt = root.transform;
			if (underParent) rt.SetParent(parent, false);
			else { rt.localPosition = src.transform.position; rt.localRotation = src.transform.rotation; }
			Engine.Born(made);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> made)
		{
			var go = new GameObject(src.name, false);
			made.Add(go);
			go.pending = true;
			go.layer = src.layer;
			go.tag = src.tag;
			go.activeSelf0 = src.activeSelf0;
			map[src] = go;
			foreach (var c in src.comps) map[c] = go.AddComponentRaw(c.GetType());
			foreach (var child in src.transform.children)
				CloneTree(child.gameObject, map, made).transform.SetParent(go.transform, false);
			return go;
		}

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (IsSerialized(f)) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
				}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) return false;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType);
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsValueType) return true;
			return Marked(t) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		static bool Marked(Type t) { return t.IsDefined(typeof(SerializableAttribute), false); }

		static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t))
				return v is Object o && map.TryGetValue(o, out var c) ? c : v;
			if (t.IsPrimitive || t.IsEnum) return v;
			if (t == typeof(string)) return v ?? "";
			if (t.IsArray)
			{
				var a = (Array)v ?? Array.CreateInstance(t.GetElementType(), 0);
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), t.GetElementType(), map, depth), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				if (v != null)
					foreach (var e in (IList)v) l.Add(Copy(e, t.GetGenericArguments()[0], map, depth));
				return l;
			}
			if (depth > 10) return t.IsValueType ? v : null;
			if (t.IsValueType)
			{
				if (Marked(t)) CopyFields(v, v, t, map, depth + 1);
				return v;
			}
			var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			if (v != null) CopyFields(v, n, t, map, depth + 1);
			return n;
		}
	}

	public enum SendMessageOptions { DontRequireReceiver }
}
