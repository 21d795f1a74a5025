using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

// The start: does Unity's part (loads scenes, feeds touches) for the game's scripts.
public static class Host
{
	public static void Main(string[] args)
	{
		string scene = "StartScene", data = Path.Combine(AppContext.BaseDirectory, "PersistentData");
		bool debug = false;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--debug-build") debug = true;
			else scene = args[i];
		}
		Start(scene, data, debug);
		Run(Console.In);
	}

	public static void Start(string firstScene, string dataDir, bool debugBuild)
	{
		foreach (var a in new[] { typeof(SharedData).Assembly, typeof(tk2dSprite).Assembly })
			if (!Driver.gameAssemblies.Contains(a)) Driver.gameAssemblies.Add(a);
		Driver.Reset(dataDir, debugBuild);
		MenuScenes.Register();
		StageScenes.Register();
		if (!Driver.scenes.ContainsKey(firstScene)) {
			Type t = typeof(SharedData).Assembly.GetType(firstScene);
			if (t != null && typeof(MonoBehaviour).IsAssignableFrom(t))
				Driver.scenes[firstScene] = () => { Build.Camera(); Build.Obj(firstScene).AddComponent(t); };
		}
		Driver.LoadScene(firstScene);
	}

	public static void Run(TextReader commands)
	{
		string line;
		while ((line = commands.ReadLine()) != null) {
			string[] w = line.Trim().Split(' ', 2);
			string arg = w.Length > 1 ? w[1] : "";
			float[] n = arg.Split(' ').Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
			switch (w[0]) {
			case "tap": Press(arg, 0); break;
			case "press":
				int k = arg.LastIndexOf(' ');
				Press(arg.Substring(0, k), n[n.Length - 1]);
				break;
			case "swipe": Move(n, 4); break;
			case "drag": Move(n, 30); break;
			case "wait": Driver.Wait(n[0]); break;
			case "click": Driver.click = arg; Driver.Frame(); break;
			case "type": Driver.inputString = arg; Driver.Frame(); break;
			case "quit":
				foreach (GameObject g in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
					g.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
				return;
			case "": break;
			default: Driver.Print("[host] unknown command " + line); break;
			}
		}
	}

	static void Press(string name, float seconds)
	{
		// the latest made of the active objects so named (the dialog on top), or a path
		GameObject g = name.Contains('/') ? GameObject.Find(name) : UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().LastOrDefault(o => o.name == name);
		if (g == null) { Driver.Print("[host] no object " + name); return; }
		Vector3 p = Camera.main.WorldToScreenPoint(g.transform.position);
		Touch(p, TouchPhase.Began);
		for (float t = Driver.frameTime; t < seconds; t += Driver.frameTime) Touch(p, TouchPhase.Stationary);
		Touch(p, TouchPhase.Ended);
	}

	static void Move(float[] n, int steps)
	{
		Vector2 a = new Vector2(n[0], n[1]), b = new Vector2(n[2], n[3]);
		Touch(a, TouchPhase.Began);
		for (int i = 1; i <= steps; i++) Touch(Vector2.Lerp(a, b, (float)i / steps), TouchPhase.Moved);
		b += (b - a).normalized;	// a finger slows down before it lifts (a sword swing ends on that)
		Touch(b, TouchPhase.Moved);
		Touch(b, TouchPhase.Ended);
	}

	static void Touch(Vector2 p, TouchPhase phase)
	{
		Driver.Touch(0, p, phase);
		Driver.Frame();
	}
}
