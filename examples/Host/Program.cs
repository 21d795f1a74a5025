/*
 * Runs the game from a text script. Main reads the arguments. Start registers the game assemblies
 * and the scene and prefab builders with Driver, then loads the first scene. Run reads one command
 * a line and turns it into touches, clicks, typed text, waits or printed reports. Each touch is
 * one Driver.Touch followed by one Driver.Frame, so every touch phase takes a frame. Objects are
 * found by name through Pick, which prefers the newest active match.
 */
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
			// Any argument that is not an option names the first scene; if there are several, the
			// last one wins.
			if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--debug-build") debug = true;
			else scene = args[i];
		}
		Start(scene, data, debug);
		Run(Console.In);
	}

	public static void Start(string firstScene, string dataDir, bool debugBuild)
	{
		// Each assembly is added only once, so calling Start again does not duplicate it.
		foreach (var a in new[] { typeof(SharedData).Assembly, typeof(tk2dSprite).Assembly })
			if (!Driver.gameAssemblies.Contains(a)) Driver.gameAssemblies.Add(a);
		Driver.Reset(dataDir, debugBuild);
		MenuScenes.Register();
		StageScenes.Register();
		// A name with no registered builder may still be a MonoBehaviour class in the game
		// assembly. In that case a scene made of a camera and one object carrying that script is
		// registered under the name.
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
			// The command word is split off. The rest is kept whole as arg, since object names may
			// hold spaces, and is also parsed into numbers, with any non-number word giving 0:
			// "swipe 10 20 300 20" gives n = {10, 20, 300, 20}.
			string[] w = line.Trim().Split(' ', 2);
			string arg = w.Length > 1 ? w[1] : "";
			float[] n = arg.Split(' ').Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
			switch (w[0]) {
			case "tap": Press(arg, 0); break;
			case "look": Look(arg); break;
			case "press":
				// The last word is the hold time and the rest is the name: "press OK button 1.5"
				// holds "OK button" for 1.5 seconds.
				int k = arg.LastIndexOf(' ');
				Press(arg.Substring(0, k), n[n.Length - 1]);
				break;
			// Both commands trace the same straight line, one frame a step: a swipe takes 4 steps
			// and a drag takes 30.
			case "swipe": Move(n, 4); break;
			case "drag": Move(n, 30); break;
			case "wait": Driver.Wait(n[0]); break;
			case "click": Driver.click = arg; Driver.Frame(); break;
			case "type": Driver.inputString = arg; Driver.Frame(); break;
			case "quit":
				// Every GameObject gets OnApplicationQuit, and then command reading stops.
				foreach (GameObject g in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
					g.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
				return;
			case "": break;
			default: Driver.Print("[host] unknown command " + line); break;
			}
		}
	}

	// the latest made of the active objects so named (the dialog on top), else of the hidden ones (an empty slot's icon), or a path
	static GameObject Pick(string name)
	{
		// A name with a slash is taken as a hierarchy path for GameObject.Find.
		if (name.Contains('/')) return GameObject.Find(name);
		var named = Resources.FindObjectsOfTypeAll(typeof(GameObject)).Cast<GameObject>().Where(o => o.name == name).ToList();
		GameObject g = named.LastOrDefault(o => o.active) ?? named.LastOrDefault();
		if (g == null) Driver.Print("[host] no object " + name);
		return g;
	}

	// what the screen shows of an object: shown or hidden, place, turn and scale, its sprite and text with their colours
	static void Look(string name)
	{
		GameObject g = Pick(name);
		if (g == null) return;
		Transform t = g.transform;
		Quaternion q = t.rotation;
		// This gives the rotation angle in degrees as 2·atan2(|xyz|, w), folded into (-180, 180],
		// and negated when x+y+z < 0. For example, a 90° turn about z has q = (0, 0, 0.707,
		// 0.707), which gives 2·atan2(0.707, 0.707) = 90.
		float turn = 2 * Mathf.Atan2(new Vector3(q.x, q.y, q.z).magnitude, q.w) * Mathf.Rad2Deg;
		if (turn > 180) turn -= 360;
		if (q.x + q.y + q.z < 0) turn = -turn;
		string s = name + ": " + (g.active ? "shown" : "hidden") + " at " + new Vector2(t.position.x, t.position.y);
		// Turns smaller than 0.05° are left out of the report.
		if (Math.Abs(turn) >= 0.05f) s += ", turn " + turn.ToString("0.#", CultureInfo.InvariantCulture);
		if (t.lossyScale != Vector3.one) s += ", scale " + new Vector2(t.lossyScale.x, t.lossyScale.y);
		tk2dBaseSprite sprite = g.GetComponent<tk2dBaseSprite>();
		if (sprite != null) s += ", sprite " + (sprite.CurrentSprite != null ? sprite.CurrentSprite.name : "none") + (sprite.color.Equals(Color.white) ? "" : " " + sprite.color);
		tk2dTextMesh text = g.GetComponent<tk2dTextMesh>();
		if (text != null) s += ", text \"" + text.text + "\"" + (text.color.Equals(Color.white) ? "" : " " + text.color);
		Driver.Print("[look] " + s);
	}

	static void Press(string name, float seconds)
	{
		GameObject g = Pick(name);
		if (g == null) return;
		// Touches use screen coordinates, so the object's world position is projected through the
		// main camera.
		Vector3 p = Camera.main.WorldToScreenPoint(g.transform.position);
		Touch(p, TouchPhase.Began);
		// A tap (0 seconds) makes only the Began and Ended frames. A longer press adds one
		// Stationary frame per frameTime step below the hold: with a frame time of 0.5, a 1.5
		// second press gets Stationary frames at t = 0.5 and 1.0.
		for (float t = Driver.frameTime; t < seconds; t += Driver.frameTime) Touch(p, TouchPhase.Stationary);
		Touch(p, TouchPhase.Ended);
	}

	static void Move(float[] n, int steps)
	{
		// n holds the start x, y and the end x, y, in screen coordinates.
		Vector2 a = new Vector2(n[0], n[1]), b = new Vector2(n[2], n[3]);
		Touch(a, TouchPhase.Began);
		// The Moved touches land evenly along the line, and the last one lands exactly on b.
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
