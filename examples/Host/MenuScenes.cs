/*
 * Register fills Driver.scenes with a builder for each scene name and Driver.prefabs with a
 * builder for each prefab name. Every scene builder starts with Build.Camera, and every prefab
 * builder returns the root GameObject it made. Level-map scenes and story prefabs are registered
 * per zone and per character from SharedData, so their keys follow the loaded settings. The
 * private helpers build shared pieces, such as buttons carrying a tk2dSprite, dialogs, empty
 * animation clips and a tap-blocking separator. The scene builders then store those pieces in the
 * scripts' fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Scene and prefab builders of the menus: the objects their scripts look up or bind, under the names the code uses.
public static class MenuScenes
{
	public static void Register()
	{
		var s = Driver.scenes;
		var p = Driver.prefabs;
		s["StartScene"] = StartScene;
		s["SaveLoadScene"] = SaveLoadScene;
		s["careerSelection"] = CareerSelection;
		s["WorldMap"] = WorldMap;
		// The skip button comes straight from Build.Button, so unlike the Button helper's buttons
		// it has no tk2dSprite.
		s["StoryScene"] = () => { Build.Camera(); Build.Obj("StoryScene").AddComponent<StoryScene>(); Build.Button("skip", null, 4.2f, -2.7f); };
		s["CharacterStatus"] = CharacterStatus;
		// The Test component gets the names of three scenes registered here.
		s["Test"] = () => { Build.Camera(); Add<Test>("Test").sceneNames = new List<string> { "StartScene", "SaveLoadScene", "WorldMap" }; };
		var zones = SharedData.zoneSettings;
		for (int i = 0; i < zones.Count; i++) {
			// Each lambda needs its own copy of the index, because a for loop shares one variable.
			// Capturing i would make every level map see its final value, zones.Count.
			int zone = i;
			s["LevelMap_" + zones[i].prefix] = () => LevelMap(zone);
			foreach (var c in SharedData.characterSettings) {
				// Every character and zone pair gets two prefabs, keyed by character prefix, then
				// zone prefix, then Story or StoryEnd. Each holds two text pages naming the
				// character and the zone.
				p[c.prefix + zones[i].prefix + "Story"] = () => Story(c.name + " arrives at " + zones[zone].name + ".", "Trouble is waiting here. Onward!");
				p[c.prefix + zones[i].prefix + "StoryEnd"] = () => Story(zones[zone].name + " is safe again.", c.name + " sets out for new lands.");
			}
		}
		// The plain Dialog has only yes and no buttons, since no other names are passed.
		p["Dialog"] = () => Dialog(Build.Obj("Dialog")).gameObject;
		p["StoryDialog"] = () => { var d = Build.Obj("StoryDialog").AddComponent<StoryDialog>(); d.tm = Build.Text("story text", d.transform); return d.gameObject; };
		p["GetEnergyPanel"] = () => {
			var e = Build.Obj("GetEnergyPanel", null).AddComponent<GetEnergyPanel>();
			// The refill dialog is built under the panel's transform.
			e.refilDialog = Dialog(Build.Obj("refill dialog", e.transform));
			return e.gameObject;
		};
		// Both GP panels share one layout and differ only in their root name.
		p["GetGPPanel"] = () => GPPanel("GetGPPanel");
		p["GetSCGPPanel"] = () => GPPanel("GetSCGPPanel");
		p["Loading"] = () => Build.Obj("Loading");
		// LoadingGear carries one 0.5 s clip, in, which becomes its default clip.
		p["LoadingGear"] = () => { var g = Build.Obj("LoadingGear"); Anim(g, 0.5f, "in"); return g; };
		p["VFX_UI_itempage_a"] = () => Build.Obj("VFX_UI_itempage_a");
		p["VFX_Weapon_Hammer_hit"] = () => { var g = Build.Obj("VFX_Weapon_Hammer_hit"); Build.Obj("sparks", g.transform).AddComponent<ParticleEmitter>(); return g; };
		p["CS_Scrollbar_SellCount"] = () => { var g = Build.Obj("CS_Scrollbar_SellCount"); Build.Text("label", g.transform); return g; };
	}

	/// <summary>
	/// Creates a named object at (x, y) under parent and returns the component added to it, not the
	/// object.
	/// </summary>
	static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
	{
		return Build.Obj(name, parent, x, y).AddComponent<T>();
	}

	/// <summary>
	/// Every button gets a tk2dSprite, which the later GetComponent&lt;tk2dSprite&gt; calls on
	/// buttons rely on. Passing active false builds the button hidden.
	/// </summary>
	static HTOButton Button(string name, Transform parent, float x, float y, bool active = true)
	{
		var b = Build.Button(name, parent, x, y);
		b.gameObject.AddComponent<tk2dSprite>();
		b.gameObject.active = active;
		return b;
	}

	static SpriteHTOButton SpriteButton(string name, Transform parent, float x, float y)
	{
		// Build.Set sets param0 to 0.3 and returns its target. spriteNames starts as an empty
		// array rather than null.
		var b = Build.Set(Add<SpriteHTOButton>(name, parent, x, y), "param0", 0.3f);
		b.sprite = b.gameObject.AddComponent<tk2dSprite>();
		b.spriteNames = new string[0];
		return b;
	}

	// an inactive full-screen button that swallows taps while a modal dialog shows
	static GameObject Separator()
	{
		// Its rectangle params are 9.6 and 6.4, the same extent the WorldMap uses for one page.
		var b = Build.Button("separate", null, 0, 0);
		b.buttonType = HTOButton.HTOType.Rectangle;
		Build.Set(Build.Set(b, "param0", 9.6f), "param1", 6.4f).gameObject.active = false;
		return b.gameObject;
	}

	static Animation Anim(GameObject g, float length, params string[] clips)
	{
		// Adds one empty clip per name, each with the given length. The first becomes the default,
		// so Anim(g, 1, "title_ani_0", "title_ani_1") defaults to title_ani_0.
		var a = g.AddComponent<Animation>();
		foreach (var n in clips) {
			var c = new AnimationClip { name = n, length = length };
			a.AddClip(c, n);
			if (a.clip == null) a.clip = c;
		}
		return a;
	}

	// yes (1), no (0) and other buttons (2..)
	static Dialog Dialog(GameObject g, params string[] others)
	{
		// Title and message sit above the yes button at (0.8, -1) and the no button at (-0.8, -1),
		// and each button has its own text.
		var t = g.transform;
		var d = g.AddComponent<Dialog>();
		d.title = Build.Text("title", t, 0, 1);
		d.message = Build.Text("message", t, 0, 0.5f);
		d.yesButton = Button("dialog yes button", t, 0.8f, -1);
		d.noButton = Button("dialog no button", t, -0.8f, -1);
		d.yesButtonText = Build.Text("yes text", d.yesButton.transform);
		d.noButtonText = Build.Text("no text", d.noButton.transform);
		// Other buttons go in a row at y -0.2, 0.8 apart starting from -1.6. The four passed by
		// GPPanel land at -1.6, -0.8, 0 and 0.8.
		d.otherButtons = others.Select((o, i) => Button(o, t, 0.8f * i - 1.6f, -0.2f)).ToArray();
		// An empty array, not null; LevelMap replaces it with one energy cost label.
		d.otherMessages = new tk2dTextMesh[0];
		return d;
	}

	static GameObject GPPanel(string name)
	{
		var p = Add<GetGPPanel>(name);
		p.dialog = Dialog(Build.Obj("gp dialog", p.transform), "gp 1", "gp 2", "gp 3", "free gp");
		// The three arrays line up by index, three products each: entry 1 is id 2 with a value of
		// 550, flagged as GP.
		p.productId = new[] { 1, 2, 3 };
		p.productCashValues = new[] { 100, 550, 1200 };
		p.productIsGP = new[] { true, true, true };
		return p.gameObject;
	}

	static GameObject Story(params string[] texts)
	{
		var s = Add<StoryPlayer>("Story");
		s.bgmName = s.sfxName = string.Empty;
		// Each text gets a page with a 5 s page clip and a picture sprite.
		s.pages = texts.Select((x, i) => { var g = Build.Obj("page " + i, s.transform); Anim(g, 5, "page"); Build.Sprite("picture", g.transform); return g; }).ToArray();
		s.texts = texts;
		// Texts start 5 s apart, matching the page clips: two texts give times 0 and 5, each with
		// a textDuration of 4.
		s.textTimes = texts.Select((x, i) => 5f * i).ToArray();
		s.textDuration = 4;
		return s.gameObject;
	}

	static void StartScene()
	{
		Build.Camera();
		var s = Add<StartScene>("StartScene");
		// firstScene names the save and load scene registered above; the loading bar is a
		// BarIndicator at y -2.
		s.firstScene = "SaveLoadScene";
		s.loadingBar = Add<BarIndicator>("loading bar", null, 0, -2);
	}

	static void SaveLoadScene()
	{
		Build.Camera();
		// the panel's Dialog starts first and hides it: SettingPanel starts when the panel is first shown
		Dialog settingDialog = Dialog(Build.Obj("setting panel"));
		var setting = settingDialog.gameObject.AddComponent<SettingPanel>();
		Transform st = setting.transform;
		setting.musicOn = Button("music on", st, -1, 0.5f);
		setting.musicOff = Button("music off", st, 1, 0.5f);
		setting.sfxOn = Button("sfx on", st, -1, -0.2f);
		setting.sfxOff = Button("sfx off", st, 1, -0.2f);
		setting.privacyPolicy = Button("PrivcayPolicy", st, -2.4f, -1);
		setting.customerService = Button("Customer Service", st, 2.4f, -1);
		// Kept in no field; only its name and place tie it to the setting panel.
		Button("clear cache", st, 2.4f, 0.5f);

		var s = Add<SaveLoadScene>("SaveLoadScene");
		s.settingPanelDialog = settingDialog;
		s.saveRecordPanel = Build.Obj("save record panel").transform;
		var r = Add<SaveRecordDialog>("save record", s.saveRecordPanel, 0, 1.5f);
		Transform rt = r.transform;
		r.btn = Button("srd", rt, 0, 0).gameObject;
		// bg works only because Button added a tk2dSprite to srd.
		r.bg = r.btn.GetComponent<tk2dSprite>();
		r.deleteBtn = Button("del", rt, 2, 0).gameObject;
		r.noSave = Build.Obj("no save", rt);
		r.corners = Build.Obj("corners", rt);
		r.icon = Build.Sprite("icon", rt, -1, 0);
		r.lv = Build.Text("lv", rt, -0.5f);
		r.zone = Build.Text("zone", rt, 0.5f);
		s.saveRecordDialogs = new List<SaveRecordDialog> { r };
		Button("back", s.saveRecordPanel, -4.2f, -2.7f);

		s.titleAnimation0 = Anim(Build.Obj("title 0"), 1, "title_ani_0");
		// title 1 has two clips and defaults to title_ani_0, the clip that title 0 also has.
		s.titleAnimation1 = Anim(Build.Obj("title 1"), 1, "title_ani_0", "title_ani_1");
		// Built inactive; tapToStart holds the same button's GameObject.
		s.tapToStartButton = Button("tap to start", null, 0, -2.5f, false);
		s.tapToStart = s.tapToStartButton.gameObject;
		s.startButton = Button("start", null, -1.5f, -1.5f);
		s.continueButton = Button("continue", null, 1.5f, -1.5f);
		s.settingButton = Button("setting", null, 4.2f, 2.7f);
		s.tapjoyButton = Button("get gp", null, -4.2f, 2.7f);
		s.buttonParticle = Add<ParticleEmitter>("button particle");
		s.gpPanel = Build.Obj("gp panel");
		s.gp = Build.Text("gp", s.gpPanel.transform, -3.2f, 2.7f);
		s.separateButton = Separator();
		Button("test", null, 4.2f, -2.7f);
	}

	static void CareerSelection()
	{
		Build.Camera();
		Add<CareerSelection>("careerSelection");
		// One button per career, named by its value's ToString and spaced 2.4 apart from x -2.4.
		// Three careers sit at -2.4, 0 and 2.4, and the label under each shows the character
		// setting's name.
		var careers = Player.careerIndexes;
		for (int i = 0; i < careers.Count; i++) {
			var label = Build.Text("career name", Button(careers[i].ToString(), null, 2.4f * i - 2.4f, 0).transform, 0, -0.5f);
			label.text = SharedData.getCharacterSetting(careers[i]).name;
			// Commit rebuilds the text mesh after its text changes.
			label.Commit();
		}
		Button("back btn", null, -4.2f, 2.7f);
	}

	static void WorldMap()
	{
		Build.Camera();
		// Each zone is one 9.6 by 6.4 page laid side by side, so the content is 9.6 times n wide.
		int n = SharedData.zoneCount;
		var w = Add<WorldMap>("WorldMap");
		var bar = Add<GRScrollBar>("map scroll bar", null, -4.8f, -3.2f);
		Transform content = Build.Obj("content", bar.transform).transform;
		Build.Set(Build.Set(Build.Set(bar, "_frame", new Rect(0, 0, 9.6f, 6.4f)), "_contentSize", new Vector2(9.6f * n, 6.4f)), "_content", content);
		bar.addGestureRecognizerName = "WorldMap";
		bar.snapDistantThreshold = 9.6f * n;	// a drag past the last open zone snaps back to it
		bar.snapSpeedThreshold = 9.6f;
		w.mapScrollBar = bar;
		// One offset per zone, 9.6 apart and going negative: 0, -9.6 and -19.2 for three zones.
		w.zonePositions = Enumerable.Range(0, n).Select(i => -9.6f * i).ToList();
		w.map = Build.Sprite("map", content);
		// Zone sprite i sits at 9.6 times i plus 4.8, the middle of page i when pages start at 0,
		// and 3.2 up.
		w.zoneSprites = Enumerable.Range(0, n).Select(i => Build.Sprite("zone " + i, content, 9.6f * i + 4.8f, 3.2f)).ToArray();
		w.zoneName = Build.Text("zone name", null, 0, 2);
		w.goButton = SpriteButton("go button", null, 0, -2.5f);
		w.charIcon = Button("char btn", null, 4.2f, 2.7f).GetComponent<tk2dSprite>();
		w.tip = Build.Obj("tip");
		Button("back btn", null, -4.2f, 2.7f);
		Button("arrow left", null, -4.2f, 0);
		Button("arrow right", null, 4.2f, 0);
	}

	static void LevelMap(int zone)
	{
		Build.Camera();
		int n = SharedData.getLevelSettings(zone).Count;
		Transform grid = Build.Obj("Grid").transform;
		// A level info at index -1 sits before the first button and has no button of its own.
		Add<LevelMapLevelInfo>("level btn -1", grid, -0.8f, 0);
		// Level buttons are 0.8 apart and alternate in height: even indexes sit at y 0, odd ones
		// at 0.6.
		for (int i = 0; i < n; i++)
			Button("level btn " + i, grid, 0.8f * i, i % 2 * 0.6f).gameObject.AddComponent<LevelMapLevelInfo>();

		var m = Add<LevelMap>("LevelMap");
		m.grid = grid;
		m.background = Build.Obj("background").transform;
		// The grid limits span 0.8 per level: ten levels give x from -8 to 0.8 and y from -1 to 1.
		m.minGridPos = new Vector2(-0.8f * n, -1);
		m.maxGridPos = new Vector2(0.8f, 1);
		m.levelMapCharIcon = Add<LevelMapCharIcon>("char icon");
		m.levelMapCharIcon.animations = new List<GameObject> { Build.Obj("walk", m.levelMapCharIcon.transform) };
		m.buttons = new List<HTOButton> {
			Button("back btn", null, -4.2f, 2.7f), Button("char btn", null, -3.2f, 2.7f),
			Button("get gp btn", null, 3.2f, 2.7f), Button("get energy btn", null, 4.2f, 2.7f),
			Button("arrow up", null, 0, 2), Button("arrow down", null, 0, -2.7f),
			Button("arrow left", null, -4.2f, -2.7f), Button("arrow right", null, 4.2f, -2.7f) };
		m.separatingButton = Separator();
		m.bgmName = "levelmap";
		m.levelButtonEnableSpriteName = "areamap_ui_5";
		m.levelButtonDisableSpriteName = "areamap_ui_6";
		m.gp = Build.Text("gp", null, 2.2f, 2.7f);
		m.energyLabel = Build.Text("energy", null, 2.2f, 2.2f);
		m.energyTimeLabel = Build.Text("energy time", null, 3.2f, 2.2f);
		m.dialog = Dialog(Build.Obj("level dialog"));
		m.dialog.otherMessages = new[] { Build.Text("energy cost", m.dialog.transform, 0, 0) };
		Build.Sprite("grade", m.dialog.transform, 1.5f, 0);

		var z = m.gameObject.AddComponent<ZoneClearIndicator>();
		// requiredLevel is the last level index, and the clear markers sit one step past the last
		// button, at 0.8 times n.
		z.requiredLevel = n - 1;
		z.indicatingAnimatedSprite = Build.Obj("zone clear animation", grid, 0.8f * n, 0);
		z.indicatingSprite = Build.Sprite("zone clear", grid, 0.8f * n, 0);
		z.indicatingSprite.gameObject.active = false;
		z.clearSpriteName = "areamap_ui_clear";
		z.sfxName = "zone_clear";

		var shopDialog = Dialog(Build.Obj("shop dialog"));
		var shops = SharedData.zoneSettings[zone].unlockableShops;
		for (int i = 0; i < shops.Count; i++) {
			// Each shop sits under the level it requires, one row down at y -1.4. Math.Max places
			// a negative requirement at the first level's x, and all shops share one dialog.
			var shop = Button("shop " + i, grid, 0.8f * Math.Max(0, shops[i].requiredLevel), -1.4f).gameObject.AddComponent<LevelMapShop>();
			shop.index = i;
			shop.dialog = shopDialog;
		}
	}

	static void CharacterStatus()
	{
		Build.Camera();
		var dialog = Dialog(Build.Obj("dialog"));
		var eq = Add<EquipmentPanel>("equipment panel");
		string[] slots = { "equip weapon", "equip armor", "equip item 0", "equip item 1" };
		// Four equipment slots 0.8 apart from x -4.2 (-4.2, -3.4, -2.6, -1.8); their icons are the
		// sprites that Button added.
		eq.itemIcons = slots.Select((x, i) => Button(x, eq.transform, 0.8f * i - 4.2f, -2.2f).GetComponent<tk2dSprite>()).ToArray();
		eq.skillIcons = Enumerable.Range(0, 3).Select(i => Button("equip skill " + i, eq.transform, 0.8f * i - 0.6f, -2.2f).GetComponent<tk2dSprite>()).ToArray();
		// Each amount label takes its icon's world x, so the icons must already exist and be
		// placed.
		eq.skillAmounts = eq.skillIcons.Select(x => Build.Text("skill amount", null, x.transform.position.x, -2.7f)).ToArray();

		// panels first: each runs Start before CharacterStatus.Start hides it
		var status = Add<StatusPanel>("status panel");
		Transform t = status.transform;
		status.nameText = Build.Text("char name", t, -2, 1.5f);
		status.descText = Build.Text("char description", t, -2, 1);
		status.charImage = Build.Sprite("char image", t, -3, 0);
		status.levelText = Build.Text("char level", t, -2, 0.5f);
		status.expText = Build.Text("exp", t, -2, 0);
		status.expBar = Build.Sprite("exp bar", t, -2, -0.3f);

		var manage = Add<ScrollSelectPanel>("manage panel");
		t = manage.transform;
		manage.dialog = dialog;
		manage.equipmentPanel = eq;
		var bar = Add<GRScrollBar>("scroll bar", t, -1.5f, 0.3f);
		Build.Set(Build.Set(Build.Set(bar, "_frame", new Rect(0, 0, 3, 0.4f)), "_contentSize", new Vector2(3, 0.4f)), "_content", Build.Obj("content", bar.transform).transform);
		bar.addGestureRecognizerName = string.Empty;
		manage.scrollBar = bar;
		manage.emptyLabel = Build.Obj("empty label", t, 0, 0.5f);
		manage.itemIcon = Build.Sprite("item icon", t, -3, -0.5f);
		manage.priceIcon = Build.Sprite("price icon", t, -1, -1);
		manage.attributeIcons = Enumerable.Range(0, 3).Select(i => Build.Sprite("attribute icon", t, i - 1, -0.5f)).ToArray();
		// Each attribute text sits 0.2 right of its icon: icons at -1, 0 and 1, texts at -0.8, 0.2
		// and 1.2.
		manage.attributes = Enumerable.Range(0, 3).Select(i => Build.Text("attribute " + i, t, i - 0.8f, -0.5f)).ToArray();
		manage.itemName = Build.Text("item name", t, -2, -0.2f);
		manage.description = Build.Text("item description", t, -2, -0.8f);
		manage.price = Build.Text("price", t, -0.8f, -1);
		manage.levelLockBg = Build.Sprite("level lock bg", t, 0, -1.4f);
		manage.levelLock = Build.Text("level lock", t, 0, -1.4f);
		manage.sellCountBg = Build.Sprite("sell count bg", t, 1, -1.4f);
		manage.sellCount = Build.Text("sell count", t, 1, -1.4f);
		// Buttons and texts match by index, each text 0.4 below its button.
		manage.btns = new[] { Button("manage btn 0", t, 2.6f, -1).gameObject, Button("manage btn 1", t, 3.4f, -1).gameObject };
		manage.btnTexts = new[] { Build.Text("manage text 0", t, 2.6f, -1.4f), Build.Text("manage text 1", t, 3.4f, -1.4f) };
		// Four type buttons run along the top at x 1, 1.8, 2.6 and 3.4.
		manage.gameUnitTypeButtons = Enumerable.Range(0, 4).Select(i => Button("type button " + i, t, 0.8f * i + 1, 1.8f)).ToList();
		manage.otherButtons = new List<HTOButton> { Button("scroll arrow left", t, -2.2f, 0.5f), Button("scroll arrow right", t, 2.2f, 0.5f) };
		manage.buyPanel = Add<BuyPanel>("buy panel");
		// The buy dialog is a child of the buy panel and is separate from the shared dialog.
		manage.buyPanel.normalItemDialog = Dialog(Build.Obj("buy dialog", manage.buyPanel.transform));

		var magic = Add<MagicPanel>("magic panel");
		magic.equipmentPanel = eq;
		magic.skillIcon = Build.Sprite("skill icon", magic.transform, -3, 0);
		magic.skillName = Build.Text("skill name", magic.transform, -2, 0.5f);
		magic.skillDesc = Build.Text("skill description", magic.transform, -2, 0);

		var c = Add<CharacterStatus>("CharacterStatus");
		// Three panels and three tag buttons. The dialog is shared with the manage panel, and the
		// equipment panel with both the manage and magic panels.
		c.panels = new[] { status.gameObject, manage.gameObject, magic.gameObject };
		c.tagButtons = new[] { SpriteButton("status btn", null, -2, 2.7f), SpriteButton("tag 0", null, -1, 2.7f), SpriteButton("tag 1", null, 0, 2.7f) };
		c.backButton = Button("back btn", null, -4.2f, 2.7f);
		c.getPointButton = Button("get gp", null, 4.2f, 2.7f);
		// backButton is also the only entry of otherButtons.
		c.otherButtons = new List<HTOButton> { c.backButton };
		c.dialog = dialog;
		c.tip = Build.Obj("tip");
		// Seven tip positions, all zero vectors.
		c.tipPoss = new Vector3[7];
		c.levelText = Build.Text("level", null, 1, 2.2f);
		c.hpText = Build.Text("hp", null, 2, 2.2f);
		c.moneyText = Build.Text("money", null, 3, 2.2f);
		c.cashText = Build.Text("gp", null, 4, 2.2f);
		c.attrTexts = new[] { Build.Text("attack", null, 1, 1.4f), Build.Text("defense", null, 2, 1.4f) };
	}
}
