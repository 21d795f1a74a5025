// Stand-in for the Unity engine (engine not available): Object, GameObject, Component, Behaviour, Transform, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

public class Object {
	string _name;
	internal bool destroyed;
	public virtual string name { get { return _name; } set { _name = value; } }
	public override string ToString() { return (this is Component c && c.go == null ? "" : name) + " (" + GetType().Name + ")"; }
	public override bool Equals(object o) { return base.Equals(o); }
	public override int GetHashCode() { return base.GetHashCode(); }
	static bool Dead(Object o) { return (object)o == null || o.destroyed; }
	public static bool operator ==(Object a, Object b) { bool x = Dead(a), y = Dead(b); return x || y ? x && y : ReferenceEquals(a, b); }
	public static bool operator !=(Object a, Object b) { return !(a == b); }
	internal Object Copy() { var o = (Object)MemberwiseClone(); o.destroyed = false; return o; }

	public static Object Instantiate(Object o) { return Cloner.Clone(o, null, null); }
	public static void Destroy(Object o) { Driver.Destroy(o, 0); }
	public static void DestroyImmediate(Object o) { Driver.DestroyNow(o); }
	public static Object[] FindObjectsOfType(Type type) {
		return Driver.objects.Where(g => !g.destroyed && g.act).SelectMany(g => new Object[] { g }.Concat(g.comps)).Where(type.IsInstanceOfType).ToArray();
	}
	public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
	public static void DontDestroyOnLoad(Object o) { var g = o as GameObject ?? (o as Component)?.go; if (g != null) g.keep = true; }
}

public sealed class GameObject : Object {
	internal readonly List<Component> comps = new List<Component>();
	internal readonly Transform tr;
	internal bool act = true, keep, asset;
	public string tag = "Untagged";
	public GameObject() : this("New Game Object") {}
	public GameObject(string name) {
		this.name = name;
		tr = new Transform { go = this };
		comps.Add(tr);
		asset = Driver.mode == 2;
		if (!asset) Driver.objects.Add(this);
	}
	public Transform transform { get { return tr; } }
	public GameObject gameObject { get { return this; } }
	public bool active {
		get { return act; }
		set { if (act == value) return; act = value; foreach (var c in comps.ToArray()) if (c is Behaviour b) b.Refresh(); }
	}
	public void SetActiveRecursively(bool v) { foreach (var g in Tree()) g.active = v; }
	internal IEnumerable<GameObject> Tree() {
		yield return this;
		foreach (var c in tr.children.ToArray()) foreach (var g in c.go.Tree()) yield return g;
	}

	public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
	public Component AddComponent(Type t) { var c = Add(t); Driver.Wake(new List<Component> { c }); return c; }
	internal Component Add(Type t) {
		var c = (Component)Activator.CreateInstance(t, true);
		c.go = this;
		comps.Add(c);
		if (!asset) Driver.Register(c);
		return c;
	}
	public Component GetComponent(Type t) { foreach (var c in comps) if (t.IsInstanceOfType(c)) return c; return null; }
	public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
	public T[] GetComponents<T>() where T : Component { return comps.OfType<T>().ToArray(); }
	public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) {
		return Tree().Where(g => includeInactive || g.act).SelectMany(g => g.comps).Where(t.IsInstanceOfType).ToArray();
	}
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component {
		return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
	}
	public Animation animation { get { return GetComponent<Animation>(); } }
	public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	public Renderer renderer { get { return GetComponent<Renderer>(); } }
	public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

	public void SendMessage(string m, object v) { SendMessage(m, v, SendMessageOptions.RequireReceiver); }
	public void SendMessage(string m, SendMessageOptions o) { SendMessage(m, null, o); }
	public void SendMessage(string m, object v, SendMessageOptions o) { Deliver(new[] { this }, m, v, o); }
	static void Deliver(IList<GameObject> gs, string m, object v, SendMessageOptions o) {
		bool any = false;
		// Messages here also reach components on inactive objects. Unity does not send messages to
		// inactive objects.
		foreach (var g in gs) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour b && !b.destroyed) any |= Driver.Send(b, m, v, v != null);
		if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + m + " has no receiver!");
	}

	public static GameObject Find(string n) {
		if (!n.Contains('/')) {
			foreach (var g in Driver.objects) if (!g.destroyed && g.act && g.name == n) return g;
			return null;
		}
		bool root = n.StartsWith("/");
		var p = n.TrimStart('/');
		int i = p.IndexOf('/');
		string first = i < 0 ? p : p.Substring(0, i), rest = i < 0 ? null : p.Substring(i + 1);
		foreach (var g in Driver.objects) {
			if (g.destroyed || g.name != first || (root && g.tr.p != null)) continue;
			var t = rest == null ? g.tr : g.tr.Find(rest);
			if (t != null && t.go.act) return t.go;
		}
		return null;
	}
}

public class Component : Object {
	internal GameObject go;
	public GameObject gameObject { get { return go; } }
	public Transform transform { get { return go?.tr; } }
	public override string name { get { return go.name; } set { go.name = value; } }
	public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
	public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }
	public Renderer renderer { get { return go.renderer; } }
	public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }
	public void SendMessage(string m, object v) { go.SendMessage(m, v); }
	public void SendMessage(string m, SendMessageOptions o) { go.SendMessage(m, o); }
	public void SendMessage(string m, object v, SendMessageOptions o) { go.SendMessage(m, v, o); }
}

public class Behaviour : Component {
	[SerializeField] bool m_Enabled = true;
	public bool enabled { get { return m_Enabled; } set { if (m_Enabled == value) return; m_Enabled = value; Refresh(); } }
	internal virtual void Refresh() {}
}

