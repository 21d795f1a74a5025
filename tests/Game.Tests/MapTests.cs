/*
 * Drives the world map, story scene, level map, map shops and dialogs, energy refills and the GP
 * shop through taps, drags and waits. Each fact checks scene names, sprite frames, printed text
 * lines and the player's state. Map and Garden share the entry path: a debug start at
 * SaveLoadScene, an optional change to the current player, then WorldMap pushed on the navigation
 * stack, with Garden also tapping go into the first zone's level map. The setup runs before the
 * push, so the map opens on the changed player. Restarts on the same data folder then check what
 * was saved.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// J6–J12: world map, story, level map, map shops, zone clear, energy and the GP shop; played through the start.
public class MapTests
{
	// the debug build's test player, set up, then the world map as SaveLoadScene.loadSave opens it
	static Player Map(Action<Player> setup = null)
	{
		// The debug build supplies a test player as SharedData.currentPlayer after a short wait.
		Play.Start("SaveLoadScene", true);
		Play.Do("wait 0.1");
		Player p = SharedData.currentPlayer;
		if (setup != null) setup(p);
		// The map opens on the zone in selectedZoneIndex, set here to the player's latest zone.
		SharedData.selectedZoneIndex = p.latestZoneIndex;
		NavigationController.sharedInstance.pushScene("WorldMap");
		// Two seconds covers the curtain and the scene switch before any tap.
		Play.Do("wait 2");
		return p;
	}

	static Player Garden(Action<Player> setup = null)
	{
		Player p = Map(setup);
		Play.Do("tap go button; wait 2");
		return p;
	}

	/// <summary>
	/// Reads the name of the frame a tk2dSprite currently shows, which is how button states are
	/// told apart. A leading slash in path matches only from the scene root.
	/// </summary>
	static string SpriteOf(string path) { return GameObject.Find(path).GetComponent<tk2dSprite>().CurrentSprite.name; }

	/// <summary>
	/// GameObject.Find returns only active objects, so this tells a shown object from a hidden one.
	/// </summary>
	static bool Shown(string name) { return GameObject.Find(name) != null; }

	[Fact]
	public void WorldMapZoneFollowsArrowsAndDragAndGoPlaysTheStoryFirst()
	{
		// Zones 0 and 1 are passed and zone 1's story is unplayed, so entering zone 1 shows its
		// story first.
		Player p = Map(q => { q.zoneStatusList[0].isPassed = q.zoneStatusList[1].isPassed = true; q.zoneStatusList[1].isStoryPlayed = false; });
		Play.Expect("[text] zone name: Royal Garden");
		// a fast drag held still before the finger lifts does not fling on to the next zone
		foreach (var (x, phase) in new[] { (700, TouchPhase.Began), (500, TouchPhase.Moved), (300, TouchPhase.Moved), (300, TouchPhase.Stationary), (300, TouchPhase.Stationary), (300, TouchPhase.Ended) }) {
			// Each touch gets its own frame, so the map sees the two stationary frames before the
			// finger lifts.
			Driver.Touch(0, new Vector2(x, 320), phase);
			Driver.Frame();
		}
		Play.Do("wait 2");
		// The last zone name printed is still the first zone, so the held drag did not change
		// zones.
		Assert.Equal("[text] zone name: Royal Garden", Play.lines.Last(l => l.StartsWith("[text] zone name")));
		Play.Do("tap arrow right; wait 2");
		Play.Expect("[text] zone name: Whispering Forest");
		// An ordinary leftward drag moves one zone on.
		Play.Do("drag 800 320 200 320; wait 2");
		Play.Expect("[text] zone name: Crystal Cave");
		Play.Do("tap arrow right; wait 2; tap arrow left; wait 2");
		Assert.Equal("[text] zone name: Whispering Forest", Play.lines.Last(l => l.StartsWith("[text] zone name")));
		Play.Do("tap go button; wait 2");
		Assert.Equal("StoryScene", Play.Scene);
		Play.Do("tap skip; wait 2");
		Assert.Equal("LevelMap_Forest", Play.Scene);
		// Going back and entering again skips the story, now that it is marked played.
		Play.Do("tap back btn; wait 3; tap go button; wait 2");
		Assert.Equal("LevelMap_Forest", Play.Scene);
		Play.Do("tap back btn; wait 3; tap char btn; wait 2");
		Assert.Equal("CharacterStatus", Play.Scene);
		// Only lines from the first WorldMap scene onward are searched for exceptions.
		Assert.DoesNotContain(Play.lines.SkipWhile(l => l != "[scene] WorldMap"), l => l.Contains("Exception"));
		Play.Do("tap back btn; wait 3; tap back btn; wait 2");
		Assert.Equal("SaveLoadScene", Play.Scene);
	}

	[Fact]
	public void StoryShowsWrappedCaptionsAtTheirTimesAndIsMarkedPlayed()
	{
		// Only zone 0's story is reset, so go plays it before the garden.
		Player p = Map(q => q.zoneStatusList[0].isStoryPlayed = false);
		Play.Do("tap go button; wait 1");
		// The story is marked played as soon as it starts, before it ends.
		Assert.True(p.zoneStatusList[0].isStoryPlayed);
		Play.Expect("[text] story text: Kaeden arrives at Royal\r\nGarden.");
		Play.Do("wait 3");
		// Timing from the go tap: the second caption is not up at 4 s but is by 7 s.
		Assert.False(Play.Saw("Trouble is waiting"));
		Play.Do("wait 3");
		Play.Expect("[text] story text: Trouble is waiting here.");
		Play.Do("wait 6");
		// After about 13 s the story hands over to the garden's level map.
		Assert.Equal("LevelMap_Garden", Play.Scene);
		string caption = "Kaeden arrives at the Whispering Forest at dawn.";
		// Width 30 breaks before the word that would overflow: the first line is 21 characters,
		// and adding " Whispering" would make it 32.
		Assert.Equal("Kaeden arrives at the\r\nWhispering Forest at dawn.", TextUtils.WordWrap(caption, 30));
		// Line breaks already in the text are kept as they are.
		Assert.Equal("Hello\r\nWorld", TextUtils.WordWrap("Hello\r\nWorld", 30));
		// The wrap runs on a task with a 5 s wait, so the check fails rather than blocks if it
		// does not return; "Ab" at width 1 gives one character per line.
		var narrow = System.Threading.Tasks.Task.Run(() => TextUtils.WordWrap("Ab", 1));
		Assert.True(narrow.Wait(5000) && narrow.Result == "A\r\nb");
	}

	[Fact]
	public void LevelMapShowsLevelsAndConfirmSpendsEnergyAndOpensTheLevel()
	{
		// Level 3's grade is set to 0, so its button frame differs from level 2's; level 12 shows
		// yet another frame.
		Player p = Garden(q => q.zoneStatusList[0].levelStatusList[3].grade = 0);
		Assert.Equal("LevelMap_Garden", Play.Scene);
		Assert.Equal("area_map_asset_33_a", SpriteOf("/Grid/level btn 2"));
		Assert.Equal("area_map_asset_33_s", SpriteOf("/Grid/level btn 3"));
		Assert.Equal("areamap_ui_5", SpriteOf("/Grid/level btn 12"));
		Vector3 grid = GameObject.Find("Grid").transform.position;
		// The up arrow press and a leftward drag together move the grid down and left.
		Play.Do("press arrow up 1; drag 480 320 300 320");
		Assert.True(GameObject.Find("Grid").transform.position.y < grid.y && GameObject.Find("Grid").transform.position.x < grid.x);
		Play.Do("tap level btn 3; wait 1");
		// The title number is the button index plus one: button 3 is level 4.
		Play.Expect("[text] title: Royal Garden 4");
		Play.Expect("[text] message: Best Time 1:05");
		Play.Expect("[text] energy cost: 5");
		Assert.Equal("areamap_ui_4", SpriteOf("/level dialog/grade"));
		// No closes the dialog; the get gp button then opens the GP panel.
		Play.Do("tap dialog no button; wait 1; tap get gp btn; wait 1");
		Assert.True(Shown("GetSCGPPanel"));
		Play.Do("tap dialog yes button; wait 1; tap char btn; wait 2");
		Assert.Equal("CharacterStatus", Play.Scene);
		Play.Do("tap back btn; wait 3; tap level btn 12; wait 1");
		// Level 12 is unplayed, so its dialog says NEW LEVEL and shows a different grade frame.
		Play.Expect("[text] message: NEW LEVEL");
		Assert.Equal("areamap_ui_6", SpriteOf("/level dialog/grade"));
		Play.Do("tap dialog yes button; wait 1");
		// Confirming spends the 5 energy cost, and the counter shows 95.
		Play.Expect("[text] energy: 95");
		Play.Do("wait 2");
		Assert.Equal("StandardStage", Play.Scene);
		// The button number is the level index the stage receives.
		Assert.Equal(12, SharedData.selectedLevelIndex);
		NavigationController.sharedInstance.popScene();
		Play.Do("wait 2; tap back btn; wait 2");
		Assert.Equal("WorldMap", Play.Scene);
	}

	[Fact]
	public void TooLittleEnergyOffersARefillForGPAndTooLittleGPOffersTheGPShop()
	{
		// Using 97 energy leaves too little for a level that costs 5.
		Player p = Garden(q => q.energyGenerator.useEnergy(97));
		Play.Do("tap level btn 12; wait 1; tap dialog yes button; wait 1");
		Play.Expect("[text] title: Energy Required");
		Play.Expect("[text] yes text: Get More");
		Assert.Equal("LevelMap_Garden", Play.Scene);
		// Declining stays on the level map. Retrying and then accepting Get More opens the refill
		// offer priced at 10.
		Play.Do("tap dialog no button; wait 1; tap level btn 12; wait 1; tap dialog yes button; wait 1");
		Play.Do("tap dialog yes button; wait 1");
		Play.Expect("[text] message: 10");
		// Opening the panel twice must still leave exactly one onEnergyPanelFinish handler on
		// onFinish.
		Assert.Single(GetEnergyPanel.onFinish.GetInvocationList(), d => d.Method.Name == "onEnergyPanelFinish");
		Play.Do("tap dialog yes button; wait 1");
		Assert.Equal(100, p.energyGenerator.getEnergy());
		// The refill fills energy to 100 and takes 10 GP from 10000.
		Assert.Equal(9990, GlobalStatus.sharedInstance.cash);
		Play.Expect("[text] gp: 9990");
		Play.Expect("[text] energy: 100");

		p.energyGenerator.useEnergy(5);
		// 5 GP is less than the 10 a refill costs, so buying fails with a message and leads to the
		// GP panel while energy stays at 95.
		GlobalStatus.sharedInstance.cash = 5;
		Play.Do("tap get energy btn; wait 1; tap dialog yes button; wait 1");
		Play.Expect("Not enough gold piece");
		Play.Do("tap dialog yes button; wait 1");
		Assert.True(Shown("GetSCGPPanel"));
		Assert.Equal(95, p.energyGenerator.getEnergy());
		Play.Do("tap dialog yes button; wait 1");
		Assert.False(Shown("separate"));
	}

	[Fact]
	public void ALockedShopSaysHowToUnlockAndAnOpenOneOpensItsShopTab()
	{
		// Unpassing level 5 is enough to lock shop 2.
		Garden(q => q.zoneStatusList[0].levelStatusList[5].isPassed = false);
		Play.Do("tap shop 2; wait 1");
		Play.Expect("[text] message: Unlock this shop to get more accessory");
		Assert.True(Shown("separate"));
		Play.Do("tap dialog yes button; wait 1");
		Assert.False(Shown("separate"));
		Assert.Equal("LevelMap_Garden", Play.Scene);
		// An unlocked shop opens CharacterStatus on the armor list with the shop tag selected.
		Play.Do("tap shop 1; wait 2");
		Assert.Equal("CharacterStatus", Play.Scene);
		var shop = GameObject.Find("manage panel").GetComponent<ScrollSelectPanel>();
		Assert.Equal(ScrollSelectPanel.DisplayUnit.UnitType.Armor, shop.selectedUnitType);
		// tagType is non-public, so it is read by reflection.
		Assert.Equal(ScrollSelectPanel.TagType.Shop, typeof(ScrollSelectPanel).GetProperty("tagType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(shop));
	}

	[Fact]
	public void PassingTheZonesRequiredLevelClearsItOpensTheNextZoneAndPlaysTheEndStory()
	{
		// A fresh Hammer player made through the title screen; the folder is kept for the restart
		// at the end.
		string data = Play.Start("SaveLoadScene");
		Play.Do("wait 3; tap tap to start; wait 1; tap start; wait 1; tap Hammer; wait 3");
		Player p = SharedData.currentPlayer;
		// The story is marked played and the tutorial done, so neither interrupts the level map.
		p.zoneStatusList[0].isStoryPlayed = p.isInventoryTutorialCompleted = true;
		// Levels 0 to 11 passed still leave the zone uncleared, as the assertions below show.
		foreach (LevelStatus s in p.zoneStatusList[0].levelStatusList.Take(12)) s.isPassed = true;
		// Popping the current scene leads back to the garden level map.
		NavigationController.sharedInstance.popScene();
		Play.Do("wait 2");
		Assert.Equal("LevelMap_Garden", Play.Scene);
		Assert.False(p.zoneStatusList[0].isPassed);
		Assert.False(Shown("zone clear"));

		Play.Do("tap char btn; wait 2");
		// Level 12 is passed while the player is away; returning to the level map clears the zone
		// and shows the zone clear overlay.
		p.zoneStatusList[0].levelStatusList[12].isPassed = true;
		Play.Do("tap back btn; wait 2");
		Assert.True(p.zoneStatusList[0].isPassed);
		Assert.True(Shown("zone clear") && Shown("separate"));
		// About 6 s later the zone's end story plays, and skipping it lands on the next zone in
		// the world map.
		Play.Do("wait 6");
		Assert.Equal("StoryScene", Play.Scene);
		Play.Expect("[text] story text: Royal Garden is safe again.");
		Play.Do("tap skip; wait 3");
		Assert.Equal("WorldMap", Play.Scene);
		Play.Expect("[text] zone name: Whispering Forest");
		// The next zone plays its own story first.
		Play.Do("tap go button; wait 2");
		Assert.Equal("StoryScene", Play.Scene);

		// On the same data folder, the cleared zone is read back from slot 0.
		Play.Start("SaveLoadScene", false, data);
		Player saved = SharedData.loadPlayer(0);
		Assert.True(saved.zoneStatusList[0].isPassed);
	}

	[Fact]
	public void GPShopProductsAskTheStoreAndOnlyAPaidAnswerCreditsAndSaves()
	{
		Play.Start("SaveLoadScene", true);
		// The data folder is read back from Application.persistentDataPath for the restart at the
		// end.
		string data = Application.persistentDataPath;
		Play.Do("wait 0.1");
		NavigationController.sharedInstance.pushScene("WorldMap");
		Play.Do("wait 2; tap go button; wait 2; tap get gp btn; wait 1; tap gp 1; wait 1");
		// An unpaid answer credits nothing, leaves no loading overlay and keeps the other products
		// tappable.
		Play.Expect("[store] purchase 1: unpaid");
		Assert.Equal(10000, GlobalStatus.sharedInstance.cash);
		Assert.False(Shown("Loading(Clone)"));
		Assert.True(GameObject.Find("gp 2").GetComponent<HTOButton>().enabled);
		Play.Do("tap free gp; wait 1");
		Play.Expect("[muneris] HasOffers");
		// answerPaid is static, so it is reset in finally; otherwise a failing tap would leave
		// later tests getting paid answers.
		try {
			AppStore.answerPaid = true;
			Play.Do("tap gp 2; wait 1");
		} finally {
			AppStore.answerPaid = false;
		}
		Play.Expect("[store] purchase 2: paid");
		// 10000 plus the 550 of product 2 gives 10550.
		Play.Expect("[text] gp: 10550");
		Play.Do("tap dialog yes button; wait 1");
		Assert.False(Shown("gp dialog") || Shown("separate"));
		Play.Start("SaveLoadScene", false, data);
		// The credit was saved and survives the restart.
		Assert.Equal(10550, GlobalStatus.sharedInstance.cash);
	}

	[Fact]
	public void LevelsAndShopsOpenByTheirRequiredLevel()
	{
		Garden(q => {
			var levels = q.zoneStatusList[0].levelStatusList;
			// Replacing levels 2 and 6 with fresh LevelStatus entries locks level 3 and shop 1.
			levels[2] = new LevelStatus();
			levels[6] = new LevelStatus();
		});
		Assert.Equal("areamap_ui_6", SpriteOf("/Grid/level btn 3"));
		Play.Do("tap level btn 3; wait 1");
		// Tapping a locked level opens no dialog.
		Assert.False(Play.Saw("Royal Garden 4") || Shown("separate"));

		// Shops 0 to 2 by name; only shop 1 is locked.
		var shops = Enumerable.Range(0, 3).Select(i => GameObject.Find("/Grid/shop " + i).GetComponent<LevelMapShop>().isUnlocked());
		Assert.Equal(new[] { true, false, true }, shops);
	}

	[Fact]
	public void EnergyComesBackAPointPer100SecondsUpTo100AndIgnoresAClockSetBack()
	{
		// Using 10 energy shows 90.
		Player p = Garden(q => q.energyGenerator.useEnergy(10));
		Play.Expect("[text] energy: 90");
		// Moving the last generation time back 250 s earns 2 points at one per 100 s and leaves 50
		// s toward the third: 92, with 49 to 50 s left.
		p.energyGenerator._lastGeneratingTime -= 250 * TimeSpan.TicksPerSecond;
		Play.Do("wait 0.1");
		Play.Expect("[text] energy: 92");
		Assert.InRange(p.energyGenerator.timeSecondLeft(), 49, 50);
		// Moving it an hour forward puts it in the future: the backward-time event fires, energy
		// stays 92, and a full 100 s wait restarts.
		p.energyGenerator._lastGeneratingTime += 3600 * TimeSpan.TicksPerSecond;
		Play.Do("wait 0.1");
		Play.Expect("[analytics] event Backward time checked");
		Assert.Equal(92, p.energyGenerator.getEnergy());
		Assert.InRange(p.energyGenerator.timeSecondLeft(), 99, 100);
		// 100000 s back would earn far more than the 8 missing points, but energy stops at 100
		// with no time left.
		p.energyGenerator._lastGeneratingTime -= 100000 * TimeSpan.TicksPerSecond;
		Play.Do("wait 0.1");
		Play.Expect("[text] energy: 100");
		Play.Expect("[text] energy time: 0");
		// At full energy, the get energy button opens no dialog.
		Play.Do("tap get energy btn; wait 1");
		Assert.False(Shown("separate"));
	}
}
