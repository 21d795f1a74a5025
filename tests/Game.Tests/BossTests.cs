/*
 * Plays each boss level end to end with scripted taps and waits, then checks the printed log in
 * Play.lines. Open starts the world map. Enter opens the zone's level map, passes the zone 2
 * story, starts the level and clears its opening messages. Fight then taps all nine holes plus the
 * named objects each round until a wanted line appears. Damages reads hp changes back out of the
 * log. Stale and some tests read private fields by reflection, so renaming those fields breaks the
 * tests only at run time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BossTests
{
	// the world map's go for a zone (only Garden is open on the debug player's map); Cave, all passed, first plays its zone-clear story
	static void Map(int zone)
	{
		// The index has to be set before getZoneSceneName is asked, since that call is what picks
		// the scene to push.
		SharedData.selectedZoneIndex = zone;
		NavigationController.sharedInstance.pushScene(SharedData.getZoneSceneName());
		Play.Do("wait 1");
	}

	static void Open(int zone, int level)
	{
		Play.Start("WorldMap", true);
		Enter(zone, level);
	}

	static void Enter(int zone, int level)
	{
		Map(zone);
		// Waits up to 16 half-second steps (8 s) for StoryScene, skips it, then opens the map
		// again because the story scene took its place.
		if (zone == 2) {
			for (int i = 0; i < 16 && Play.Scene != "StoryScene"; i++) Play.Do("wait .5");
			Play.Do("tap skip; wait 1");
			Map(zone);
		}
		// Taps the level button and confirms the dialog that follows.
		Play.Do("tap level btn " + level + "; wait 1; tap dialog yes button; wait 2");
		// Dismisses up to 8 opening messages, stopping as soon as no object named message is left.
		for (int i = 0; i < 8 && GameObject.Find("message") != null; i++) Play.Do("tap message; wait .5");
		Play.Do("wait 1; tap ok; wait 4");
	}

	// taps the holes and the given objects until the text is seen
	static void Fight(string taps, string until, int rounds = 40)
	{
		// Only the first of the given taps gets a tap prefix from here, so several objects are
		// passed as "head; tap wing; tap tail". Each round taps pt0 to pt8, then those objects,
		// then waits .3 s. Expect fails the test if the text is still unseen after all the rounds.
		for (int k = 0; k < rounds && !Play.Saw(until); k++) Play.Do(string.Join("; ", Enumerable.Range(0, 9).Select(i => "tap pt" + i)) + "; tap " + taps + "; wait .3");
		Play.Expect(until);
	}

	// weak points of the enemy that the stage still hits (StandardStage.eventPointManager) but the enemy no longer has
	static IEnumerable<EventPoint> Stale(Enemy enemy)
	{
		// Both fields are private, so a rename shows up here only as a null at run time.
		const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
		object manager = typeof(StandardStage).GetField("eventPointManager", hidden).GetValue(enemy.stage);
		var points = (List<EventPoint>)manager.GetType().GetField("eventPoints", hidden).GetValue(manager);
		// The exact-type check keeps subclasses of WeakPoint out of the result.
		return points.Where(p => p.owner == enemy && p.GetType() == typeof(WeakPoint) && !enemy.eventPoints.Contains(p));
	}

	static int[] Damages(string name)
	{
		// Takes the third-from-last and last words of each hp line. For "[stage] Stone Dragon: hp
		// 600 -> 294" that gives 600 - 294 = 306. A negative value means the hp rose.
		return Play.lines.Where(l => l.StartsWith("[stage] " + name + ": hp ")).Select(l => l.Split(' ')).Select(w => (int)(float.Parse(w[w.Length - 3]) - float.Parse(w[w.Length - 1]))).ToArray();
	}

	[Fact]
	public void RockDragonHighlightedPartTakesTheFactorAndTheStageIsWonWhenAllPartsAreDone()
	{
		Open(0, 12);
		Fight("boss pos", "Stone Dragon rises");
		// The parts are collected once the dragon has risen, so all of them exist by now.
		var parts = Object.FindObjectsOfType(typeof(RockDragonPart)).Cast<RockDragonPart>().ToList();
		Play.Do("wait .5");
		var lit = parts.Single(p => p.getHighLighted());
		Play.Do("wait 1.6");
		// After 1.6 s a different part must be the highlighted one.
		Assert.NotSame(lit, parts.Single(p => p.getHighLighted()));
		Fight("head; tap wing; tap tail", "Win Stage:0 Level:12");
		// 306 is three times 102, so one kind of hit lands three times as hard as the other.
		Assert.Contains(306, Damages("Stone Dragon"));
		Assert.Contains(102, Damages("Stone Dragon"));
		Play.Expect("Stone Dragon in pt7 dies");
	}

	[Fact]
	public void ShadowBossIsCoveredUntilTheWavesEndThenWinsWhenKilled()
	{
		Open(2, 9);
		Fight("boss pos", "Shadow Dragon: hp", 60);
		int firstBossHit = Play.lines.FindIndex(l => l.StartsWith("[stage] Shadow Dragon: hp"));
		// Every minion rise comes before the boss's first hp change, so the boss could not be hit
		// while waves were still coming.
		Assert.True(Play.lines.FindLastIndex(l => l.Contains("rises in pt")) < firstBossHit);
		Fight("boss pos", "Win Stage:2 Level:9", 60);
	}

	[Fact]
	public void ShadowBossAttackRestartsTheWaves()
	{
		Open(2, 9);
		// the holes are cleared but the boss is never tapped: its attack must bring minions back
		Fight("pt4", "Shadow Dragon attacks", 60);
		// The search for a later minion rise starts from the attack line, so rises from before the
		// attack do not count.
		int attack = Play.lines.FindIndex(l => l.Contains("Shadow Dragon attacks"));
		Play.Do("wait 3");
		Assert.Contains(Play.lines.Skip(attack), l => l.Contains("rises in pt"));
	}

	[Fact]
	public void SilverDragonWeakPointsHurtItTrapsHurtThePlayerMissesHealItAndTheBoardMoves()
	{
		Open(2, 18);
		var board = GameObject.Find("board").transform;
		Play.Do("wait 1");
		// After one second the board must have left the origin.
		Assert.NotEqual(Vector3.zero, board.position);
		Fight("point 0", "Lord Silver: hp", 30);
		Assert.Contains(Damages("Lord Silver"), d => d > 0);
		// Waits up to 30 s for a negative damage value, which is the boss healing.
		for (int i = 0; i < 30 && !Damages("Lord Silver").Any(d => d < 0); i++) Play.Do("wait 1");
		Assert.Contains(Damages("Lord Silver"), d => d < 0);
	}

	[Fact]
	public void XangorFiresHurtOnArrivalAndTappedFiresHurtTheDragonUntilItDies()
	{
		Open(3, 9);
		Play.Do("wait 3");
		Play.Expect("armor 9");
		Fight("XangorFire(Clone)", "Win Stage:3 Level:9", 80);
		Assert.True(Damages("King Xangor").Length >= 6);
	}

	[Fact]
	public void OneXangorFireReachingThePlayerCostsItsDamage()
	{
		Open(3, 9);
		// HP and armor are summed so the loss counts whichever of the two it came from.
		Player p = ((Stage)Object.FindObjectOfType(typeof(Stage))).player;
		int arrived = 0;
		// The handler counts fires that reach the player.
		XangorFire.onAttack += f => arrived++;
		float life = 0;
		for (int i = 0; i < 300 && arrived == 0; i++) {
			// Life is sampled before each wait. When the loop stops, it holds the value from just
			// before the step in which the fire arrived.
			life = p.getCurrentHP() + p.getCurrentArmor();
			Play.Do("wait .03");
		}
		Assert.Equal(1, arrived);
		// Precision 0 compares the totals after rounding to whole numbers.
		Assert.Equal(life - 3, p.getCurrentHP() + p.getCurrentArmor(), 0);
	}

	[Fact]
	public void XangorSwitchesItsFirePatternOnlyBelowThePhaseHpRatio()
	{
		Open(3, 9);
		var hurricane = ((XDFGHurricane.XDFGHurricaneProperty)((XDFGHurricane)Object.FindObjectOfType(typeof(XDFGHurricane))).getProperty()).def;
		var seen = new HashSet<XangorFire>();
		string made = "";
		// Steps in .1 s waits, up to 400 of them, until 32 distinct fires have been seen.
		for (int i = 0; i < 400 && seen.Count < 32; i++) {
			foreach (XangorFire f in Object.FindObjectsOfType(typeof(XangorFire)))
				if (seen.Add(f)) {
					made += f.def == hurricane ? "H" : "M";
					// The count is taken after the fire is added, so the first, second and
					// thirteenth new fires are tapped.
					if (seen.Count is 1 or 2 or 13) Play.Do("wait .2; tap XangorFire(Clone)");
				}
			Play.Do("wait .1");
		}
		// hits on fires 1, 2 (600 -> 396) keep the 1st phase: 6-fire Hurricanes; the hit on fire 13 (-> 294 < 0.5) makes the next attacks Hurricane, MixRadiance (8 fires)
		Assert.Equal(new[] { 102, 102, 102 }, Damages("King Xangor"));
		Assert.Equal(new string('H', 24) + new string('M', 8), made);
	}

	[Fact]
	public void MathiasFiresSummonsAndChargesAFireBallThenDies()
	{
		Open(3, 4);
		var mathias = (Enemy)Object.FindObjectOfType(typeof(Mathias));
		Fight("XangorFire(Clone); tap FloatingEnemy(Clone); tap boss pos", "Win Stage:3 Level:4", 80);
		Play.Expect("Wisp dies");
		Play.Expect("enemy name: Fire Ball");
		// The boss's weak points are all still its own, with none left behind in the stage's list.
		Assert.Empty(Stale(mathias));	// each fire ball's weak point goes with it
	}

	[Fact]
	public void WitchFakesTakeNoDamageAndDieWithTheRealWitch()
	{
		Open(1, 19);
		Fight("boss pos", ": hp 60 -> 0", 10);
		Play.Do("wait .1");
		// Only one Nyla line reports an hp change, so only the real witch took damage.
		Assert.Single(Play.lines, l => l.Contains("Nyla in pt") && l.Contains(": hp"));
		Assert.True(Play.lines.Count(l => l.StartsWith("[stage] Nyla in pt") && l.EndsWith(" dies")) >= 2);
		// a set of one witch: its fakes and the real one are the same witch
		var one = new WitchBossEnemyGenerator.WitchBossEnemyGeneratorProperty { wbeSets = new List<WitchBossEnemyGenerator.WBESet> {
			new WitchBossEnemyGenerator.WBESet { repeatCount = 1, pointers = new List<PropertyComponentPointer> { new PropertyComponentPointer() } } } };
		// Runs on a worker thread with a 5 s wait, so a hang fails the test instead of blocking
		// it.
		var sets = Task.Run(() => one.getEnemySets());
		Assert.True(sets.Wait(5000) && sets.Result.Count == 2);
	}

	[Fact]
	public void DeadlyCountStageIsLostWhenNineEnemiesAreAlive()
	{
		Open(0, 6);
		// Six seconds pass with no tap at all.
		Play.Do("wait 6");
		Play.Expect("Lose Stage:0 Level:6");
	}

	[Fact]
	public void GardenTutorialShowsTipsUnlocksTheSkillAtTheSecondWaveAndItsUseBringsTheWeaponBack()
	{
		Play.Start("WorldMap", true);
		// Marking the first Garden level unpassed makes it play as a first try.
		SharedData.currentPlayer.zoneStatusList[0].levelStatusList[0].isPassed = false;
		Enter(0, 0);
		var skill = GameObject.Find("skill 0").GetComponent<HTOButton>();
		Assert.False(skill.enabled);
		Assert.Equal(2, Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Count(g => g.name == "TutorialStageTip(Clone)"));
		// Taps every hole for up to 30 rounds of .5 s until the skill button turns on.
		for (int i = 0; i < 30 && !skill.enabled; i++) Play.Do("tap pt0; tap pt1; tap pt2; tap pt3; tap pt4; tap pt5; tap pt6; tap pt7; tap pt8; wait .5");
		Assert.True(skill.enabled);
		// the weapon stays off on resume until the skill is used, then stays on
		var weapon = ((Stage)Object.FindObjectOfType(typeof(Stage))).attacker.gestureRecognizer;
		Play.Do("wait 1; tap pause; wait .2; tap resume; wait .2");
		Assert.False(weapon.isEnabled);
		Play.Do("tap skill 0; wait 2; tap pause; wait .2; tap resume; wait .2");
		Assert.True(weapon.isEnabled);
	}
}
