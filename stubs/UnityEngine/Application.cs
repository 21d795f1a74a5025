// Stand-in for the Unity engine (engine not available): Application, Debug, Resources, PlayerPrefs, WWW, Caching, AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UnityEngine {
public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

public static class Application {
	public static string loadedLevelName { get; internal set; } = "";
	public static int loadedLevel { get; internal set; } = -1;
	public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn");
	/// <summary>
	/// This is always iPhone here; Unity reports the platform actually running.
	/// </summary>
	public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }
	/// <summary>
	/// This is always false here, even inside the Unity editor.
	/// </summary>
	public static bool isEditor { get { return false; } }
	public static bool isWebPlayer { get { return false; } }
	public static NetworkReachability internetReachability {
		get { return Driver.internetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
	}
	/// <summary>
	/// This only records the name here; Unity loads the scene itself.
	/// </summary>
	public static void LoadLevel(string name) { Driver.level = name; }
	/// <summary>
	/// The URL is only printed here; Unity opens it.
	/// </summary>
	public static void OpenURL(string url) { Driver.Print("[url] " + url); }
}

public static class Debug {
	public static bool isDebugBuild { get; internal set; }
	static string S(object m) { return m == null ? "Null" : m.ToString(); }
	public static void Log(object message) { Driver.Print(S(message)); }
	public static void LogWarning(object message) { Driver.Print("Warning: " + S(message)); }
	public static void LogError(object message) { Driver.Print("Error: " + S(message)); }
}

public static class SystemInfo {
	/// <summary>
	/// This is a fixed 1024 here; Unity reports the device's memory in megabytes.
	/// </summary>
	public static int systemMemorySize { get { return 1024; } }
}

public class TextAsset : Object {
	public string text { get; internal set; } = "";
}

public static class Resources {
	internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
	static readonly string[] exts = { ".xml", ".txt", ".json", ".bytes" };
	public static Object Load(string path) { return Load(path, typeof(Object)); }
	public static Object[] FindObjectsOfTypeAll(Type type) {
		return Driver.objects.Where(g => !g.destroyed).SelectMany(g => new Object[] { g }.Concat(g.comps)).Where(type.IsInstanceOfType).ToArray();
	}
	public static Object Load(string path, Type type) {
		Object o;
		if (!cache.TryGetValue(path, out o)) {
			Func<Object> f;
			if (Driver.prefabs.TryGetValue(path, out f)) Driver.Build(() => o = f(), 2);
			else foreach (var e in exts) {
				var p = Path.Combine(Driver.resourcesPath, path + e);
				if (!File.Exists(p)) continue;
				var b = File.ReadAllBytes(p);
				o = new TextAsset { name = Path.GetFileName(path), text = Encoding.UTF8.GetString(b).TrimStart('\uFEFF') };
				break;
			}
			if (o != null) cache[path] = o;
		}
		if (o != null) {
			if (type.IsInstanceOfType(o)) return o;
			if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
		}
		// A missing path gives a blank object of the asked component or asset type here, where
		// Unity returns null.
		if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset)) return null;
		var k = path + "|" + type.FullName;
		if (!cache.TryGetValue(k, out o)) cache[k] = o = Placeholder(Path.GetFileName(path), type);
		return o;
	}
	// blank art: an asset of the asked type named as asked
	internal static Object Placeholder(string name, Type type) {
		Object o = null;
		if (typeof(Component).IsAssignableFrom(type)) Driver.Build(() => o = new GameObject(name).AddComponent(type), 2);
		else { o = (Object)Activator.CreateInstance(type, true); o.name = name; }
		return o;
	}
}

public static class PlayerPrefs {
	class Data {
		public Dictionary<string, int> i { get; set; } = new Dictionary<string, int>();
		public Dictionary<string, float> f { get; set; } = new Dictionary<string, float>();
		public Dictionary<string, string> s { get; set; } = new Dictionary<string, string>();
	}
	static Data d;
	static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
	static Data D { get { if (d == null) Reload(); return d; } }
	/// <summary>
	/// Prefs are kept in a JSON file under persistentDataPath, not in the platform store Unity
	/// uses.
	/// </summary>
	internal static void Reload() { d = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Data>(System.IO.File.ReadAllText(File)) : new Data(); }
	public static void Save() { Directory.CreateDirectory(Application.persistentDataPath); System.IO.File.WriteAllText(File, JsonSerializer.Serialize(D)); }
	static void Del(string k) { D.i.Remove(k); D.f.Remove(k); D.s.Remove(k); }
	/// <summary>
	/// Every set and delete writes the file at once here; Unity writes on Save or on quit.
	/// </summary>
	public static void SetInt(string key, int value) { Del(key); D.i[key] = value; Save(); }
	public static void SetString(string key, string value) { Del(key); D.s[key] = value; Save(); }
	public static int GetInt(string key) { return GetInt(key, 0); }
	public static int GetInt(string key, int defaultValue) { int v; return D.i.TryGetValue(key, out v) ? v : defaultValue; }
	public static string GetString(string key) { return GetString(key, ""); }
	public static string GetString(string key, string defaultValue) { string v; return D.s.TryGetValue(key, out v) ? v : defaultValue; }
	public static bool HasKey(string key) { return D.i.ContainsKey(key) || D.f.ContainsKey(key) || D.s.ContainsKey(key); }
	public static void DeleteKey(string key) { Del(key); Save(); }
	public static void DeleteAll() { d = new Data(); Save(); }
}

