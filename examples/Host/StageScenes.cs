/*
 * Registers builders with Driver: one scene builder per stage class and prefab builders that
 * Resources.Load calls by name. A scene builder lays out a level's camera, UI, nine enemy points,
 * character and stage. Each builder makes bare GameObjects and fills the fields the game's scripts
 * read, so those scripts run with no art. StageWatch and HitMark print what a player would see.
 * StageWatch hooks the static Enemy and Player events in Awake and unhooks them in OnDestroy, and
 * each LateUpdate it polls the stage, printing only lines that changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

// Builders of the level scenes (one per Stage class named by the levels' sceneName) and of the prefabs the stages load by name.
public static class StageScenes
{
	public static void Register()
	{
		// Each kind gets its own foreach variable, so each lambda builds its own class. Level
		// casts the new component to StandardStage, so every listed class must derive from it.
		foreach (string kind in new[] { "StandardStage", "GardenTutorialStage", "DeadlyCountStage", "ShadowBossStage", "SilverDragonStage", "XangorDragonStage", "MathiasStage" })
			Driver.scenes[kind] = () => Level(kind);
		var p = Driver.prefabs;
		// The start animation is an object with a single 3-second clip.
		p["StageStartAnimation"] = () => Anim(Build.Obj("StageStartAnimation"), 3);
		p["StageScriptDialog"] = ScriptDialog;
		p["EndStagePanel"] = EndPanel;
		// HitMark prints "attack warning" every time the warning object is enabled.
		p["AttackWarning"] = () => { var g = Build.Obj("AttackWarning"); g.AddComponent<StandardAttackWarning>().sprites = new[] { Build.Sprite("warning", g.transform) }; g.AddComponent<HitMark>().shown = "attack warning"; return g; };
		p["XangorFire"] = () => { var g = Build.Obj("XangorFire"); g.AddComponent<XangorFire>().sprite = g.AddComponent<tk2dSprite>(); return g; };
		p["SilverDragonBodyPart"] = () => {
			var g = Build.Obj("SilverDragonBodyPart");
			var b = g.AddComponent<SilverDragonBodyPart>();
			b.weakPointSprites = new List<StateSprite>();
			// Four weak points are stacked at y = -0.15, -0.05, 0.05 and 0.15, each with the three
			// state sprite names.
			for (int i = 0; i < 4; i++) {
				var s = Build.Sprite("point " + i, g.transform, 0, .1f * i - .15f).gameObject.AddComponent<StateSprite>();
				s.stateSpriteNames = new[] { "weak", "hit", "feedback" };
				b.weakPointSprites.Add(s);
			}
			return g;
		};
		// One 0.5-second clip is added under every name the enemy body may play.
		p["EnemyBody"] = () => Anim(Build.Obj("EnemyBody"), .5f, "comeout", "comeout1", "idle", "attack", "wounded", "defense", "die");
		p["VFX_Block"] = () => { var g = Build.Obj("VFX_Block"); g.AddComponent<DestorySelf>().delay = .5f; return g; };
		p["VFX_Hit"] = () => {
			var g = Build.Obj("VFX_Hit");
			Build.Obj("hit mark", g.transform).AddComponent<HitMark>();
			Build.Obj("hit fx", g.transform).AddComponent<AttackFXPlayer>().animationPlayer = Anim(Build.Obj("hit anim", g.transform), .3f);
			var w = Build.Obj("weapon fx", g.transform).AddComponent<WeaponFXPlayer>();
			w.animationPlayer = Anim(Build.Obj("weapon anim", g.transform), .3f);
			w.weapon = Build.Sprite("weapon", w.animationPlayer.transform);
			return g;
		};
		// These prefabs are empty named objects with no components.
		foreach (string n in new[] { "TutorialStageTip", "GardenTutorial_InvHint", "VFX_Weapon_Sword", "VFX_Weapon_Magic" })
			p[n] = () => Build.Obj(n);
		// Every Level_*.xml in the resources folder is scanned for <enemyInfoPanelName> values
		// made of letters, digits or underscores. Each value gets a panel prefab with an ok
		// button; a name that repeats across files simply overwrites the same builder.
		foreach (string f in Directory.GetFiles(Driver.resourcesPath, "Level_*.xml"))
			foreach (Match m in Regex.Matches(File.ReadAllText(f), "<enemyInfoPanelName>(\\w+)<")) {
				string n = m.Groups[1].Value;
				// n is declared inside the loop, so each closure keeps its own panel name.
				p[n] = () => {
					var g = Build.Obj(n);
					g.AddComponent<EnemyInfoPanel>().okBtn = Btn("ok", g.transform, 0, -1.5f);
					g.AddComponent<HitMark>().shown = "enemy info " + n;
					return g;
				};
			}
	}

	static HTOButton Btn(string name, Transform parent, float x, float y)
	{
		var b = Build.Button(name, parent, x, y);
		// The button also carries a sprite on the same object.
		b.gameObject.AddComponent<tk2dSprite>();
		return b;
	}

	static GameObject Anim(GameObject g, float length, params string[] clips)
	{
		var a = g.AddComponent<Animation>();
		// There is a single clip, named after the object and lasting length seconds. AddClip
		// registers that same clip again under each extra name, so every named clip has the same
		// length.
		a.clip = new AnimationClip { name = g.name, length = length };
		foreach (string n in clips) a.AddClip(a.clip, n);
		return g;
	}

	static GameObject ScriptDialog()
	{
		var g = Build.Obj("StageScriptDialog");
		var d = g.AddComponent<StageScriptDialog>();
		d.bg = Build.Sprite("bg", g.transform);
		d.sprites = new List<tk2dSprite>();
		// The three character sprites sit at x = -2, 0 and 2, at height 1.
		for (int i = 0; i < 3; i++) d.sprites.Add(Build.Sprite("char " + i, g.transform, 2 * i - 2, 1));
		d.messageBg = Build.Sprite("message bg", g.transform, 0, -2);
		d.characterName = Build.Text("name", d.messageBg.transform);
		d.message = Build.Text("message", d.messageBg.transform);
		return g;
	}

	static GameObject EndPanel()
	{
		var g = Build.Obj("EndStagePanel");
		var e = g.AddComponent<EndStagePanel>();
		Transform d = Build.Obj("dialog", g.transform).transform;
		Build.Obj("combo label", d);
		// T makes a text object under the dialog, named as given.
		Func<string, tk2dTextMesh> T = n => Build.Text(n, d);
		e.kill = T("kill"); e.combo = T("combo"); e.moneyLabel = T("money label"); e.money = T("money");
		e.timeLabel = T("time label"); e.time = T("time"); e.expLabel = T("exp label"); e.exp = T("exp");
		e.expTip = T("exp tip"); e.gradeName = T("grade name");
		e.gradeIcon = Build.Sprite("grade", d); e.expBarShadow = Build.Sprite("exp bar", d); e.levelUp = Build.Sprite("level up", d);
		Btn("inventory", g.transform, -1.5f, -2); Btn("retry", g.transform, 0, -2); Btn("exit", g.transform, 1.5f, -2);
		return g;
	}

	static void Level(string kind)
	{
		// The level's camera also carries an AudioSource.
		Build.Camera().AddComponent<AudioSource>();
		Transform ui = Build.Obj("UI").transform, pause = Build.Obj("StagePauseUI", ui).transform;
		Btn("resume", pause, 0, 1); Btn("retry", pause, 0, 0); Btn("quit", pause, 0, -1);
		GameObject winBtn = Btn("win", pause, 0, -2).gameObject;
		// Nine points, pt0 to pt8, form a 3×3 grid centred on the origin, 1.5 apart in x and 1.2
		// apart in y. pt0 is at (-1.5, -1.2), pt4 at (0, 0) and pt8 at (1.5, 1.2).
		for (int i = 0; i < 9; i++) Build.Obj("pt" + i, null, (i % 3 - 1) * 1.5f, (i / 3 - 1) * 1.2f);
		var chr = Build.Obj("character", null, 0, -2.6f).AddComponent<StageCharacter>();
		chr.sprites = new List<tk2dSprite> { Build.Sprite("char", chr.transform), Build.Sprite("weapon", chr.transform), Build.Sprite("armor", chr.transform) };
		// The stage class is found by name in the game assembly, and the cast requires it to
		// derive from StandardStage.
		var st = (StandardStage)Build.Obj(kind).AddComponent(typeof(Stage).Assembly.GetType(kind));
		st.gameObject.AddComponent<StageLoader>();
		// StageWatch is added after the stage component, so the GetComponent<Stage> call in its
		// Awake can find it.
		st.gameObject.AddComponent<StageWatch>();
		chr.stage = st;
		st.ui = ui;
		st.winBtn = winBtn;
		st.backgrounds = new[] { Build.Sprite("bg", null) };
		// This loads through the VFX_Block builder from Register, so Register must run before any
		// level is built.
		st.blockVFX = (GameObject)Resources.Load("VFX_Block");
		st.pauseBtn = Btn("pause", ui, -4.3f, 2.9f).gameObject;
		for (int i = 0; i < 3; i++) {
			// The three skill buttons sit along the bottom at x = 2.6, 3.4 and 4.2.
			var s = Btn("skill " + i, ui, 2.6f + .8f * i, -2.8f).gameObject.AddComponent<SkillButton>();
			s.icon = Build.Sprite("icon", s.transform); s.bg = Build.Sprite("bg", s.transform); s.cd = Build.Sprite("cd", s.transform);
			s.amountLabel = Build.Text("amount", s.transform);
		}
		Transform hp = (st.playerHPBarWrapper = Build.Obj("player bar", ui, -2.5f, 2.9f)).transform;
		st.playerHPBarIndicator = Build.Obj("hp", hp).AddComponent<BarIndicator>();
		st.playerArmorBarIndicator = Build.Obj("armor", hp).AddComponent<BarIndicator>();
		st.weaponIcon = Build.Sprite("weapon icon", hp);
		st.armorIcon = Build.Sprite("armor icon", hp);
		Transform en = (st.enemyHPBarWrapper = Build.Obj("enemy bar", ui, 2.5f, 2.9f)).transform;
		st.enemyHPBarIndicator = Build.Obj("enemy hp", en).AddComponent<BarIndicator>();
		st.enemyIcon = Build.Sprite("enemy icon", en);
		st.enemyName = Build.Text("enemy name", en);
		(st.winPanel = Build.Obj("win panel", ui)).active = false;
		(st.losePanel = Build.Obj("lose panel", ui)).active = false;
		st.generatorRestartAnimation = Anim(Build.Obj("restart animation", ui), 1);
		st.beingDamagedVFX = Build.Sprite("damaged vfx", ui).gameObject.AddComponent<BeingDamagedVFX>();
		Transform boss = Build.Obj("boss pos", null, 0, .6f).transform;
		// Only these four kinds get extra fields. Each cast holds because kind names the exact
		// class added above, and all four share the one boss position.
		switch (kind) {
		case "XangorDragonStage": ((XangorDragonStage)st).xangorDragonPos = boss; break;
		case "MathiasStage": var m = (MathiasStage)st; m.mathiasPos = boss; m.slidingBgLength = 3; break;
		case "ShadowBossStage": var sb = (ShadowBossStage)st; sb.shadowBossPos = boss; sb.shadowCover = Build.Sprite("shadow cover", null); break;
		case "SilverDragonStage": var sd = (SilverDragonStage)st; sd.silverDragonPos = boss; sd.board = Build.Obj("board").transform; sd.boardMoveRatio = .1f; break;
		}
	}
}

// The stage screen as a player reads it (nothing draws here): enemies in the holes, their HP, warnings and attacks, the player's bars, statuses, the weapon's state and power meter.
public class StageWatch : MonoBehaviour
{
	Stage st;
	string last = "", lastSkills = "";
	/// <summary>
	/// Reads the stage's non-public weaponStatus field by reflection; LateUpdate unboxes it as a
	/// float.
	/// </summary>
	System.Reflection.FieldInfo power = typeof(Stage).GetField("weaponStatus", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
	/// <summary>
	/// Remembers the last enemy seen in each point, so a new occupant is reported once.
	/// </summary>
	Enemy[] holes = new Enemy[0];

	static void Say(string s) { Driver.Print("[stage] " + s); }
	/// <summary>
	/// Gives the enemy's name plus its point, found by its index in st.enemies; an enemy not in the
	/// list gets no point.
	/// </summary>
	string Of(Enemy e) { int i = st.enemies == null ? -1 : st.enemies.IndexOf(e); return e.getName() + (i < 0 ? "" : " in pt" + i); }

	void Awake()
	{
		st = GetComponent<Stage>();
		// The events are static, so OnDestroy must remove every handler. Otherwise a destroyed
		// watcher would stay attached and keep handling later events.
		Enemy.onEnemyHPUpdate += HP; Enemy.onEnemyDead += Dead; Enemy.onEnemyAttacked += Attacked;
		Player.onPlayerStatusStart += StatusStart; Player.onPlayerStatusStop += StatusStop;
	}

	void OnDestroy()
	{
		Enemy.onEnemyHPUpdate -= HP; Enemy.onEnemyDead -= Dead; Enemy.onEnemyAttacked -= Attacked;
		Player.onPlayerStatusStart -= StatusStart; Player.onPlayerStatusStop -= StatusStop;
	}

	void HP(Enemy e, float from, float to) { Say(Of(e) + ": hp " + from + " -> " + to); }
	void Dead(Enemy e) { Say(Of(e) + " dies"); }
	void Attacked(Enemy e) { Say(Of(e) + " attacks"); }
	void StatusStart(Player p, PlayerStatus s) { Say("player " + s.GetType().Name + " starts"); }
	void StatusStop(Player p, PlayerStatus s) { Say("player " + s.GetType().Name + " stops"); }

	void LateUpdate()
	{
		if (st.enemies == null || st.player == null) return;
		// When the list changes length the array is remade empty, so every enemy present at that
		// moment is reported as rising again.
		if (holes.Length != st.enemies.Count) holes = new Enemy[st.enemies.Count];
		for (int i = 0; i < holes.Length; i++) {
			Enemy e = st.enemies[i];
			// An empty (null) point is not reported; a point whose occupant changes is.
			if (e != holes[i] && e != null) Say(e.getName() + " rises in pt" + i + " (hp " + e.hp + ")");
			holes[i] = e;
		}
		Player p = st.player;
		// HP is rounded up and armor rounded down, so 0.4 HP still reads 1. Power is floored to
		// halves: 2.7 gives floor(5.4)/2 = 2.5.
		string now = "player hp " + Mathf.Ceil(p.getCurrentHP()) + "/" + p.maxHP + " armor " + Mathf.Floor(p.getCurrentArmor()) + "/" + p.maxArmor
			+ (st.attacker != null && st.attacker.gestureRecognizer != null ? ", weapon " + (st.attacker.gestureRecognizer.isEnabled ? "on" : "off") : "")
			+ (st.attacker is MagicAttacker ? ", power " + Mathf.Floor((float)power.GetValue(st) * 2) / 2 : "");
		// The status line is printed only when it differs from the last one printed.
		if (now != last) Say(last = now);
		now = "skills";
		// Empty skill slots are skipped.
		foreach (Skill k in p.getEquipedSkills())
			if (k != null) now += " " + k.id + " x" + k.amount + (k.getRemainingCoolDown() > 0 ? " cooling" : " ready");
		if (now != lastSkills) Say(lastSkills = now);
	}
}

// Shows a hit effect emitted by the weapon's hit VFX (StandardAttackerFX sends Emit to its children).
public class HitMark : MonoBehaviour
{
	public string shown;	// printed each time the object shows (a warning mark, an enemy info panel)
	/// <summary>
	/// With shown left null, as on the hit mark inside VFX_Hit, enabling prints nothing and only
	/// Emit prints.
	/// </summary>
	void OnEnable() { if (shown != null) Driver.Print("[stage] " + shown); }
	void Emit(AttackHitEnemyArg arg) { Driver.Print("[fx] hit " + arg.enemy.getName() + " for " + arg.netDamage); }
}
