// Stand-in for the Unity engine (engine not available): MonoBehaviour, coroutines and yield instructions.
using System.Collections;

namespace UnityEngine {
public class MonoBehaviour : Behaviour {
	internal bool awoken, isOn, started, pending;
	internal override void Refresh() {
		if (pending && go.act && !destroyed) { pending = false; awoken = true; Driver.Send(this, "Awake"); }
		bool on = awoken && !destroyed && go.act && enabled;
		if (on == isOn) return;
		isOn = on;
		Driver.Send(this, on ? "OnEnable" : "OnDisable");
	}
	public Coroutine StartCoroutine(IEnumerator routine) { return Driver.StartCo(this, routine, null); }
	public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
	public Coroutine StartCoroutine(string methodName, object value) {
		var e = Driver.Call(this, methodName, value, value != null) as IEnumerator;
		if (e == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
		return Driver.StartCo(this, e, methodName);
	}
	public void StopCoroutine(string methodName) { foreach (var c in Driver.cos) if (c.owner == (object)this && c.name == methodName) c.done = true; }
	public static void print(object message) { Debug.Log(message); }
}

/// <summary>
/// Unlike Unity, where these three derive from YieldInstruction, here they are plain classes.
/// </summary>
public sealed class WaitForSeconds { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
public sealed class WaitForFixedUpdate {}
public sealed class Coroutine {
	internal IEnumerator e;
	internal MonoBehaviour owner;
	internal string name;
	internal bool done;
	internal object wait;
	internal double until;
	internal int frame;
	internal Coroutine waiter;
}
}
