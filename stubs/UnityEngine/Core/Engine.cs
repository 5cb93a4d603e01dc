// Stand-in for Unity's player: the host's API (scenes, prefabs, frames) and the frame loop with its lifecycle messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> comps = new List<Component>();
		static readonly List<Behaviour> toStart = new List<Behaviour>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static List<GameObject> dormant;
		static int assetDepth, frame, nextScene = -1;
		static bool inFrame, quitDone;
		internal static Scene activeScene;

		public static bool QuitRequested { get; private set; }

		public static List<GameObject> AllObjects => objects.FindAll(g => !g.destroyed);

		public static void RegisterScene(int buildIndex, string name, Action build) { scenes[buildIndex] = build; }

		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabs[path] = build; }

		public static void LoadFirstScene() { LoadScene(scenes.Keys.Min()); }

		public static void Frames(int n) { for (int i = 0; i < n; i++) Step(); }

		public static void Step()
		{
			inFrame = true;
			frame++;
			Time.Advance();
			RunStarts();
			while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-9)
			{
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixed = true;
				Broadcast("FixedUpdate");
				Physics2D.Simulate(Time.fixedDeltaTime);
				Time.inFixed = false;
				RunStarts();
			}
			Input.BeginFrame();
			RunStarts();
			Broadcast("Update");
			RunCoroutines(false);
			Broadcast("LateUpdate");
			RunCoroutines(true);
			for (int i; (i = doomed.FindIndex(d => d.at <= Time.now + 1e-6)) >= 0;)
			{
				var o = doomed[i].obj;
				doomed.RemoveAt(i);
				DestroyNow(o);
			}
			objects.RemoveAll(g => g.destroyed);
			comps.RemoveAll(c => c.destroyed);
			if (QuitRequested && !quitDone) Quit();
			if (nextScene >= 0)
			{
				int s = nextScene;
				nextScene = -1;
				LoadScene(s);
			}
			inFrame = false;
		}

		internal static void RequestScene(int buildIndex) { nextScene = buildIndex; }

		internal static void RequestQuit()
		{
			QuitRequested = true;
			if (!inFrame && !quitDone) Quit();
		}

		/// <summary>
		/// Sends only OnApplicationQuit to enabled behaviours, then saves PlayerPrefs; no OnDisable
		/// or OnDestroy follows, unlike Unity, which destroys every object on quit.
		/// </summary>
		static void Quit()
		{
			quitDone = true;
			foreach (var c in comps.ToArray())
				if (c is Behaviour b && b.enabledSent && !b.destroyed) Call(b, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		static void LoadScene(int index)
		{
			foreach (var g in objects.ToArray())
				if (!g.destroyed && g.tr.parentT == null && !g.keep) DestroyNow(g);
			doomed.RemoveAll(d => !d.obj);
			activeScene = new Scene { buildIndex = index };
			var born = dormant = new List<GameObject>();
			try { scenes[index](); }
			finally { dormant = null; }
			foreach (var g in born) g.pending = false;
			foreach (var g in born) Activate(g);
		}

		internal static Object LoadAsset(string path)
		{
			if (assets.TryGetValue(path, out var a)) return a;
			if (prefabs.TryGetValue(path, out var build))
			{
				assetDepth++;
				try { a = build(); }
				finally { assetDepth--; }
			}
			else
			{
				// Only text files load from disk in this stub, each as a TextAsset read from
				// Resources/<path>.txt beside the program; Unity's Resources.Load also gives other
				// asset kinds.
				var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
				if (File.Exists(file)) a = new TextAsset(File.ReadAllText(file));
			}
			if (a != null) assets[path] = a;
			return a;
		}

		internal static void Register(GameObject g)
		{
			g.isAsset = assetDepth > 0;
			if (g.isAsset) return;
			objects.Add(g);
			if (dormant != null) { g.pending = true; dormant.Add(g); }
		}

		internal static void Track(Component c) { if (!c.go.isAsset) comps.Add(c); }

		internal static void Added(Component c) { if (c.go.Live) Wake(c); }

		internal static void Born(List<GameObject> made)
		{
			if (dormant != null) return;
			foreach (var g in made) g.pending = false;
			Activate(made[0]);
		}

		internal static void ActiveChanged(GameObject g, bool active)
		{
			if (g.pending || g.destroyed) return;
			if (active) Activate(g);
			else Deactivate(g);
		}

		internal static void Activate(GameObject g)
		{
			if (!g.Live) return;
			foreach (var c in g.comps.ToArray())
			{
				if (!g.Live) return;
				Wake(c);
			}
			foreach (var ch in g.tr.children.ToArray())
				if (g.Live) Activate(ch.go);
		}

		static void Wake(Component c)
		{
			if (c.destroyed) return;
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && !b.enabledSent && !b.destroyed && b.go.Live)
			{
				b.enabledSent = true;
				toStart.Add(b);
				Call(b, "OnEnable");
			}
		}

		static void Deactivate(GameObject g)
		{
			foreach (var c in g.comps.ToArray()) Sleep(c);
			foreach (var ch in g.tr.children.ToArray())
				if (ch.go.activeSelf0) Deactivate(ch.go);
		}

		static void Sleep(Component c)
		{
			if (c is MonoBehaviour m) StopCoroutines(m);
			if (c is Behaviour b && b.enabledSent)
			{
				b.enabledSent = false;
				Call(b, "OnDisable");
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.awoken || !b.go.Live) return;
			if (b.enabled) Wake(b);
			else if (b.enabledSent)
			{
				b.enabledSent = false;
				Call(b, "OnDisable");
			}
		}

		internal static void DestroyLater(Object o, float t) { doomed.Add((o, Time.now + t)); }

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject g)
			{
				var all = g.GetComponentsInChildren<Transform>(true);
				if (g.Live) Deactivate(g);
				foreach (var t in all)
					foreach (var c in t.go.comps.ToArray()) End(c);
				foreach (var t in all)
				{
					foreach (var c in t.go.comps) c.destroyed = true;
					t.go.destroyed = true;
				}
				g.tr.parentT?.children.Remove(g.tr);
				g.tr.parentT = null;
			}
			else if (o is Component c && !(c is Transform))
			{
				Sleep(c);
				End(c);
				c.destroyed = true;
				c.go.comps.Remove(c);
			}
			else if (!(o is Component)) o.destroyed = true;
		}

		static void End(Component c)
		{
			if (c is MonoBehaviour m) StopCoroutines(m);
			if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
		}

		static void RunStarts()
		{
			while (toStart.Count > 0)
			{
				var list = toStart.ToArray();
				toStart.Clear();
				foreach (var b in list)
					if (!b.started && b.enabledSent && !b.destroyed)
					{
						b.started = true;
						Call(b, "Start");
					}
			}
		}

		static void Broadcast(string message)
		{
			foreach (var c in comps.ToArray())
				if (c is Behaviour b && b.started && b.enabledSent && !b.destroyed) Call(b, message);
		}

		static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && m == null && t != typeof(Object); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[(type, name)] = m;
		}

		internal static void Call(Component c, string message, object arg = null)
		{
			var m = Method(c.GetType(), message);
			if (m == null) return;
			try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
		}

		internal static void Send(GameObject g, string message, object arg)
		{
			if (!g.activeInHierarchy) return;
			foreach (var c in g.comps.ToArray())
				if (!c.destroyed) Call(c, message, arg);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.go.Live)
			{
				Debug.LogError(owner.name + " is not active: its coroutine does not run");
				return null;
			}
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			routines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (var c in routines)
				if (ReferenceEquals(c.owner, owner)) c.done = true;
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				var e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex);
					c.done = true;
					return;
				}
				if (!more)
				{
					c.stack.Pop();
					c.done = c.stack.Count == 0;
					continue;
				}
				if (e.Current is IEnumerator inner) { c.stack.Push(inner); continue; }
				c.wait = e.Current;
				c.frame = frame;
				c.until = c.wait is WaitForSeconds w ? Time.now + w.seconds : 0;
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in routines.ToArray())
			{
				if (c.done) continue;
				if (!c.owner.go.Live) { c.done = true; continue; }
				bool eof = c.wait is WaitForEndOfFrame;
				// A yielded AsyncOperation or any other object waits just one frame here, as a
				// null does; Unity holds a coroutine on an AsyncOperation until that operation is
				// done.
				if (endOfFrame ? eof : !eof && frame > c.frame && Time.now + 1e-6 >= c.until && !(c.wait is Coroutine o && !o.done))
					Advance(c);
			}
			routines.RemoveAll(c => c.done);
		}
	}
}
