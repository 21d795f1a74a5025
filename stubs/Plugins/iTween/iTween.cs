// Stand-in for iTween (plug-in not available): MoveTo/MoveBy/ScaleTo/ScaleFrom/RotateAdd/RotateBy/ShakePosition tweens that run frame by frame with easing, loops and oncomplete messages.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour {
	/// <summary>
	/// Only eight ease curves exist here; iTween has many more, such as easeInSine and
	/// easeOutBounce.
	/// </summary>
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuart, easeOutExpo, easeInOutExpo, linear, spring, easeInOutBack }
	public enum LoopType { none, loop, pingPong }

	static readonly List<iTween> tweens = new List<iTween>();
	Hashtable args;
	string kind; // type + method, as iTween names them: "moveto", "moveby", "scaleto", "rotateadd", "rotateby", "shakeposition"
	float time, delay, wait, runningTime, percentage, lastRealTime;
	EaseType easeType;
	LoopType loopType;
	bool isLocal, useRealTime, begun, isPaused, reverse, disposed;
	Vector3 from, to, applied;

	public static Hashtable Hash(params object[] args) {
		Hashtable h = new Hashtable(args.Length / 2);
		// An odd count silently drops the last item here; iTween logs an error and returns null
		// instead.
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "moveto"); }
	public static void MoveBy(GameObject target, Vector3 amount, float time) { MoveBy(target, Hash("amount", amount, "time", time)); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "moveby"); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scaleto"); }
	public static void ScaleFrom(GameObject target, Vector3 scale, float time) { ScaleFrom(target, Hash("scale", scale, "time", time)); }
	public static void ScaleFrom(GameObject target, Hashtable args) {
		args = Clean(args);
		Vector3 original = target.transform.localScale;
		target.transform.localScale = Goal(args, "scale", original);
		args["scale"] = original;
		Launch(target, args, "scaleto");
	}
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, "rotateadd"); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotateby"); }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { Launch(target, Hash("amount", amount, "time", time), "shakeposition"); }

	public static void Stop(GameObject target) {
		foreach (iTween t in Live()) if (t.gameObject == target) t.Dispose();
	}
	public static void Pause() {
		foreach (iTween t in Live()) t.isPaused = true;
	}
	public static void Resume() {
		foreach (iTween t in Live()) { t.isPaused = false; t.lastRealTime = Time.realtimeSinceStartup; }
	}

	static List<iTween> Live() {
		tweens.RemoveAll(t => t == null || t.disposed);
		return new List<iTween>(tweens);
	}

	static Hashtable Clean(Hashtable args) {
		Hashtable h = new Hashtable(args.Count);
		foreach (DictionaryEntry e in args) h[e.Key.ToString().ToLower()] = e.Value;
		return h;
	}

	static float F(Hashtable a, string key, float def) { return a.Contains(key) ? Convert.ToSingle(a[key]) : def; }

	// the key's Vector3 (or a Transform's), else the current value with x/y/z replaced
	static Vector3 Goal(Hashtable a, string key, Vector3 current) {
		object v = a[key];
		if (v is Transform) return key == "scale" ? ((Transform)v).localScale : ((Transform)v).position;
		if (v is Vector3) return (Vector3)v;
		return new Vector3(F(a, "x", current.x), F(a, "y", current.y), F(a, "z", current.z));
	}

	static void Launch(GameObject target, Hashtable args, string kind) {
		iTween t = target.AddComponent<iTween>();
		Hashtable a = Clean(args);
		t.args = a;
		t.kind = kind;
		// Only time sets the duration here and a speed key is ignored, whereas iTween can derive
		// the duration from speed.
		t.time = F(a, "time", 1);
		t.delay = t.wait = F(a, "delay", 0);
		object e = a["easetype"];
		t.easeType = e == null ? EaseType.easeOutExpo : e is EaseType ? (EaseType)e : (EaseType)Enum.Parse(typeof(EaseType), e.ToString(), true);
		object l = a["looptype"];
		t.loopType = l == null ? LoopType.none : l is LoopType ? (LoopType)l : (LoopType)Enum.Parse(typeof(LoopType), l.ToString(), true);
		t.isLocal = a.Contains("islocal") && (bool)a["islocal"];
		t.useRealTime = a.Contains("ignoretimescale") && (bool)a["ignoretimescale"];
		t.lastRealTime = Time.realtimeSinceStartup;
		tweens.Add(t);
	}

	void Update() {
		if (disposed || isPaused) return;
		if (args == null) { Dispose(); return; } // a copy made by Instantiate carries no tween
		float dt = Time.deltaTime;
		if (useRealTime) { float now = Time.realtimeSinceStartup; dt = now - lastRealTime; lastRealTime = now; }
		if (wait > 0) {
			wait -= dt;
			if (wait > 0) return;
			dt = -wait;
		}
		if (!begun && !Begin()) return;
		runningTime += dt;
		percentage = time > 0 ? Mathf.Clamp01(runningTime / time) : 1;
		if (reverse) percentage = 1 - percentage;
		if (runningTime < time) Apply(); else Complete();
	}

	// iTween's conflict check: a running tween of the same kind with other arguments gives way; with the same arguments this one does
	bool Begin() {
		foreach (iTween o in Live()) {
			if (o == this || !o.begun || o.gameObject != gameObject || o.kind != kind) continue;
			if (SameArgs(o.args)) { Dispose(); return false; }
			o.Dispose();
		}
		begun = true;
		Transform tr = transform;
		switch (kind) {
		case "moveto": from = isLocal ? tr.localPosition : tr.position; to = Goal(args, "position", from); break;
		case "scaleto": from = tr.localScale; to = Goal(args, "scale", from); break;
		case "shakeposition": from = isLocal ? tr.localPosition : tr.position; to = Goal(args, "amount", Vector3.zero); break;
		default: from = Vector3.zero; to = Goal(args, "amount", Vector3.zero) * (kind == "rotateby" ? 360 : 1); break;
		}
		applied = from;
		return true;
	}

	bool SameArgs(Hashtable other) {
		if (other.Count != args.Count) return false;
		foreach (DictionaryEntry e in args) if (!other.Contains(e.Key) || !Equals(other[e.Key], e.Value)) return false;
		return true;
	}

	void Apply() {
		Transform tr = transform;
		Vector3 v = from + (to - from) * Ease(easeType, percentage);
		switch (kind) {
		case "moveto": if (isLocal) tr.localPosition = v; else tr.position = v; break;
		case "scaleto": tr.localScale = v; break;
		case "moveby": tr.Translate(v - applied); break;
		case "rotateadd": case "rotateby": tr.Rotate(v - applied); break;
		case "shakeposition":
			float impact = 1 - percentage;
			Vector3 p = from + new Vector3(UnityEngine.Random.Range(-to.x * impact, to.x * impact), UnityEngine.Random.Range(-to.y * impact, to.y * impact), UnityEngine.Random.Range(-to.z * impact, to.z * impact));
			if (isLocal) tr.localPosition = p; else tr.position = p;
			break;
		}
		applied = v;
	}

	void Complete() {
		percentage = reverse ? 0 : 1;
		Apply();
		if (loopType == LoopType.none) Dispose();
		else {
			if (loopType == LoopType.loop) { percentage = 0; Apply(); } else reverse = !reverse;
			runningTime = 0;
			wait = delay;
		}
		// Only oncomplete is sent here; iTween also sends the onstart and onupdate messages.
		object method = args["oncomplete"];
		if (method == null) return;
		GameObject receiver = args["oncompletetarget"] as GameObject;
		(receiver != null ? receiver : gameObject).SendMessage(method.ToString(), args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}

	void Dispose() {
		disposed = true;
		tweens.Remove(this);
		Destroy(this);
	}

	static float Ease(EaseType e, float t) {
		if (t <= 0) return 0;
		if (t >= 1) return 1;
		if (e == EaseType.linear) return t;
		if (e == EaseType.spring) return ((float)Math.Sin(t * Math.PI * (0.2f + 2.5f * t * t * t)) * (float)Math.Pow(1 - t, 2.2f) + t) * (1 + 1.2f * (1 - t));
		string n = e.ToString();
		if (n.StartsWith("easeInOut")) return t < 0.5f ? In(n.Substring(9), 2 * t, 1.70158f * 1.525f) / 2 : 1 - In(n.Substring(9), 2 - 2 * t, 1.70158f * 1.525f) / 2;
		if (n.StartsWith("easeIn")) return In(n.Substring(6), t, 1.70158f);
		return 1 - In(n.Substring(7), 1 - t, 1.70158f);
	}

	static float In(string curve, float t, float s) {
		switch (curve) {
		case "Quad": return t * t;
		case "Quart": return t * t * t * t;
		case "Expo": return (float)Math.Pow(2, 10 * (t - 1));
		default: return t * t * ((s + 1) * t - s); // Back
		}
	}

}
