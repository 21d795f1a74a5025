// Stand-in for the Unity engine (engine not available): audio, animation, particles, renderers, GUI, Gizmos, attributes (nothing is drawn or heard).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute {}
[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) {} }

public class AudioClip : Object { public float length; }

public class AudioSource : Behaviour {
	public AudioClip clip;
	/// <summary>
	/// playOnAwake is only stored here, and nothing starts the clip when the component wakes, as
	/// Unity does.
	/// </summary>
	public bool loop, playOnAwake = true;
	public float pitch = 1;
	double start = -1;
	public bool isPlaying { get { return start >= 0 && (loop || Time.t - start < (clip == null ? 0 : clip.length)); } }
	public void Play() { start = Time.t; }
	public void Stop() { start = -1; }
	/// <summary>
	/// This plays nothing and leaves isPlaying unchanged. In Unity the clip sounds alongside
	/// whatever is already playing.
	/// </summary>
	public void PlayOneShot(AudioClip clip) {}
}

public class AnimationClip : Object {
	public float length;
}

public class AnimationState {
	public AnimationClip clip;
	public float time, speed = 1;
	public int layer;
	public bool enabled;
	public WrapMode wrapMode;
	public float length { get { return clip.length; } }
}

// time-based: a Once state stops after its clip's length (at its speed)
public class Animation : Behaviour {
	public AnimationClip clip;
	[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
	Dictionary<string, AnimationState> st;
	Dictionary<string, AnimationState> S {
		get {
			if (st == null) { st = new Dictionary<string, AnimationState>(); foreach (var c in clips) Add(c); }
			if (clip != null && !st.ContainsKey(clip.name)) Add(clip);
			return st;
		}
	}
	void Add(AnimationClip c) { st[c.name] = new AnimationState { clip = c }; }
	public AnimationState this[string name] { get { AnimationState s; return name != null && S.TryGetValue(name, out s) ? s : null; } }
	public void AddClip(AnimationClip c, string newName) {
		if (c.name != newName) { c = (AnimationClip)c.Copy(); c.name = newName; }
		clips.Add(c);
		if (st != null) Add(c);
	}
	public bool isPlaying { get { return S.Values.Any(s => s.enabled); } }
	public bool Play() { return clip != null && Play(clip.name); }
	public bool Play(string name) {
		var s = this[name];
		if (s == null) return false;
		foreach (var o in S.Values) if (o != s && o.layer == s.layer) { o.enabled = false; o.time = 0; }
		s.enabled = true;
		return true;
	}
	public void Stop() { foreach (var s in S.Values) { s.enabled = false; s.time = 0; } }
	internal void Tick(float dt) {
		if (st == null) return;
		foreach (var s in st.Values) {
			if (!s.enabled) continue;
			s.time += dt * s.speed;
			if ((s.wrapMode == WrapMode.Once || s.wrapMode == WrapMode.Default) && (s.speed >= 0 ? s.time >= s.length : s.time <= 0)) { s.enabled = false; s.time = 0; }
		}
	}
}

public class ParticleEmitter : Component {
	public bool emit = true;
	public void Emit() {}
}

public class Texture2D : Object {}

public class Material : Object {
}

public class Renderer : Component {
}
public class MeshRenderer : Renderer {}

// labels print when they appear; a button answers Driver.click
public static class GUI {
	static HashSet<string> prev = new HashSet<string>(), now = new HashSet<string>();
	internal static void Show(string s) { if (s != null && now.Add(s) && !prev.Contains(s)) Driver.Print("[label] " + s); }
	internal static bool Press(string s) { if (s == null || Driver.click != s) return false; Driver.click = null; return true; }
	internal static void End() { var t = prev; prev = now; now = t; now.Clear(); }
	internal static void Reset() { prev.Clear(); now.Clear(); }
	/// <summary>
	/// position is ignored here. The result is true only when Driver.click equals text, which is
	/// then cleared, whereas Unity tests for a pointer click inside position.
	/// </summary>
	public static bool Button(Rect position, string text) { return Press(text); }
}

public static class GUILayout {
	public static void Label(string text) { GUI.Show(text); }
	public static bool Button(string text) { return GUI.Press(text); }
	public static void BeginHorizontal() {}
	public static void EndHorizontal() {}
}

public static class Gizmos {
	public static void DrawWireCube(Vector3 center, Vector3 size) {}
	public static void DrawWireSphere(Vector3 center, float radius) {}
}
}
