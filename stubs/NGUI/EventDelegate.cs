// Stand-in for NGUI's EventDelegate: calls a method, by name, on a target behaviour (private ones too).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate {
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName) {
		this.target = target;
		this.methodName = methodName;
	}

	public bool Execute() {
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			MethodInfo m = t.GetMethod(methodName, flags, null, Type.EmptyTypes, null);
			if (m == null) continue;
			m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
			return true;
		}
		Debug.LogError(target.GetType().Name + " has no method " + methodName + "() to call");
		return false;
	}

	public static void Execute(List<EventDelegate> list) {
		if (list == null) return;
		// Each one that was there at the start runs once, unless a handler before it took it out.
		foreach (EventDelegate del in list.ToArray()) {
			if (del != null && list.Contains(del)) del.Execute();
		}
	}
}