// a real HTTP GET on a background task; a frame at a time, the oldest request is awaited and done
public class WWW {
	static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
	internal static readonly List<WWW> pending = new List<WWW>();
	Task task;
	volatile bool done;
	byte[] data;
	string err;
	AssetBundle ab;
	public string url { get; private set; }
	public WWW(string url) : this(url, (string)null) {}
	WWW(string url, byte[] cached) { this.url = url; data = cached; done = true; }
	WWW(string url, string cacheFile) {
		this.url = url;
		if (!Driver.internetReachable && !url.StartsWith("file:")) { err = "Could not resolve host: network not reachable"; done = true; return; }
		task = Task.Run(async () => {
			try {
				if (url.StartsWith("file:")) data = File.ReadAllBytes(new Uri(url).LocalPath);
				else using (var r = await http.GetAsync(url)) {
					if (r.IsSuccessStatusCode) data = await r.Content.ReadAsByteArrayAsync();
					else err = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				// A download is written to the cache only when it succeeds.
				if (err == null && cacheFile != null) { Directory.CreateDirectory(Caching.Dir); File.WriteAllBytes(cacheFile, data); }
			} catch (Exception e) { err = e.Message; }
		});
		lock (pending) pending.Add(this);
	}
	internal static void Settle() {
		WWW w; // one download arrives a frame, oldest first
		lock (pending) { if (pending.Count == 0) return; w = pending[0]; pending.RemoveAt(0); }
		try { w.task.Wait(); } catch { }
		w.done = true;
	}
	public static WWW LoadFromCacheOrDownload(string url, int version) {
		var f = Caching.FileOf(url, version);
		return File.Exists(f) ? new WWW(url, File.ReadAllBytes(f)) : new WWW(url, f);
	}
	public bool isDone { get { return done; } }
	public string error { get { return done ? err : null; } }
	public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
	public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
	public AssetBundle assetBundle { get { return ab ?? (ab = done && err == null ? AssetBundle.Parse(text, url) : null); } }
}

public static class Caching {
	internal static string Dir { get { return Path.Combine(Application.persistentDataPath, "Cache"); } }
	internal static string FileOf(string url, int version) { return Path.Combine(Dir, Regex.Replace(url, "[^A-Za-z0-9._-]", "_") + "@" + version); }
	public static bool IsVersionCached(string url, int version) { return File.Exists(FileOf(url, version)); }
	public static bool CleanCache() {
		try { if (Directory.Exists(Dir)) Directory.Delete(Dir, true); return true; } catch { return false; }
	}
}

// stand-in format: UTF-8 text, one asset a line, "Name" or "Name:Type"
public class AssetBundle : Object {
	readonly List<(string n, string t)> entries = new List<(string, string)>();
	readonly Dictionary<string, Object> made = new Dictionary<string, Object>();
	internal static AssetBundle Parse(string text, string url) {
		var b = new AssetBundle { name = url };
		foreach (var line in text.Split('\n')) {
			var l = line.Trim();
			if (l.Length == 0) continue;
			int i = l.LastIndexOf(':');
			b.entries.Add(i < 0 ? (l, "Object") : (l.Substring(0, i).Trim(), l.Substring(i + 1).Trim()));
		}
		return b;
	}
	public bool Contains(string name) { return entries.Any(e => e.n == name); }
	public Object Load(string name) {
		Object o;
		if (made.TryGetValue(name, out o)) return o;
		var e = entries.FirstOrDefault(x => x.n == name);
		if (e.n == null) return null;
		switch (e.t) {
			case "GameObject":
				if (Driver.prefabs.ContainsKey(name)) o = Resources.Load(name);
				else Driver.Build(() => o = new GameObject(name), 2);
				break;
			// A text asset from a bundle has empty text here, where Unity gives the stored
			// content.
			case "TextAsset": o = new TextAsset { name = name }; break;
			case "AudioClip": o = new AudioClip { name = name }; break;
			default: o = new Object { name = name }; break;
		}
		return made[name] = o;
	}
	public Object[] LoadAll() { return entries.Select(e => Load(e.n)).ToArray(); }
	public void Unload(bool unloadAllLoadedObjects) {
		if (unloadAllLoadedObjects) foreach (var o in made.Values) if (!(o is GameObject g && Driver.prefabs.ContainsKey(g.name))) o.destroyed = true;
		made.Clear();
		destroyed = true;
	}
}
}
