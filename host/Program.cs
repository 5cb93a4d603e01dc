// The start: registers the scenes and prefabs, loads scene 1, runs the frame loop and reads the input commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
	/// <summary>
	/// Counts engine steps. show turns it into seconds at 60 steps per second, the same rate wait
	/// uses.
	/// </summary>
	static int frames;

	static void Step()
	{
		Engine.Step();
		frames++;
	}

	static int Main()
	{
		string seed = Environment.GetEnvironmentVariable("GAME_SEED");
		// An unset GAME_SEED gives seed 1, so runs repeat. A value that is not an integer makes
		// int.Parse throw before anything is registered.
		UnityEngine.Random.InitState(seed != null ? int.Parse(seed) : 1);
		// Everything is registered before the first scene loads. One step runs so the scene has
		// had a frame before the first command.
		CommonUI.Register();
		MenuScene.Register();
		GameScene.Register();
		Engine.LoadFirstScene();
		Step();
		string line;
		// Stops at end of input, on "quit", or once the engine has asked to quit.
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			// Blank lines and lines starting with # are skipped without an echo. Every other line
			// is echoed with "> " before it runs.
			string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0 || a[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			if (a[0] == "quit") break;
			// A failing command prints one "host:" line with the exception type and message, plus
			// the full trace on stderr, and the loop goes on. For example, "wait" with no argument
			// reports IndexOutOfRangeException.
			try { Run(a); }
			catch (Exception e)
			{
				Console.WriteLine("host: " + e.GetType().Name + ": " + e.Message);
				Console.Error.WriteLine(e);
			}
		}
		// Application.Quit is called only when the engine has not already asked to quit.
		if (!Engine.QuitRequested) Application.Quit();
		Console.WriteLine("host: quit");
		return 0;
	}

	static void Run(string[] a)
	{
		switch (a[0])
		{
			case "wait":
				// Seconds become steps at 60 per second: "wait 0.5" gives 30 steps and "wait 0.01"
				// rounds to 1. The loop stops early on a quit request and returns without the
				// extra step the other commands take.
				int n = (int)Math.Round(F(a[1]) * 60);
				for (int i = 0; i < n && !Engine.QuitRequested; i++) Step();
				return;
			case "show": Show(); return;
			case "key":
				// Enum.Parse matches the KeyCode name exactly and throws on an unknown one.
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1]));
				break;
			case "click": case "down": case "up":
				GameObject go = Find(a[1]);
				if (go == null) { Console.WriteLine("host: no active object " + a[1]); return; }
				// The pointer starts at screen centre. "down" only presses, "up" only releases,
				// "click" does both and then clicks. With two more numbers, the release moves by
				// that offset: "click btn 10 0" releases at centre + (10, 0).
				Vector2 at = new Vector2(Screen.width / 2f, Screen.height / 2f);
				if (a[0] != "up") UIInput.Down(go, at);
				if (a[0] != "down") UIInput.Up(go, a.Length > 3 ? at + new Vector2(F(a[2]), F(a[3])) : at, at);
				if (a[0] == "click") UIInput.Click(go);
				break;
			// Unknown commands return without stepping.
			default: Console.WriteLine("host: unknown command " + a[0]); return;
		}
		Step();
	}

	static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// NAME is an object's name, or the end of its path ("OptionPanel/backBtn"); NAME#N the N-th of them (from 1) in the
	// order `show` lists them.
	static GameObject Find(string name)
	{
		// A #N suffix picks the N-th match: "backBtn#2" searches for "backBtn" with n = 2. A # at
		// position 0, or a suffix that is not a number, stays part of the name.
		int n = 1, at = name.LastIndexOf('#');
		if (at > 0 && int.TryParse(name.Substring(at + 1), out int k))
		{
			name = name.Substring(0, at);
			n = k;
		}
		var found = new List<GameObject>();
		foreach (GameObject go in Engine.AllObjects)
			if (go && go.transform.parent == null) Find(go.transform, name, found);
		// Any n outside 1 to the number of matches, including 0 or negative, returns null.
		return n >= 1 && n <= found.Count ? found[n - 1] : null;
	}

	static void Find(Transform tr, string name, List<GameObject> found)
	{
		GameObject go = tr.gameObject;
		// An inactive object stops the walk, so nothing under it can match. Only RectTransforms
		// match. A path is compared only when the name contains "/", for example
		// "OptionPanel/backBtn" matches "Launch_cn/OptionPanel/backBtn".
		if (!go.activeSelf) return;
		if (tr is RectTransform && (go.name == name || name.Contains("/") && Path(go).EndsWith("/" + name))) found.Add(go);
		for (int i = 0; i < tr.childCount; i++) Find(tr.GetChild(i), name, found);
	}

	static string Path(GameObject go)
	{
		string p = go.name;
		// Prepends each ancestor's name up to the root.
		for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
		return p;
	}

	// One line for each active UI object that can be pressed or shows a text: name, kind, state, texts.
	static void Show()
	{
		// Time is steps divided by 60 with two decimals. The time scale is printed only when it is
		// not 1.
		Console.WriteLine("show t=" + (frames / 60f).ToString("0.00", CultureInfo.InvariantCulture)
			+ (Time.timeScale != 1 ? " timeScale=" + Time.timeScale.ToString("0.00", CultureInfo.InvariantCulture) : ""));
		// One set covers the whole walk, so a text already printed under a button is not printed
		// again on its own object.
		var done = new HashSet<Text>();
		foreach (GameObject go in Engine.AllObjects)
			if (go && go.transform.parent == null) Show(go.transform, done);
		Player p = MonoSingleton<Player>.GetInstance();
		if (p) ShowPlay(p);
	}

	// The run: the player (the head holding on and what it holds, speed grade and state), the camera, the level's
	// live segments (* the current one) and the effects on screen.
	static void ShowPlay(Player p)
	{
		var inv = CultureInfo.InvariantCulture;
		Header held = p.GetLockedHeader<Header>();
		HingeJoint2D hinge = held.GetComponent<HingeJoint2D>();
		// hold is the head's name, followed by ":" and the hinge's connected body, or "ground"
		// when the hinge has none. It is just the name when there is no hinge, for example
		// "trackA:Skate".
		string hold = held.name + (hinge == null ? "" : ":" + (hinge.connectedBody != null ? Bare(hinge.connectedBody.name) : "ground"));
		// "tired" shows once energy is at or below the warning line, which the rig sets to 30.
		string state = (p.energy <= p.lowEnergyWarningLine ? " tired" : "") + (p.isExhaust ? " exhausted" : "") + (p.inAngry ? " invulnerable" : "")
			+ (p.IsInBoost() ? " boost" : "") + (p.IsInGiant() ? " giant" : "") + (p.isDead ? " dead" : "");
		// The reported position is the midpoint of the two heads.
		Vector2 pos = (p.trackA.position + p.trackB.position) / 2;
		Console.WriteLine(string.Format(inv, "  player pos=({0:0.00},{1:0.00}) hp={2}/{3} energy={4}/{5} score={6} grade={7} hold={8}{9}",
			pos.x, pos.y, p.realHitPoint, p.maxHitPoint, p.energy, p.maxEnergy,
			Singleton<ScoreManager>.GetInstance().score, Math.Round(p.GetHighSpeedPercent() * p.GetHighestSpeedGrade()), hold, state));
		Camera cam = Camera.main;
		if (cam) Console.WriteLine(string.Format(inv, "  camera pos=({0:0.00},{1:0.00}) size={2:0.00}", cam.transform.position.x, cam.transform.position.y, cam.orthographicSize));
		ProcedureManager pm = MonoSingleton<ProcedureManager>.GetInstance();
		if (pm)
		{
			var parts = new List<string>();
			foreach (ProcedureSegment s in pm.GetAllSegments())
				parts.Add(s.seq + ":" + Bare(s.name) + (s == pm.GetCurrentSegment() ? "*" : ""));
			Console.WriteLine("  level " + string.Join(" ", parts) + " visit=" + pm.GetCurrentVisitedIndex() + " record=" + pm.GetLastRecordIndex());
		}
		var effects = new List<string>();
		var counts = new Dictionary<string, int>();
		foreach (GameObject go in Engine.AllObjects)
			if (go.activeInHierarchy && go.GetComponent<TimedObjectDestructor>())
			{
				// Names are counted with "(Clone)" removed and listed in first-seen order. One
				// that occurs more than once prints as namexN.
				string name = Bare(go.name);
				if (!counts.ContainsKey(name)) effects.Add(name);
				counts[name] = counts.TryGetValue(name, out int n) ? n + 1 : 1;
			}
			else if (go.activeInHierarchy && go.name == "Cave(Clone)")
				Console.WriteLine(string.Format(inv, "  cave at ({0:0.00},{1:0.00})", go.transform.position.x, go.transform.position.y));
		DeviceSegments.Show();
		EnemySegments.Show();
		if (effects.Count > 0) Console.WriteLine("  effects " + string.Join(" ", effects.ConvertAll(e => counts[e] > 1 ? e + "x" + counts[e] : e)));
	}

	static string Bare(string name)
	{
		return name.Replace("(Clone)", "");
	}

	static void Show(Transform tr, HashSet<Text> done)
	{
		GameObject go = tr.gameObject;
		if (!go.activeSelf) return;
		if (tr is RectTransform)
		{
			var sb = new StringBuilder();
			// Each screen, dialog or manager component on the object adds its type name in
			// brackets.
			foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>())
				if (IsScreen(m.GetType())) sb.Append(" [" + m.GetType().Name + "]");
			Selectable sel = go.GetComponent<Selectable>();
			// Anything with a Selectable or an EventTriggerListener counts as pressable. A toggle
			// shows its state, and a button shows "off" when not interactable. "[image]" appears
			// only for a graphic with no text and no other tag.
			bool press = sel != null || go.GetComponent<EventTriggerListener>() != null;
			Toggle tg = sel as Toggle;
			if (tg != null) sb.Append(tg.isOn ? " [toggle on]" : " [toggle off]");
			else if (press) sb.Append(sel != null && !sel.interactable ? " [button off]" : " [button]");
			else if (sb.Length == 0 && go.GetComponent<Text>() == null && go.GetComponent<Graphic>() != null) sb.Append(" [image]");
			Spine.Unity.SkeletonAnimation skeleton = go.GetComponent<Spine.Unity.SkeletonAnimation>();
			if (skeleton != null && skeleton.AnimationState.GetCurrent(0) != null) sb.Append(" [" + skeleton.AnimationState.GetCurrent(0).animation.name + "]");
			// A pressable object gathers the texts of all its children onto its own line. Any
			// other object reports only its own text.
			foreach (Text t in press ? go.GetComponentsInChildren<Text>() : go.GetComponents<Text>())
				if (done.Add(t) && !string.IsNullOrEmpty(t.text)) sb.Append(Quote(t.text));
			// Objects with nothing to report print no line, but the walk still visits their
			// children.
			if (sb.Length > 0) Console.WriteLine("  " + go.name + sb);
		}
		for (int i = 0; i < tr.childCount; i++) Show(tr.GetChild(i), done);
	}

	// A Panel<T> or a MonoSingleton<T>: a screen, a dialog or a manager.
	static bool IsScreen(Type t)
	{
		// Walks up the base types, so an indirect subclass of Panel<> or MonoSingleton<> counts
		// too.
		for (; t != null; t = t.BaseType)
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Panel<>) || t.GetGenericTypeDefinition() == typeof(MonoSingleton<>))) return true;
		return false;
	}

	static string Quote(string s)
	{
		// Newlines are written as \n so each object stays on one line. Texts longer than 100
		// characters are cut to 100 and end with "...".
		s = s.Replace("\n", "\\n");
		return " \"" + (s.Length > 100 ? s.Substring(0, 100) + "..." : s) + "\"";
	}
}
