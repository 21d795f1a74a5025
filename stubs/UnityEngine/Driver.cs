// Stand-in for the Unity engine (engine not available): the player loop, scene loading and the controls of the start and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine {
public static class Driver {
	public static Action<string> output = Console.WriteLine;
	public static void Print(string line) { output?.Invoke(line); }
	public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
	public static readonly Dictionary<string, Func<Object>> prefabs = new Dictionary<string, Func<Object>>();
	public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
	public static readonly List<Assembly> gameAssemblies = new List<Assembly>();
	public static readonly List<Exception> errors = new List<Exception>();
	public static float frameTime = 1f / 30;
	public static string click;
	public static string inputString;
	public static bool internetReachable = true;

	internal static int mode; // 0 running, 1 scene builder, 2 prefab builder
	internal static int frameCount;
	internal static string level;
	internal static List<Component> deferred = new List<Component>();
	internal static readonly List<GameObject> objects = new List<GameObject>();
	internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	internal static readonly List<Animation> anims = new List<Animation>();
	internal static readonly List<Coroutine> cos = new List<Coroutine>();
	static readonly List<Object> doomed = new List<Object>();
	static readonly List<(double t, Object o)> timed = new List<(double, Object)>();
	static readonly List<UnityEngine.Touch> queued = new List<UnityEngine.Touch>();

