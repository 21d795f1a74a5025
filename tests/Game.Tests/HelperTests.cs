/*
 * Exercises standalone game helpers one scene at a time. Each fact starts the game at a named
 * scene with Play.Start, drives time and input with Play.Do command strings, then checks scene
 * names, component state and the lines the driver writes into Play.lines. A scene the start does
 * not supply is first registered as a builder in Driver.scenes and then loaded or pushed. Every
 * fact restarts the game first, because they all share the static Play.lines log and static
 * singletons such as NavigationController.sharedInstance; the assembly attribute in Play disables
 * parallel runs for the same reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Scene stack, helpers no scene in the tree uses, debug tools and iTween samples: hosted alone by the start, or built as their scenes would.
public class HelperTests
{
	/// <summary>
	/// Returns the first object of type T in the loaded scene through FindObjectOfType, or null
	/// when there is none, since casting null to a reference type succeeds.
	/// </summary>
	static T Find<T>() where T : Component { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	/// <summary>
	/// Receiver handed to KeyboardController.startGettingInput. Each callback appends to got, so
	/// the test can check the order of the text updates and the final stop.
	/// </summary>
	class KeyReceiver : MonoBehaviour
	{
		public List<string> got = new List<string>();
		void onKeyboardValueDidChange(KeyboardController k) { got.Add(k.text); }
		/// <summary>
		/// The stop callback is prefixed so it can be told apart from an ordinary value change in
		/// the same list.
		/// </summary>
		void onKeyboardDidStop(KeyboardController k) { got.Add("stop " + k.text); }
	}

	[Fact]
	public void TheSceneStackPushesReloadsPopsAndGoesBehindTheCurtain()
	{
		Play.Start("NavigationController");
		// Both target scenes are a bare camera, so only navigation and curtain timing are
		// measured, not scene content.
		Driver.scenes["A"] = Driver.scenes["B"] = () => Build.Camera();
		var nav = NavigationController.sharedInstance;
		nav.pushScene("A");
		// The curtain is the instantiated LoadingGear prefab; its animation must already be
		// playing right after the push, before any time passes.
		Animation curtain = GameObject.Find("LoadingGear(Clone)").animation;
		Assert.True(curtain.isPlaying);
		// At 0.4 s the old scene is still loaded and by 0.6 s A is, so the switch happens behind
		// the running curtain.
		Play.Do("wait 0.4");
		Assert.Equal("NavigationController", Play.Scene);
		Play.Do("wait 0.2");
		Assert.Equal("A", Play.Scene);
		// Loading still reports true after A appears, so the curtain's exit runs after the switch.
		Assert.True(nav.getIsLoading());
		nav.pushScene("B");
		Play.Do("wait 0.05");
		Assert.Equal("B", Play.Scene);
		Play.Do("wait 1.5");
		// 1.5 s lets both the load and the curtain finish; the loop below allows the same after
		// each call.
		Assert.False(nav.getIsLoading() || curtain.isPlaying);
		foreach (Action a in new Action[] { nav.reloadScene, nav.popScene, () => nav.goScene("B"), nav.popScene }) { a(); Play.Do("wait 1.5"); }
		// Skip(1) drops the line for the starting scene. The rest are A and B from the pushes, B
		// again from the reload, A from the pop, B from goScene, and then the start scene from the
		// last pop. That start scene shows that goScene replaced A rather than stacking on top of
		// it. Substring(8) strips the "[scene] " prefix.
		Assert.Equal(new[] { "A", "B", "B", "A", "B", "NavigationController" }, Play.lines.Where(l => l.StartsWith("[scene] ")).Skip(1).Select(l => l.Substring(8)));
		// With only the start scene left on the stack, popping throws instead of emptying the
		// stack.
		Assert.Equal("No scene to be popped out", Assert.Throws<Exception>(nav.popScene).Message);
	}

	[Fact]
	public void TypedTextReachesTheKeyboardsReceiverUntilEnter()
	{
		Play.Start("KeyboardController");
		var k = Find<KeyboardController>();
		var r = Build.Obj("name field").AddComponent<KeyReceiver>();
		// A cap of 5 cuts the typed defg to de, so abcdefg never appears.
		k.lengthMax = 5;
		// The preset text ab is not reported; the receiver hears only changes, so the first entry
		// is abc.
		k.startGettingInput(r, "ab");
		Play.Do("type c; wait 0.1; type defg");
		// A newline in the frame's input string acts as enter. It ends input with a stop callback
		// that carries the final text.
		Driver.inputString = "\n";
		Play.Do("wait 0.1");
		Assert.Equal(new[] { "abc", "abcde", "stop abcde" }, r.got);
		Assert.False(k.isGettingInput);
	}

	[Fact]
	public void TimedHelpersPlayMoveDestroyAndFlash()
	{
		Play.Start("SFXManager");
		var sfx = Find<SFXManager>();
		// SFXManager sits under the main camera.
		Assert.Equal(Camera.main.transform, sfx.transform.parent);
		var clip = (AudioClip)Resources.Load("button", typeof(AudioClip));
		clip.length = 0.3f; // at half pitch it plays 0.6 s
		sfx.playOneShotWithPitch(clip, 0.5f);
		// A null clip adds no second AudioSource, as the count check below shows.
		sfx.playOneShotWithPitch(null, 1);
		var source = sfx.GetComponent<AudioSource>();
		Assert.True(source.isPlaying && source.pitch == 0.5f && sfx.GetComponents<AudioSource>().Length == 1);

		var move = Build.Obj("cloud").AddComponent<RepeatMove>();
		move.minPos = -1; move.maxPos = 1; move.speed = 1;
		var renderer = Build.Obj("decal").AddComponent<MeshRenderer>();
		var ds = renderer.gameObject.AddComponent<DestorySelf>();
		// DT_Renderer with a 0.5 s delay: by the end, the renderer and this DestorySelf component
		// are gone while the decal object remains.
		ds.destroyType = DestorySelf.DestroyType.DT_Renderer; ds.delay = 0.5f;
		var ice = Build.Sprite("ice", null).gameObject.AddComponent<IceAnimationController>();
		ice.sprite = ice.GetComponent<tk2dSprite>();
		ice.gameObject.SetActiveRecursively(false);
		// The flash is checked after the object is reactivated: partly faded at 0.1 s, then fully
		// transparent by 0.45 s, with no SpriteColorAnimationPlayer left on it.
		ice.gameObject.SetActiveRecursively(true);
		Play.Do("wait 0.1");
		Assert.InRange(ice.sprite.color.a, 0.2f, 0.9f);
		Play.Do("wait 0.35");
		// At 0.45 s nothing timed has run out yet: neither the 0.5 s destroy delay nor the 0.6 s
		// sound.
		Assert.True(renderer != null && ds != null && source != null);
		Assert.Equal(0, ice.sprite.color.a);
		Assert.Null(ice.GetComponent<SpriteColorAnimationPlayer>());
		Play.Do("wait 1.1");
		// By 1.55 s the destroyed components compare equal to null, the way Unity reports them.
		// The decal object itself must still be found.
		Assert.True(renderer == null && ds == null && source == null && GameObject.Find("decal") != null);
		// After 1.55 s of waits in total, the cloud must lie between -0.5 and -0.4 on x.
		Assert.InRange(move.transform.position.x, -0.5f, -0.4f);
	}

	[Fact]
	public void EditorHelpersSortPoolAndPublishThePlatform()
	{
		Play.Start("GridZSorter");
		Play.Do("wait 0.05");
		// The sorter placed in its own scene is gone from it within 0.05 s of starting, so a fresh
		// one is built below.
		Assert.Null(GameObject.Find("GridZSorter").GetComponent<GridZSorter>());
		var grid = Build.Obj("grid");
		for (int y = 0; y < 3; y++) Build.Obj("tile", grid.transform, 0, y);
		var sorter = grid.AddComponent<GridZSorter>();
		sorter.diffY = 1; sorter.diffZ = 0.5f;
		sorter.sort();
		// With diffY 1 and diffZ 0.5, each unit of y adds 0.5 to z: tiles at y 0, 1 and 2 get z 0,
		// 0.5 and 1.
		Assert.Equal(new[] { 0, 0.5f, 1 }, grid.transform.Cast<Transform>().Select(t => t.position.z));
		sorter.reset();
		Assert.All(grid.transform.Cast<Transform>(), t => Assert.Equal(0, t.position.z));

		int made = 0;
		// The factory counts up, so every made object is distinct; three gets return o0, o1 and o2
		// in creation order.
		var pool = new ObjectPool<string>(p => "o" + made++, 2);
		Assert.Equal(new[] { "o0", "o1", "o2" }, new[] { pool.getObject(), pool.getObject(), pool.getObject() });
		pool.addObject("o1");
		// After addObject returns o1, getAllObjects reports only o1 while the pool field stays
		// empty.
		Assert.Equal(new[] { "o1" }, pool.getAllObjects());
		Assert.Empty(pool.pool);

		Driver.scenes["Platforms"] = () => {
			var c = Build.Obj("settings").AddComponent<CurrentPlatformSetting>();
			c.currentBundleID = "com.b";
			// Two platform entries; currentBundleID matches the second by bundle ID, so the static
			// getters report its platform, ad id and product ids.
			c.switchPlatform = new[] {
				new SwitchPlatform { bundleID = "com.a", platform = Platform.IPhone, admobID = "ad-a", productsIds = new string[0], tapjoyPlayPerAction = new string[0] },
				new SwitchPlatform { bundleID = "com.b", platform = Platform.Android, admobID = "ad-b", productsIds = new[] { "gp1", "gp2" }, tapjoyPlayPerAction = new[] { "t1" } } };
		};
		Driver.LoadScene("Platforms");
		Assert.Equal(Platform.Android, CurrentPlatformSetting.getCurrentPlatform());
		Assert.Equal("ad-b", CurrentPlatformSetting.getCurrentAdmobId());
		Assert.Equal(new[] { "gp1", "gp2" }, CurrentPlatformSetting.productIds);
	}

	[Fact]
	public void ClearPlayerPrefsWipesTheSavesAndTheGameDelegateCheckPasses()
	{
		// The returned data folder is passed to the later restarts, so saves carry across them.
		string data = Play.Start("Tester");
		SharedData.newPlayer(new Player(CareerIndex.Hammer), 0);
		Tester.firstRun();
		Assert.NotNull(Find<GameDelegate>());
		Assert.DoesNotContain("error", Play.lines);
		// Restarted on the same data, the save in slot 0 still exists until the scene has run its
		// first frames.
		Play.Start("ClearPlayerPrefs", false, data);
		Assert.NotNull(SharedData.loadPlayer(0));
		Play.Do("wait 0.1");
		Play.Expect("here");
		Assert.Null(SharedData.loadPlayer(0));
		// A third start on that folder confirms the wipe persisted.
		Play.Start("Tester", false, data);
		Assert.Null(SharedData.loadPlayer(0));
	}

	[Fact]
	public void TheTestSceneClearsTheDLCPlaysTheTestStoryAndOpensItsScenes()
	{
		Play.Start("Tester");
		DownloadAsset.isEnabled = false; // no content server here: the game's own switch
		// The Test component gets two scene names; clicking SaveLoadScene below loads that scene.
		Driver.scenes["Test"] = () => { Build.Camera(); Build.Obj("Test").AddComponent<Test>().sceneNames.AddRange(new[] { "WorldMap", "SaveLoadScene" }); };
		Driver.LoadScene("Test");
		Play.Do("click Clear DLC; click test; wait 0.5; click SaveLoadScene; wait 1");
		Assert.Contains("Clear DLC", Play.lines);
		Play.Expect("[text] story text: Kaeden arrives at");
		Assert.Equal("SaveLoadScene", Play.Scene);
	}

	[Fact]
	public void VFXPreviewEmitsTheHitWhereAPressBegins()
	{
		Play.Start("VFXPreview");
		// A zero-length swipe is a press and release at one point, followed by a drag. The hit
		// effect's position is then compared with where a press began, and its sparks emitter must
		// be off.
		Play.Do("wait 0.1; swipe 580 420 580 420; drag 380 220 680 520");
		Transform fx = GameObject.Find("VFX_Weapon_Hammer_hit(Clone)").transform;
		Assert.False(fx.Find("sparks").particleEmitter.emit);
		Assert.True(fx.position == new Vector3(-1, -1, 0), fx.position.ToString());
	}

	[Fact]
	public void ITweenSamplesPingPongAndShowTheirLabels()
	{
		Play.Start("MoveSample");
		Transform t = GameObject.Find("MoveSample").transform;
		Play.Do("wait 1.2");
		// Checked to two decimals: x reaches 2 by 1.2 s and is back at 0 by 2.3 s, so the object
		// goes there and back.
		Assert.Equal(2, t.position.x, 2);
		Play.Do("wait 1.1");
		Assert.Equal(0, t.position.x, 2);
		Play.Start("RotateSample");
		t = GameObject.Find("RotateSample").transform;
		Play.Do("wait 1.5");
		// The up axis turns to world forward by 1.5 s and back to world up by 2.9 s, each within
		// one degree.
		Assert.True(Vector3.Angle(t.up, Vector3.forward) < 1, t.up.ToString());
		Play.Do("wait 1.4");
		Assert.True(Vector3.Angle(t.up, Vector3.up) < 1, t.up.ToString());
		Play.Start("SampleInfo");
		// The button is clicked by its text; the output must then hold both labels and a [url]
		// line.
		Play.Do("click http://itween.pixelplacement.com");
		Play.Expect("[label] iTween can spin, shake");
		Play.Expect("[label] iTween works with C#");
		Play.Expect("[url] http://itween.pixelplacement.com");
	}
}
