/*
 * Plays battle stages from the garden level map. Continue saves a player of the chosen career who
 * has passed level 0 and the inventory tutorial, then continues from the title. Open taps a level
 * and confirms its dialog, and Intro taps through the first-play messages and the enemy panel.
 * Rising polls the stage until an enemy with hp appears, so input can be aimed at its screen
 * position. Armor, damage over time and grading are also checked directly on Player and
 * LevelStatus without a stage.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// J16–J18: battle stages, the weapons, enemy kinds and status effects, played from the level map.
public class StageTests
{
	// a saved player of that career past the tutorial, continued from the title into the garden's level map
	static string Continue(CareerIndex career)
	{
		// Started once so a Player can be built; Play.Continue then starts again on a new data
		// folder of its own.
		Play.Start("SaveLoadScene");
		var p = new Player(career);
		p.zoneStatusList[0].levelStatusList[0].isPassed = true;
		p.isInventoryTutorialCompleted = true;
		return Play.Continue(p);
	}

	/// <summary>
	/// Waits for the level map, opens the level's dialog, confirms it and waits 2.5 s for the
	/// stage.
	/// </summary>
	static void Open(int level) { Play.Do("wait 1; tap level btn " + level + "; wait .3; tap dialog yes button; wait 2.5"); }

	static StandardStage Stage { get { return (StandardStage)UnityEngine.Object.FindObjectOfType(typeof(StandardStage)); } }

	/// <summary>
	/// Screen coordinates, so swipe and drag commands can be aimed at the enemy.
	/// </summary>
	static Vector3 Screen(Enemy e) { return Camera.main.WorldToScreenPoint(e.transform.position); }

	/// <summary>
	/// Polls in 0.1 s steps up to 150 times (15 s) and returns null if no living enemy appears.
	/// </summary>
	static Enemy Rising() { Enemy e = null; for (int i = 0; i < 150 && e == null; i++) { Play.Do("wait 0.1"); e = Stage.enemies.FirstOrDefault(x => x != null && x.hp > 0); } return e; }

	// intro lines a tap each, the enemy info panel, then the countdown
	static void Intro() { Play.Do("tap message bg; wait .5; tap message bg; wait .5; tap ok; wait 5"); }

	/// <summary>
	/// Hits take armor before hp, so life is counted as both together.
	/// </summary>
	static float Life(Player p) { return p.getCurrentHP() + p.getCurrentArmor(); }

	[Fact]
	public void AFirstPlayShowsTheIntroThenASwordSwipeHitsThroughEventPointsAndAMissCostsOne()
	{
		Continue(CareerIndex.Sword);
		Open(1);
		Assert.Equal("StandardStage", Play.Scene);
		Play.Expect("[text] message: More goblins are coming up");
		Intro();
		Play.Expect("[stage] enemy info EnemyInfo_Bonus");
		Enemy e = Rising();
		Play.Expect("rises in pt");
		Assert.IsType<SwordAttacker>(Stage.attacker);
		Vector3 s = Screen(e);
		float hp = e.hp;
		// A 300 px horizontal swipe centred on the enemy, with the same y at both ends.
		Play.Do(string.Format("swipe {0} {1} {2} {1}", s.x - 150, s.y, s.x + 150));
		Assert.True(e.hp < hp, "hp " + e.hp);
		Play.Expect("[fx] hit Goblin");
		float life = Life(Stage.player);
		// A swipe along the bottom edge hits nothing, and the miss costs one point of life.
		Play.Do("swipe 100 630 400 630");
		Assert.Equal(life - 1, Life(Stage.player), 1);
	}

	[Fact]
	public void MagicDragsDrainThePowerMeterAndHit()
	{
		Continue(CareerIndex.Magic);
		Open(1);
		Intro();
		Enemy e = Rising();
		Assert.IsType<MagicAttacker>(Stage.attacker);
		Vector3 s = Screen(e);
		// A 120 px drag across the enemy deals 2 and uses power; the meter then refills over 2 s.
		Play.Do(string.Format("drag {0} {1} {2} {1}", s.x - 60, s.y, s.x + 60));
		Play.Expect("[fx] hit Goblin for 2");
		Play.Expect("power 2");
		Play.Do("wait 2");
		Play.Expect("power 3");
	}

	[Fact]
	public void AClearedLevelIsGradedRewardedSavedAndItsReplaySkipsTheIntro()
	{
		string data = Continue(CareerIndex.Hammer);
		Open(1);
		Intro();
		// Up to 400 rounds of 0.2 s: tap through any message, then tap each living enemy at its
		// point until the stage reports finished.
		for (int t = 0; t < 400 && Stage != null && !Stage.getIsFinished(); t++) {
			if (GameObject.Find("message bg") != null) Play.Do("tap message bg; wait .3");
			// Bonus enemies are left alone.
			foreach (int i in Enumerable.Range(0, 9).Where(i => Stage.enemies[i] != null && Stage.enemies[i].hp > 0 && !(Stage.enemies[i] is BonusEnemy)))
				Play.Do("tap pt" + i);
			Play.Do("wait .2");
		}
		Play.Do("wait 1");
		Play.Expect("[text] message: The ground shakes");
		Play.Expect("[text] message: The goblins are gone");
		Play.Do("tap message bg");
		EndStagePanel end = null;
		// Polls up to 6 s for the end panel.
		for (int i = 0; i < 60 && end == null; i++) { Play.Do("wait .1"); end = (EndStagePanel)UnityEngine.Object.FindObjectOfType(typeof(EndStagePanel)); }
		Play.Do("wait .2; tap inventory; wait 4");	// a tap during the exp bar skips it to the end
		Play.Expect("[text] grade name:");
		Player p = Stage.player;
		Assert.False(end.levelUp.gameObject.active);
		// The shadow covers the unfilled part of the exp bar: for example, exp 9 of 30 gives a
		// scale x of 0.7.
		Assert.Equal(1 - (float)p.exp / p.expRequirement, end.expBarShadow.scale.x, 3);
		LevelStatus st = p.zoneStatusList[0].levelStatusList[1];
		Assert.True(st.isPassed);
		Assert.Equal(LevelStatus.getGrade(st.bestGameDuration, 60), st.grade);
		// The grade comes from the best time against 60 s, and exp is that grade's portion of 30,
		// rounded.
		Assert.Equal(Mathf.RoundToInt(LevelStatus.gradeAwardPortion[st.grade] * 30), p.exp);
		Play.Start("SaveLoadScene", false, data);
		Player back = SharedData.loadPlayer(0);
		Assert.True(back.zoneStatusList[0].levelStatusList[1].isPassed);
		Assert.Equal(p.money, back.money);
		// Money is the starting 100 plus the 35 reward, and it was saved.
		Assert.Equal(100 + 35, back.money);

		Play.Do("wait 3; tap tap to start; wait 1; tap continue; wait 1.5");
		Open(1);
		Play.Do("wait 3");
		// On a replay the intro messages and the enemy info panel are skipped, and enemies rise at
		// once.
		Assert.False(Play.Saw("More goblins are coming up"));
		Assert.False(Play.Saw("[stage] enemy info"));
		Play.Expect("rises in pt");
	}

	[Fact]
	public void PauseResumesRetriesForEnergyAndQuitsToTheLevelMap()
	{
		// The debug build's test player goes straight to the world map.
		Play.Start("WorldMap", true);
		Play.Do("wait 2; tap go button");
		Open(1);
		Play.Do("wait 5; tap pause; wait .2");
		Assert.Equal(0, Time.timeScale);
		Play.Do("tap resume; wait .2");
		Assert.Equal(1, Time.timeScale);
		int energy = SharedData.currentPlayer.energyGenerator.getEnergy();
		Play.Do("tap pause; wait .2");
		// A retry from the pause menu after going to the background costs 5 energy and reloads the
		// stage.
		Stage.gameObject.SendMessage("OnApplicationPause", true);	// sent to the background with the menu open
		Play.Do("tap retry; wait 1");
		Assert.Equal(energy - 5, SharedData.currentPlayer.energyGenerator.getEnergy());
		Assert.Equal("StandardStage", Play.Scene);
		Play.Do("wait 5; tap pause; wait .2; tap quit; wait 2");
		Assert.Equal("LevelMap_Garden", Play.Scene);
	}

	[Fact]
	public void ArmorTakesDamageFirstAndDamageOverTimeTicksOncePerSecond()
	{
		Play.Start("SaveLoadScene");
		var p = new Player(CareerIndex.Hammer);
		// onStageStart sets the hp the checks below start from.
		p.onStageStart();
		float hp = p.getCurrentHP();
		p.setCurrentArmor(5);
		new BeingAttackedEvent(null, 8).evaluate(null, p);
		Assert.Equal(0, p.getCurrentArmor());
		// 8 damage against 5 armor: armor takes 5 and drops to 0, and the other 3 hit hp.
		Assert.Equal(hp - 3, p.getCurrentHP());
		// Poison ticks for 2 a second, 3 ticks in all: none by 0.5 s, the first by 1.1 s, the
		// other two within the next 5 s and none after.
		new BeingDOTEvent(null, 2, 3, DOTType.Poison).evaluate(null, p);
		p.timePassed(0.5f);
		Assert.Equal(hp - 3, p.getCurrentHP());
		p.timePassed(0.6f);
		Assert.Equal(hp - 5, p.getCurrentHP());
		p.timePassed(5);
		Assert.Equal(hp - 9, p.getCurrentHP());
		p.timePassed(5);
		Assert.Equal(hp - 9, p.getCurrentHP());
	}

	[Fact]
	public void GradesFollowTimeAgainstSuperDuration()
	{
		// At the super duration the grade is 0; 90 s against 60 gives 1, 100 s gives 2 and 200 s
		// gives 3.
		Assert.Equal(0, LevelStatus.getGrade(60, 60));
		Assert.Equal(1, LevelStatus.getGrade(90, 60));
		Assert.Equal(2, LevelStatus.getGrade(100, 60));
		Assert.Equal(3, LevelStatus.getGrade(200, 60));
	}

	[Fact]
	public void StunSwitchesTheWeaponOffForItsTime()
	{
		Play.Start("WorldMap", true);
		Play.Do("wait 2; tap go button");
		Open(1);
		Rising();
		// A 1.5 s stun keeps the gesture recognizer off at 1.2 s and has turned it back on by 1.8
		// s.
		Stage.receiveBeingAttackedEvent(new BeingStunEvent(null, 1.5f));
		Assert.False(Stage.attacker.gestureRecognizer.isEnabled);
		Play.Do("wait 1.2");
		Assert.False(Stage.attacker.gestureRecognizer.isEnabled);
		Play.Do("wait .6");
		Assert.True(Stage.attacker.gestureRecognizer.isEnabled);
		Play.Expect("[stage] player BeingStunEvent stops");
	}
}
