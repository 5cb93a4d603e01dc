// Stand-in for Unity's EventSystem input module: the host sends pointer down, up and click to a UI object.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class UIInput
	{
		static GameObject pressed;

		// As Unity's ExecuteEvents: the event goes to the nearest object, from go up its parents, with an
		// enabled handler, and to every handler component on that object.
		public static void Down(GameObject go, Vector2 screenPos)
		{
			Input.SetPointer(screenPos, true);
			pressed = Handler<IPointerDownHandler>(go) ?? Handler<IPointerClickHandler>(go);
			Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(new PointerEventData()));
		}

		public static void Up(GameObject go, Vector2 screenPos, Vector2 pressPos)
		{
			Input.SetPointer(screenPos, false);
			var target = pressed ?? Handler<IPointerDownHandler>(go) ?? Handler<IPointerClickHandler>(go);
			pressed = null;
			Send<IPointerUpHandler>(target, h => h.OnPointerUp(new PointerEventData()));
		}

		public static void Click(GameObject go)
		{
			Send<IPointerClickHandler>(Handler<IPointerClickHandler>(go), h => h.OnPointerClick(new PointerEventData()));
		}

		static List<T> Handlers<T>(GameObject go) where T : class
		{
			var list = new List<T>();
			if (go == null || !go.activeInHierarchy) return list;
			foreach (var b in go.GetComponents<Behaviour>())
				if (b is T h && b.enabled) list.Add(h);
			return list;
		}

		static GameObject Handler<T>(GameObject go) where T : class
		{
			for (var t = go != null ? go.transform : null; t != null; t = t.parent)
				if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
			return null;
		}

		static void Send<T>(GameObject go, Action<T> send) where T : class
		{
			foreach (var h in Handlers<T>(go))
				if ((h as Object) != null) send(h);
		}
	}
}
