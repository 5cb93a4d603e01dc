// Stand-in for NGUI's EventDelegate: calls a method, by name, on a target behaviour (private ones too).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate {
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate(MonoBehaviour target, string methodName) {
		this.target = target;
		this.methodName = methodName;
	}

	void Execute() {
		if (target == null) return;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			MethodInfo m = t.GetMethod(methodName, flags, null, Type.EmptyTypes, null);
			if (m == null) continue;
			m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
			return;
		}
		Debug.LogError(target.GetType().Name + " has no method " + methodName + "() to call");
	}

	public static void Execute(List<EventDelegate> list) {
		if (list == null) return;
		// Each one that was there at the start runs once, unless a handler before it took it out.
		foreach (EventDelegate del in list.ToArray()) {
			if (list.Contains(del)) del.Execute();
		}
	}
}
