/*
 * Checks each enemy kind's rule, plus the Heal and Ice skills and losing at zero HP, by playing
 * real levels and reading enemy fields and the log. Open enters a level from the world map. Saved
 * builds a Hammer player with the earlier levels passed, continues it from the title screen,
 * starts the level and returns the save data so a later Play.Start can resume from it. Until polls
 * in .1 s of game time. Find, Hole, Life and Sprite look up state on the current stage.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// J18: each enemy kind by its rule, played from the level map with the debug player (Hammer); the skills Heal and Ice; losing at HP 0.
public class EnemyTests
{
	static void Open(int zone, int level)
	{
		Play.Start("WorldMap", true);
		SharedData.selectedZoneIndex = zone;
		NavigationController.sharedInstance.pushScene(SharedData.getZoneSceneName());
		Play.Do("wait 1; tap level btn " + level + "; wait 1; tap dialog yes button; wait 2");
	}

	/// <summary>
	/// The stage is looked up again on every call, so it follows whatever stage is loaded at the
	/// moment.
	/// </summary>
	static StandardStage Stage { get { return (StandardStage)UnityEngine.Object.FindObjectOfType(typeof(StandardStage)); } }
	static float Life() { return Stage.player.getCurrentHP() + Stage.player.getCurrentArmor(); }
	/// <summary>
	/// The hole name is the enemy's index in the stage's list, e.g. index 4 gives "pt4". An enemy
	/// missing from the list gives "pt-1".
	/// </summary>
	static string Hole(Enemy e) { return "pt" + Stage.enemies.IndexOf(e); }

	// waits (game time) until the stage shows what is asked
	static T Until<T>(Func<T> f, float max = 30) where T : class
	{
		T r = null;
		// With the default max of 30 this is about 300 waits of .1 s. A failure shows the last 40
		// log lines.
		for (float t = 0; t < max && (r = f()) == null; t += .1f) Play.Do("wait .1");
		Assert.True(r != null, "not seen in:\n" + string.Join("\n", Play.lines.TakeLast(40)));
		return r;
	}
	/// <summary>
	/// True is mapped to "" and false to null, so the generic version stops at the first true.
	/// </summary>
	static void Until(Func<bool> f, float max = 30) { Until(() => f() ? "" : null, max); }
	/// <summary>
	/// OfType also matches subclasses, which is why the Knight lookup below also checks the exact
	/// type.
	/// </summary>
	static T Find<T>(Func<T, bool> f) where T : Enemy { return Stage.enemies.OfType<T>().FirstOrDefault(e => e.hp > 0 && f(e)); }

	// a saved Hammer player who has passed every level before the one opened (a first play of it), continued from the title
	static string Saved(int zone, int level, string data = null)
	{
		data = Play.Start("SaveLoadScene", false, data);
		var p = new Player(CareerIndex.Hammer);
		for (int z = 0; z <= zone; z++)
			for (int l = 0; l < (z < zone ? p.zoneStatusList[z].levelStatusList.Count : level); l++) p.zoneStatusList[z].levelStatusList[l].isPassed = true;
		p.isInventoryTutorialCompleted = true;
		data = Play.Continue(p, data);
		SharedData.selectedZoneIndex = zone;
		NavigationController.sharedInstance.pushScene(SharedData.getZoneSceneName());
		Play.Do("wait 1; tap level btn " + level + "; wait 1; tap dialog yes button; wait 2");
		// Clears up to 8 opening messages while the message background is still there.
		for (int i = 0; i < 8 && GameObject.Find("message bg") != null; i++) Play.Do("tap message bg; wait .5");
		Play.Do("tap ok; wait 4");
		return data;
	}

	/// <summary>
	/// First throws if the enemy has no child sprite named body.
	/// </summary>
	static string Sprite(Enemy e) { return e.GetComponentsInChildren<tk2dSprite>().First(x => x.name == "body").CurrentSprite.name; }

	[Fact]
	public void KnightBlocksAndHitsBackDefenseTakesItsShareAndTotemTakesEachEyeOnceUntilAllAreHit()
	{
		Saved(1, 2);
		var t = Until(() => Find<MultiPointEnemy>(e => !e.getIsBlocking()));
		Play.Do("tap eye0");
		Assert.Equal(28, t.hp);
		// A second tap on the same eye leaves hp at 28, so each eye counts only once.
		Play.Do("tap eye0");
		Assert.Equal(28, t.hp);
		Play.Do("tap " + Hole(t) + "; wait .5");
		// The hit on the hole takes 28 down to 4, and the totem then blocks.
		Assert.Equal(4, t.hp);
		Assert.True(t.getIsBlocking());
		Play.Do("tap " + Hole(t));
		Assert.Equal(4, t.hp);
		var k = Until(() => Find<BlockingEnemy>(e => e.GetType() == typeof(BlockingEnemy) && e.getIsBlocking()));
		float life = Life();
		Play.Do("tap " + Hole(k));
		Assert.Equal(30, k.hp);
		// A blocked hit costs the player about 5 life.
		Assert.InRange(life - Life(), 4.9f, 5);
		Until(() => !k.getIsBlocking());
		life = Life();
		k.enemyProperty.attribute.defense = 5;	// defense takes its share of each hit
		Play.Do("tap " + Hole(k));
		Assert.Equal(23, k.hp);
		// Life does not drop, and may rise by up to 1.
		Assert.InRange(life - Life(), -1, 0);
		Play.Expect("[fx] hit Knight for 7");
	}

	[Fact]
	public void GuardShieldsFirstSlimeLooksByHPBatCannotBeHitInFlightAndACoinGivesMoney()
	{
		Saved(1, 5);
		var g = Until(() => Find<ShieldingEnemy>(e => true));
		Play.Do("tap skill 0");	// Zap strikes each enemy's body: the goblins die, the shielded guard takes nothing
		Until(() => Stage.attacker.gestureRecognizer.isEnabled);
		Play.Expect("Goblin in pt4: hp 20 -> 0");
		Assert.Equal(30, g.hp);
		Play.Do("tap " + Hole(g));	// while shielded a hit only wears the shield (15)
		Assert.Equal(30, g.hp);
		Play.Do("wait .1; tap " + Hole(g));	// the hit that breaks it goes through, and its attack is called off
		// With defense 5 the hit takes 7 (30 to 23), which matches the "[fx] hit Knight for 7"
		// line below.
		Assert.Equal(18, g.hp);
		Play.Do("wait 4.5");
		Assert.False(Play.Saw("Guard in " + Hole(g) + " attacks"));

		var s = Until(() => Find<HPDependingEnemy>(e => !e.isAttacking));
		Assert.Equal("body", Sprite(s));
		Play.Do("tap " + Hole(s));
		Assert.Equal("body", Sprite(s));
		Play.Do("tap " + Hole(s));
		Assert.Equal("body_hp1", Sprite(s));
		Play.Do("tap " + Hole(s));
		Assert.Equal("body_hp2", Sprite(s));

		// Waits until exactly one bat is alive and it is in flight.
		var b = Until(() => Stage.enemies.OfType<FlyingEnemy>().Count(e => e.hp > 0) == 1 ? Find<FlyingEnemy>(e => e.getIsFlying()) : null);
		float life = Life();
		Play.Do("tap FlyingEnemy(Clone)");
		Assert.Equal(15, b.hp);
		Assert.Equal(life, Life(), 0);
		Until(() => !b.getIsFlying());
		Play.Do("tap " + Hole(b));
		Assert.Equal(3, b.hp);

		int money = Stage.player.money;
		for (int i = 0; i < 80 && !Stage.enemies.Any(e => e is BonusEnemy); i++) {
			// ToList takes a copy first, because tapping may change the list.
			foreach (var e in Stage.enemies.Where(e => e != null && e.hp > 0).ToList()) Play.Do("tap " + Hole(e));
			Play.Do("wait .3");
		}
		var c = Stage.enemies.OfType<BonusEnemy>().First();
		Assert.Equal("coin", c.getName());
		Play.Do("tap " + Hole(c));
		Assert.Equal(money + 20, Stage.player.money);
	}

	[Fact]
	public void HealFromItsButtonRestoresHPAndIceSlowsTheEnemies()
	{
		Open(0, 8);
		// Waits until some damage has lowered the player's HP below the maximum.
		Until(() => Stage.player.getCurrentHP() < Stage.player.maxHP);
		Play.Expect("player BeingDOTEvent starts");
		Play.Do("tap skill 1; wait .2");
		Assert.Equal(Stage.player.maxHP, Stage.player.getCurrentHP());
		Play.Expect("Heal0 x4 cooling");
		var delay = typeof(StandardEnemy).GetField("attackDelayTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		Until(() => Stage.attacker.gestureRecognizer.isEnabled);
		Play.Do("tap skill 2");
		Until(() => Stage.attacker.gestureRecognizer.isEnabled);	// the enemies wait while a skill plays
		// Only living enemies whose private delay is at least 0 are measured.
		var shown = Stage.enemies.OfType<StandardEnemy>().Where(e => e.hp > 0 && (float)delay.GetValue(e) >= 0).ToList();
		var t0 = shown.Select(e => (float)delay.GetValue(e)).ToList();
		Play.Do("wait 1");
		Assert.NotEmpty(shown);
		// In one second each delay grows by only .25 to .35.
		for (int i = 0; i < shown.Count; i++) Assert.InRange((float)delay.GetValue(shown[i]) - t0[i], .25f, .35f);
		Play.Expect("Ice0 x4 cooling");
	}

	[Fact]
	public void WispsFloatOutsideTheHolesAndTheirAttackBurns()
	{
		Open(3, 4);
		var w = Until(() => (FloatingEnemy)UnityEngine.Object.FindObjectOfType(typeof(FloatingEnemy)));
		Assert.DoesNotContain(w, Stage.enemies);
		Until(() => Play.Saw("Wisp attacks"));
		Play.Expect("player BeingDOTEvent starts");
		float hp = Stage.player.getCurrentHP();
		Play.Do("wait 1.1");
		// The burn takes 1 HP over 1.1 s.
		Assert.Equal(hp - 1, Stage.player.getCurrentHP());
	}

	[Fact]
	public void AtHPZeroTheLevelIsLostWithItsLinesPanelsAndLoseCountKept()
	{
		string data = Saved(0, 1);
		// Taps the character up to 600 times, .1 s apart, until the stage is finished.
		for (int i = 0; i < 600 && !Stage.getIsFinished(); i++) Play.Do("tap character; wait .1");
		Assert.Equal(0, Stage.player.getCurrentHP());
		Play.Do("wait 1");
		Play.Expect("[text] message: They were too many");
		Play.Do("tap message bg; wait 1");
		Assert.True(Stage.losePanel.active);
		Play.Do("wait 3");
		Play.Expect("[text] kill: 0");
		Assert.Equal(1, Stage.player.zoneStatusList[0].levelStatusList[1].loseCount);
		Play.Do("tap exit; wait 2");	// back on the level map; the next save (energy spent on a new try) keeps the loss
		Assert.Equal("LevelMap_Garden", Play.Scene);
		Play.Do("tap level btn 1; wait 1; tap dialog yes button; wait 1");
		Play.Start("SaveLoadScene", false, data);
		// Loading slot 0 from the restored save still shows the one loss.
		Assert.Equal(1, SharedData.loadPlayer(0).zoneStatusList[0].levelStatusList[1].loseCount);
	}
}
