// Builds the placeholder objects of the scenes and prefabs: a name, a parent, components and a text key.
using System;
using UnityEngine;
using UnityEngine.UI;

static class B
{
	/// <summary>
	/// Creates the object with all the given components at once. The `if (parent)` test uses
	/// Unity's object truth test, so a null or destroyed parent leaves the object at the scene
	/// root. SetParent with false keeps the new object's default local position, rotation and scale
	/// under the parent.
	/// </summary>
	public static GameObject Go(string name, GameObject parent, params Type[] types)
	{
		var go = new GameObject(name, types);
		if (parent) go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static GameObject UI(string name, GameObject parent, params Type[] types)
	{
		// RectTransform goes first so the object is a UI element from creation. For example,
		// UI("x", p, typeof(Image)) creates it with {RectTransform, Image}.
		var all = new Type[types.Length + 1];
		all[0] = typeof(RectTransform);
		types.CopyTo(all, 1);
		return Go(name, parent, all);
	}

	public static T UI<T>(string name, GameObject parent, params Type[] more) where T : Component
	{
		GameObject go = UI(name, parent, more);
		// If T was already added through `more`, or by a required-component rule, that instance is
		// returned; otherwise one is added.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	public static GameObject Root(string name)
	{
		GameObject go = UI(name, null, typeof(Canvas));
		// Every UI tree built here hangs from one of these overlay canvases, which draw over the
		// screen with no camera.
		go.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		return go;
	}

	// A text; with a key, a LocalText sets it from the text table.
	public static T Text<T>(string name, GameObject parent, string key = null) where T : Text
	{
		T text = UI<T>(name, parent);
		// Only null means no LocalText. Any other key, even an empty one, adds one, and callers
		// that fetch the LocalText afterwards depend on this.
		if (key != null) text.gameObject.AddComponent<LocalText>().key = key;
		return text;
	}

	public static Text Text(string name, GameObject parent, string key = null)
	{
		return Text<Text>(name, parent, key);
	}

	public static Image Image(string name, GameObject parent)
	{
		return UI<Image>(name, parent);
	}

	// A button: its own text with a key, else an image.
	public static Button Button(string name, GameObject parent, string key = null)
	{
		// With no key, the button's graphic is an Image. With a key, it is a Text on the same
		// object, and the LocalText fills it.
		if (key == null) return UI<Button>(name, parent, typeof(Image));
		Button b = UI<Button>(name, parent, typeof(Text));
		b.gameObject.AddComponent<LocalText>().key = key;
		return b;
	}

	public static Toggle Toggle(string name, GameObject parent)
	{
		return UI<Toggle>(name, parent, typeof(Image));
	}

	public static RectTransform Rect(string name, GameObject parent, float x = 0, float y = 0)
	{
		RectTransform r = (RectTransform)UI(name, parent).transform;
		r.anchoredPosition = new Vector2(x, y);
		return r;
	}

	public static T With<T>(this T c, float x, float y, float w = 0, float h = 0) where T : Component
	{
		RectTransform r = (RectTransform)c.transform;
		r.anchoredPosition = new Vector2(x, y);
		// Size is set only when w is positive, so With(x, y) moves the object and leaves its size
		// alone. h counts only together with a positive w. The cast above throws
		// InvalidCastException if the component's object has a plain Transform.
		if (w > 0) r.sizeDelta = new Vector2(w, h);
		return c;
	}

	public static T Off<T>(this T c) where T : Component
	{
		// Deactivates the object and returns the same component, so it chains after a builder
		// call, as in B.Image(...).Off().
		c.gameObject.SetActive(false);
		return c;
	}
}