	public static void Reset(string persistentDataPath, bool debugBuild) {
		foreach (var g in objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
		objects.Clear(); behaviours.Clear(); anims.Clear(); cos.Clear(); doomed.Clear(); timed.Clear(); deferred.Clear();
		queued.Clear(); errors.Clear();
		mode = 0; frameCount = 0; level = null; click = null; inputString = null;
		Resources.cache.Clear(); WWW.pending.Clear();
		Time.Reset(); Input.Reset(); GUI.Reset(); Random.seed = 0; TouchScreenKeyboard.cur = null;
		Application.loadedLevelName = ""; Application.loadedLevel = -1;
		Application.persistentDataPath = persistentDataPath;
		Directory.CreateDirectory(persistentDataPath);
		PlayerPrefs.Reload();
		Debug.isDebugBuild = debugBuild;
		var types = gameAssemblies.SelectMany(a => {
			try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
		}).Where(t => !t.ContainsGenericParameters).ToList();
		foreach (var t in types) { // a type at a time, so an initialiser reading another type's static still finds a value
			foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral) try { f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null); } catch { }
			if (t.TypeInitializer == null) continue;
			var dm = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true); // re-runs the type initialiser (reflection Invoke does not)
			var il = dm.GetILGenerator(); il.Emit(OpCodes.Call, t.TypeInitializer); il.Emit(OpCodes.Ret);
			try { ((Action)dm.CreateDelegate(typeof(Action)))(); } catch { }
		}
	}

	public static void LoadScene(string name) { Application.LoadLevel(name); Frame(); }

	/// <summary>
	/// Each frame advances time by the fixed frameTime, so a wait is rounded up to whole frames. At
	/// 1/30 s, Wait(0.1f) gives 3 frames and Wait(0.05f) gives 2. Unity's frame time varies from
	/// frame to frame.
	/// </summary>
	public static void Wait(float seconds) { for (int n = (int)Math.Ceiling(seconds / frameTime - 1e-3); n > 0; n--) Frame(); }

	public static void Touch(int fingerId, Vector2 screenPos, TouchPhase phase) {
		queued.Add(new UnityEngine.Touch { fingerId = fingerId, position = screenPos, phase = phase });
	}

	public static void Frame() {
		WWW.Settle();
		frameCount++;
		Time.Advance(frameTime);
		Input.Begin(queued);
		queued.Clear();
		Input.inputString = inputString ?? "";
		inputString = null;
		TouchScreenKeyboard.Feed(Input.inputString);
		RunStarts();
		// FixedUpdate runs exactly once per frame here, whatever frameTime is. Unity runs it zero,
		// one or several times per frame to keep a fixed timestep.
		Each("FixedUpdate");
		Resume(true);
		RunStarts();
		Each("Update");
		foreach (var a in anims.ToArray()) if (!a.destroyed && a.go.act && a.enabled) a.Tick(Time.deltaTime);
		Resume(false);
		Each("LateUpdate");
		Each("OnGUI");
		GUI.End();
		EndOfFrame();
	}

	static void RunStarts() {
		for (bool any = true; any;) {
			any = false;
			foreach (var b in behaviours.ToArray()) if (b.isOn && !b.started && !b.destroyed) { b.started = any = true; Send(b, "Start"); }
		}
	}

	static void Each(string m) { foreach (var b in behaviours.ToArray()) if (b.isOn && b.started && !b.destroyed) Send(b, m); }

	static void EndOfFrame() {
		foreach (var x in timed.Where(x => x.t <= Time.t).ToList()) { timed.Remove(x); doomed.Add(x.o); }
		while (doomed.Count > 0) { var a = doomed.ToArray(); doomed.Clear(); foreach (var o in a) DestroyNow(o); }
		Sweep();
		if (level != null) { var n = level; level = null; Load(n); Sweep(); }
	}

	static void Sweep() {
		behaviours.RemoveAll(b => b.destroyed); anims.RemoveAll(a => a.destroyed);
		objects.RemoveAll(g => g.destroyed); cos.RemoveAll(c => c.done);
	}

	static void Load(string n) {
		foreach (var g in objects.ToArray()) if (!g.destroyed && g.tr.p == null && !g.keep) DestroyNow(g);
		Application.loadedLevelName = n;
		Application.loadedLevel = scenes.Keys.ToList().IndexOf(n);
		Print("[scene] " + n);
		foreach (var x in behaviours.ToArray()) if (!x.destroyed && x.awoken && x.go.act) Send(x, "OnLevelWasLoaded", Application.loadedLevel, true);
		Action b;
		if (scenes.TryGetValue(n, out b)) Build(b, 1);
		else Debug.LogWarning("No scene builder for " + n);
	}

	// builders: mode 1 defers Awake/OnEnable to the end, mode 2 makes assets that never wake
	internal static void Build(Action a, int m) {
		int pm = mode; List<Component> pd = deferred, d = new List<Component>();
		mode = m; deferred = d;
		try { a(); } catch (Exception x) { Fail(x); } finally { mode = pm; deferred = pd; }
		if (m == 1) Wake(d);
	}

	internal static void Register(Component c) {
		if (c is MonoBehaviour b) behaviours.Add(b);
		else if (c is Animation a) anims.Add(a);
	}

	internal static void Wake(List<Component> l) {
		l = l.Where(c => !c.go.asset).ToList();
		if (mode == 1) { deferred.AddRange(l); return; }
		foreach (var c in l) if (c is MonoBehaviour b && !b.destroyed && !b.awoken) {
			if (!b.go.act) { b.pending = true; continue; } // an inactive object wakes when first activated
			Send(b, "Awake"); b.awoken = true;
		}
		foreach (var c in l) if (c is MonoBehaviour b) b.Refresh();
	}

	internal static void Destroy(Object o, float t) {
		if ((object)o == null || (o as GameObject ?? (o as Component)?.go)?.asset == true) return;
		if (t > 0) timed.Add((Time.t + t, o)); else doomed.Add(o);
	}

	internal static void DestroyNow(Object o) {
		if ((object)o == null || o.destroyed) return;
		if (o is GameObject g) {
			var tree = g.Tree().ToList();
			foreach (var x in tree) foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour b && b.isOn) { b.isOn = false; Send(b, "OnDisable"); }
			foreach (var x in tree) foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
			foreach (var x in tree) { x.destroyed = true; foreach (var c in x.comps) c.destroyed = true; }
			g.tr.Attach(null);
		} else if (o is Component c) {
			// A Transform is silently left alone here. Unity also refuses to destroy a Transform,
			// but it logs an error.
			if (c is Transform) return;
			if (c is MonoBehaviour b) {
				if (b.isOn) { b.isOn = false; Send(b, "OnDisable"); }
				if (b.awoken) Send(b, "OnDestroy");
			}
			c.destroyed = true;
			c.go.comps.Remove(c);
		} else o.destroyed = true;
	}

	// messages by reflection: most derived declaration first, any access level, 0 or 1 parameter
	sealed class M { public MethodInfo mi; public Type pt; }
	static readonly Dictionary<(Type, string, bool), M> methods = new Dictionary<(Type, string, bool), M>();

	static M Method(Type t, string n, bool hasArg) {
		M r;
		var k = (t, n, hasArg);
		if (methods.TryGetValue(k, out r)) return r;
		for (var x = t; r == null && x != null && x != typeof(MonoBehaviour); x = x.BaseType) {
			foreach (var mi in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (mi.Name != n || mi.IsGenericMethodDefinition) continue;
				var ps = mi.GetParameters();
				if (ps.Length > 1) continue;
				if (r == null || ps.Length == (hasArg ? 1 : 0)) r = new M { mi = mi, pt = ps.Length == 1 ? ps[0].ParameterType : null };
			}
		}
		return methods[k] = r;
	}

	internal static object Call(MonoBehaviour b, string n, object arg, bool hasArg) {
		var m = Method(b.GetType(), n, hasArg);
		if (m == null) return null;
		try {
			return m.mi.Invoke(b, m.pt == null ? null : new[] { arg ?? (m.pt.IsValueType ? Activator.CreateInstance(m.pt) : null) });
		} catch (Exception x) { Fail(x); return null; }
	}

	internal static bool Send(MonoBehaviour b, string n, object arg = null, bool hasArg = false) {
		if (Method(b.GetType(), n, hasArg) == null) return false;
		if (Call(b, n, arg, hasArg) is IEnumerator e) StartCo(b, e, null);
		return true;
	}

	static void Fail(Exception x) {
		while (x is TargetInvocationException && x.InnerException != null) x = x.InnerException;
		errors.Add(x);
		var at = (x.StackTrace ?? "").Split('\n')[0].Trim();
		Print("Error: " + x.GetType().Name + ": " + x.Message + (at.Length > 0 ? " " + at : ""));
	}

	// coroutines
	internal static Coroutine StartCo(MonoBehaviour b, IEnumerator e, string name) {
		var c = new Coroutine { e = e, owner = b, name = name };
		cos.Add(c);
		Step(c);
		return c;
	}

	static void Step(Coroutine c) {
		if (c.done) return;
		bool more;
		try { more = c.e.MoveNext(); } catch (Exception x) { Fail(x); more = false; }
		if (!more) {
			c.done = true;
			var w = c.waiter; c.waiter = null;
			if (w != null && !w.done && !w.owner.destroyed) Step(w);
			return;
		}
		var y = c.e.Current;
		c.wait = y; c.frame = frameCount;
		if (y is WaitForSeconds s) c.until = Time.t + s.s;
		else if (y is Coroutine i) { if (i.done) c.wait = null; else i.waiter = c; }
	}

	static void Resume(bool fixedStep) {
		foreach (var c in cos.ToArray()) {
			if (c.done) continue;
			if (c.owner.destroyed) { c.done = true; continue; }
			// A coroutine whose object is inactive only pauses here and carries on once the object
			// is active again. Unity stops all coroutines of a behaviour when its GameObject is
			// deactivated.
			if (!c.owner.go.act || c.frame >= frameCount) continue;
			var w = c.wait;
			bool go = w is WaitForFixedUpdate ? fixedStep : !fixedStep && (
				w is WaitForSeconds ? Time.t >= c.until :
				w is Coroutine i ? i.done :
				w is WWW x ? x.isDone : true);
			if (go) Step(c);
		}
	}
}
}
