// Stand-in for the Unity engine (engine not available): Time, Input, Touch, Screen, Camera, TouchScreenKeyboard.
using System.Collections.Generic;

namespace UnityEngine {
public static class Time {
	internal static double t, rt;
	public static float time { get { return (float)t; } }
	public static float deltaTime { get; private set; }
	public static float timeScale { get; set; } = 1;
	public static float realtimeSinceStartup { get { return (float)rt; } }
	public static int frameCount { get { return Driver.frameCount; } }
	internal static void Advance(float ft) { deltaTime = ft * timeScale; t += deltaTime; rt += ft; }
	internal static void Reset() { t = rt = 0; deltaTime = 0; timeScale = 1; }
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

public struct Touch {
	public int fingerId { get; internal set; }
	public Vector2 position { get; internal set; }
	public TouchPhase phase { get; internal set; }
}

public static class Input {
	static Touch[] cur = new Touch[0];
	static bool held;
	static Vector3 mouse;
	public static Touch[] touches { get { return (Touch[])cur.Clone(); } }
	public static Vector3 mousePosition { get { return mouse; } }
	public static bool GetMouseButton(int button) { return button == 0 && held; }
	public static string inputString { get; internal set; } = "";
	internal static void Begin(List<Touch> q) {
		cur = q.ToArray();
		foreach (var t in cur) {
			if (t.fingerId != 0) continue;
			mouse = t.position;
			if (t.phase == TouchPhase.Began) held = true;
			else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) held = false;
		}
	}
	internal static void Reset() { cur = new Touch[0]; held = false; mouse = Vector3.zero; inputString = ""; }
}

public enum ScreenOrientation {}

public static class Screen {
	/// <summary>
	/// The screen is a fixed 960 by 640, where Unity reports the real display size.
	/// </summary>
	public static int width { get { return 960; } }
	public static int height { get { return 640; } }
}

public class Camera : Behaviour {
	public bool orthographic = true;
	public float orthographicSize = 3.2f;
	/// <summary>
	/// When no camera is tagged MainCamera, this falls back to the first enabled camera of any tag.
	/// Unity gives null in that case.
	/// </summary>
	public static Camera main {
		get {
			Camera first = null;
			foreach (var g in Driver.objects) {
				if (g.destroyed || !g.act) continue;
				foreach (var c in g.comps) if (c is Camera k && k.enabled) { if (g.tag == "MainCamera") return k; if (first == null) first = k; }
			}
			return first;
		}
	}
	public static Camera mainCamera { get { return main; } }
	float Scale() { return Screen.height / (2 * orthographicSize); }
	/// <summary>
	/// This ignores the camera's rotation and assumes it looks along world z, whereas Unity uses
	/// the full camera transform.
	/// </summary>
	public Vector3 WorldToScreenPoint(Vector3 p) {
		var c = transform.position; float z = p.z - c.z, s = Scale();
		return new Vector3(Screen.width / 2f + (p.x - c.x) * s, Screen.height / 2f + (p.y - c.y) * s, z);
	}
	public Vector3 ScreenToWorldPoint(Vector3 p) {
		var c = transform.position; float s = Scale();
		return new Vector3(c.x + (p.x - Screen.width / 2f) / s, c.y + (p.y - Screen.height / 2f) / s, c.z + p.z);
	}
}

// text follows Driver.inputString: '\b' erases, '\n' finishes
public class TouchScreenKeyboard {
	internal static TouchScreenKeyboard cur;
	public string text;
	public bool active = true;
	public static TouchScreenKeyboard Open(string text) { return cur = new TouchScreenKeyboard { text = text ?? "" }; }
	internal static void Feed(string s) {
		var k = cur;
		if (k == null || !k.active || string.IsNullOrEmpty(s)) return;
		foreach (var c in s) {
			if (c == '\n') { k.active = false; cur = null; return; }
			if (c == '\b') { if (k.text.Length > 0) k.text = k.text.Substring(0, k.text.Length - 1); }
			else k.text += c;
		}
	}
}
}