public class Transform : Component, IEnumerable {
	internal Transform p;
	internal readonly List<Transform> children = new List<Transform>();
	internal Vector3 lp, ls = Vector3.one;
	internal Quaternion lr = Quaternion.identity;
	internal Transform() {}
	internal void Attach(Transform np) { p?.children.Remove(this); p = np; np?.children.Add(this); }
	public Transform parent {
		get { return p; }
		set {
			if (value == (object)p) return;
			Vector3 wp = position, ws = lossyScale; var wr = rotation;
			Attach(value);
			position = wp; rotation = wr;
			ls = p == null ? ws : Div(ws, p.lossyScale);
		}
	}
	public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	public Transform Find(string path) {
		Transform t = this;
		foreach (var s in path.Split('/')) { t = t.children.FirstOrDefault(c => c.go.name == s); if (t == null) return null; }
		return t;
	}
	public Vector3 localPosition { get { return lp; } set { lp = value; } }
	public Vector3 localScale { get { return ls; } set { ls = value; } }
	public Vector3 position {
		get { return p == null ? lp : p.TransformPoint(lp); }
		set { lp = p == null ? value : p.InverseTransformPoint(value); }
	}
	public Quaternion rotation {
		get { return p == null ? lr : p.rotation * lr; }
		set { lr = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
	}
	public Vector3 lossyScale { get { return p == null ? ls : Vector3.Scale(p.lossyScale, ls); } }
	public Vector3 up { get { return rotation * Vector3.up; } }
	public Vector3 TransformPoint(Vector3 v) { return position + rotation * Vector3.Scale(lossyScale, v); }
	public Vector3 InverseTransformPoint(Vector3 v) { return Div(Quaternion.Inverse(rotation) * (v - position), lossyScale); }
	public void Translate(Vector3 v) { position += rotation * v; }
	public void Rotate(Vector3 e) { lr = lr * Quaternion.Euler(e.x, e.y, e.z); }
	static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }
}

// Instantiate: a new component per component, then Unity's serialized fields copied, references into the copied tree remapped.
static class Cloner {
	static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
	const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	internal static Object Clone(Object o, Vector3? pos, Quaternion? rot) {
		if ((object)o == null) throw new ArgumentException("The Object you want to instantiate is null.");
		var g = o as GameObject ?? (o as Component)?.go;
		if (g == null) { var a = o.Copy(); a.name = o.name + "(Clone)"; return a; }
		var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		var pairs = new List<(Component s, Component d)>();
		foreach (var s in g.Tree()) {
			var d = new GameObject(s == g ? s.name + "(Clone)" : s.name) { act = s.act, tag = s.tag };
			map[s] = d; map[s.tr] = d.tr;
			if (s == g) { d.tr.lp = pos ?? s.tr.position; d.tr.lr = rot ?? s.tr.rotation; }
			else { d.tr.Attach((Transform)map[s.tr.p]); d.tr.lp = s.tr.lp; d.tr.lr = s.tr.lr; }
			d.tr.ls = s.tr.ls;
		}
		foreach (var s in g.Tree()) {
			var d = (GameObject)map[s];
			foreach (var c in s.comps) if (!(c is Transform)) { var n = d.Add(c.GetType()); map[c] = n; pairs.Add((c, n)); }
		}
		foreach (var (s, d) in pairs) CopyFields(s, d, map);
		Driver.Wake(pairs.Select(x => x.d).ToList());
		return (Object)map[o];
	}

	static FieldInfo[] Fields(Type t) {
		FieldInfo[] r;
		if (fields.TryGetValue(t, out r)) return r;
		var l = new List<FieldInfo>();
		for (var x = t; x != null && x != typeof(Component) && x != typeof(object); x = x.BaseType)
			foreach (var f in x.GetFields(F))
				if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Ser(f.FieldType)) l.Add(f);
		return fields[t] = l.ToArray();
	}

	static bool Ser(Type t) {
		if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
		if (t.IsArray) return t.GetArrayRank() == 1 && Ser(t.GetElementType());
		if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Ser(t.GetGenericArguments()[0]);
		if (t.IsValueType) return !t.IsPointer;
		if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(object)) return false;
		// Any class outside the System namespaces qualifies here. Unity serializes a custom class
		// only when it carries [System.Serializable], so Unity's Instantiate would not copy such
		// other fields.
		return t.IsClass && (t.Namespace == null || !t.Namespace.StartsWith("System"));
	}

	static void CopyFields(object s, object d, Dictionary<object, object> map) {
		foreach (var f in Fields(s.GetType())) f.SetValue(d, Value(f.GetValue(s), map));
	}

	static object Value(object v, Dictionary<object, object> map) {
		if (v == null) return null;
		object r;
		if (v is Object uo) return map.TryGetValue(uo, out r) ? r : uo;
		var t = v.GetType();
		if (t.IsValueType || v is string) return v;
		// Through map, two fields that hold one plain object in the source share one copy in the
		// clone. Unity serializes such objects inline, so each field would get its own copy.
		if (map.TryGetValue(v, out r)) return r;
		if (v is Array a) {
			var n = Array.CreateInstance(t.GetElementType(), a.Length);
			map[v] = n;
			for (int i = 0; i < a.Length; i++) n.SetValue(Value(a.GetValue(i), map), i);
			return n;
		}
		if (v is IList l && t.IsGenericType) {
			var n = (IList)Activator.CreateInstance(t);
			map[v] = n;
			foreach (var e in l) n.Add(Value(e, map));
			return n;
		}
		var o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		map[v] = o;
		CopyFields(v, o, map);
		return o;
	}
}
}
