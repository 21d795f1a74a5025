/*
 * Drives the title scene through scripted taps and checks what the saves, the global status and
 * the scene changes show afterwards. Each test begins with Play.Start and keeps the data folder it
 * returns, so a later Play.Start with that folder acts as a restart over the same stored saves.
 * NewGame fills the first slot, and later tests build on it. TapHandlers counts a button's
 * handlers on the shared tap recognizer to see whether it has been registered or released.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

// J2–J5: title screen and save slots, new game, saves and their upgrade, settings; played through the start.
public class TitleTests
{
	/// <summary>
	/// The title needs its own waits and a tap before any button can be reached, so every script
	/// that starts at the title begins with this.
	/// </summary>
	const string Title = "wait 3; tap tap to start; wait 1";

	static SaveLoadScene TitleScene { get { return GameObject.Find("SaveLoadScene").GetComponent<SaveLoadScene>(); } }

	static bool Shown(string name) { return GameObject.Find(name) != null; }

	/// <summary>
	/// Delegates whose target is the button itself, so 1 means the button is registered and 0 means
	/// it has been released.
	/// </summary>
	static int TapHandlers(HTOButton b) { return DefaultUIGestureRecognizer.sharedInstance.onTouchTapped.GetInvocationList().Count(d => d.Target == (object)b); }

	// a new game in the first slot, through start and careerSelection (no saves yet: start opens it directly)
	static string NewGame(CareerIndex career = CareerIndex.Hammer)
	{
		// With no data folder given, the run starts with no saves, so start opens career selection
		// directly and the career tap creates the player in slot 0.
		string data = Play.Start("SaveLoadScene");
		Play.Do(Title + "; tap start; wait 1; tap " + career + "; wait 3");
		return data;
	}

	[Fact]
	public void TitleShowsTheSlotsAndAFilledSlotOrContinueResumesIt()
	{
		string data = NewGame();
		Assert.Equal("GardenTutorialStage", Play.Scene);
		// Cash is saved through GlobalStatus rather than the player, so the gp line on the title
		// is expected to show it after the restart.
		GlobalStatus.sharedInstance.cash = 120;
		GlobalStatus.Save();

		Play.Start("SaveLoadScene", false, data);
		Play.Do(Title);
		Assert.True(Shown("continue") && Shown("setting") && Shown("get gp"));
		Play.Expect("[text] gp: 120");
		Play.Do("tap start; wait 1");
		Play.Expect("[text] lv: 1");
		Play.Expect("[text] zone: Royal Garden");
		// Only slot 0 was filled, so its empty marker is off and the marker is on for slots 1 and
		// 2.
		Assert.Equal(new[] { false, true, true }, TitleScene.saveRecordDialogs.Select(r => r.noSave.active));
		Play.Do("tap srd0; wait 3");
		Assert.Equal("GardenTutorialStage", Play.Scene);

		Play.Start("SaveLoadScene", false, data);
		Play.Do(Title + "; tap continue; wait 3");
		Assert.Equal("GardenTutorialStage", Play.Scene);
		Assert.Equal(CareerIndex.Hammer, SharedData.currentPlayer.career);
	}

	[Fact]
	public void DeleteAsksAndOnlyYesClearsTheSlotSettingAndGetGPOpenTheirPanels()
	{
		string data = NewGame();
		Play.Start("SaveLoadScene", false, data);
		Play.Do(Title + "; tap start; wait 1; tap del0; wait 1");
		Play.Expect("[text] message: Are you sure to delete?");
		Play.Do("tap dialog no button; wait 1");
		// Choosing no must leave the record in place. Only the second delete, answered yes,
		// removes it.
		Assert.True(SharedData.isSaveRecordExist(0));
		Play.Do("tap del0; wait 1; tap dialog yes button; wait 1");
		Assert.False(SharedData.isSaveRecordExist(0));
		Assert.True(TitleScene.saveRecordDialogs[0].noSave.active);
		// With the only save gone, the latest index drops back to -1, which hides continue.
		Assert.Equal(-1, GlobalStatus.sharedInstance.latestSaveIndex);
		Assert.False(TitleScene.continueButton.gameObject.active);

		Play.Do("tap back; wait 1; tap setting; wait 1");
		Assert.True(Shown("setting panel"));
		Play.Do("tap dialog yes button; wait 1; tap get gp; wait 1");
		Assert.True(Shown("GetGPPanel"));
		// While the get gp panel is open, start stays disabled.
		Assert.False(TitleScene.startButton.enabled);
	}

	// SaveLoadScene.loadSave (a player who has not passed the first level goes to it: the first slot's test): one who
	// has not done the inventory tutorial to CharacterStatus, the others to their zone's level map
	[Fact]
	public void ASlotOpensTheSceneItsProgressCallsFor()
	{
		string data = Play.Start("SaveLoadScene");
		// Slots 1 and 2 get a player who has passed the first level. Slot 1 has not done the
		// inventory tutorial, so it is expected in CharacterStatus, and slot 2 has done it, so it
		// is expected on the zone map.
		for (int i = 1; i < 3; i++) {
			var p = new Player(CareerIndex.Hammer);
			p.getLevelStatusList(0)[0].isPassed = true;
			p.isInventoryTutorialCompleted = i > 1;
			SharedData.newPlayer(p, i);
		}
		// Indexed by slot. Entry 0 is never read because the loop starts at 1.
		string[] scenes = { null, "CharacterStatus", "LevelMap_" + SharedData.zoneSettings[0].prefix };
		for (int i = 1; i < 3; i++) {
			Play.Start("SaveLoadScene", false, data);
			Play.Do(Title + "; tap start; wait 1; tap srd" + i + "; wait 3");
			Assert.Equal(scenes[i], Play.Scene);
			Assert.Equal(i, GlobalStatus.sharedInstance.latestSaveIndex);
		}
	}

	[Fact]
	public void ALockedCareerIsRefusedAndSavesNothingUntilUnlocked()
	{
		string data = Play.Start("SaveLoadScene");
		// A locked career only shows a message and leaves the scene, slot 0 and the latest index
		// as they were.
		Play.Do(Title + "; tap start; wait 1; tap Sword; wait 1");
		Play.Expect("[text] message: Sir Wilhelm is locked.");
		Assert.Equal("careerSelection", Play.Scene);
		Assert.False(SharedData.isSaveRecordExist(0));
		Assert.Equal(-1, GlobalStatus.sharedInstance.latestSaveIndex);

		// Locks are indexed by the career's position in Player.careerIndexes, not by the enum
		// value.
		GlobalStatus.sharedInstance.careerLocks[Player.careerIndexes.IndexOf(CareerIndex.Sword)] = false;
		GlobalStatus.Save();
		Play.Start("SaveLoadScene", false, data);
		Play.Do(Title + "; tap start; wait 1; tap Sword; wait 3");
		Assert.Equal("GardenTutorialStage", Play.Scene);
		Assert.Equal(CareerIndex.Sword, SharedData.loadPlayer(0).career);
	}

	[Fact]
	public void PlayerAndGlobalStatusSurviveARestart()
	{
		string data = NewGame(CareerIndex.Hammer);
		Player p = SharedData.currentPlayer;
		p.money = 4321;
		p.inBagGameUnitLists[0].Add(new GameUnit { gameUnitDefIndex = 3 });
		p.availableSkills[1].amount = 7;
		// 42 is what the test expects to be left after the 58 used here have been saved and loaded
		// again.
		p.energyGenerator.useEnergy(58);
		// Passing the first level and completing the tutorial send continue to the zone map
		// instead of the garden stage.
		p.getLevelStatusList(0)[0].isPassed = true;
		p.isInventoryTutorialCompleted = true;
		SharedData.savePlayer(p);
		GlobalStatus.sharedInstance.cash = 55;
		GlobalStatus.sharedInstance.setMusicEnabled(false);
		GlobalStatus.sharedInstance.setSFXEnabled(false);
		GlobalStatus.Save();

		Play.Start("SaveLoadScene", false, data);
		Assert.Equal(55, GlobalStatus.sharedInstance.cash);
		Assert.False(GlobalStatus.sharedInstance.isMusicEnabled || GlobalStatus.sharedInstance.isSFXEnabled);
		// Utility's flags must follow the saved settings as soon as the scene starts, before any
		// tap.
		Assert.False(Utility.isMusicEnabled || Utility.isSFXEnabled);
		Play.Do(Title + "; tap continue; wait 3");
		Assert.Equal("LevelMap_" + SharedData.zoneSettings[0].prefix, Play.Scene);
		p = SharedData.currentPlayer;
		Assert.Equal(4321, p.money);
		Assert.Equal(3, p.inBagGameUnitLists[0].Last().gameUnitDefIndex);
		Assert.Equal(7, p.availableSkills[1].amount);
		Assert.Equal(42, p.energyGenerator.getEnergy());
		Assert.True(p.getLevelStatusList(0)[0].isPassed);
	}

	// written as the first build did: the version-0 shape under its key, marked version 0
	[Fact]
	public void AVersion0PlayerIsUpgradedOnLoad()
	{
		string data = Play.Start("SaveLoadScene");
		var now = new StringWriter();
		new XmlSerializer(typeof(Player)).Serialize(now, new Player(CareerIndex.Sword) { money = 900, level = 2 });
		// The XML round trip keeps only the fields the version-0 shape shares with the current
		// Player, much like a save written by the first build.
		var old = (SaveVersion0.Player)new XmlSerializer(typeof(SaveVersion0.Player)).Deserialize(new StringReader(now.ToString()));
		EncryptedData.SaveObject("player1", old);
		// Marking the key as version 0 makes the loader upgrade the record. After loading, the
		// check below expects the mark to be 1.
		SaveController.SetInt(SaveVersionController.versionKey("player1"), 0);

		Play.Start("SaveLoadScene", false, data);
		Play.Do(Title + "; tap start; wait 1");
		Play.Expect("[text] lv: 3");
		Player p = SharedData.loadPlayer(1);
		// Sword was written, yet Hammer is expected with Hammer's skills, 5 and 0 for the first
		// two, and full energy. This is what the upgrade makes of a version-0 record, while money
		// carries over unchanged.
		Assert.Equal(CareerIndex.Hammer, p.career);
		Assert.Equal(900, p.money);
		Assert.Equal(SkillConstant.sharedInstance.getSkillsForCareer(CareerIndex.Hammer).Select(s => s.id), p.availableSkills.Select(s => s.id));
		Assert.Equal(new[] { 5, 0 }, p.availableSkills.Take(2).Select(s => s.amount));
		Assert.Equal(EnergyGenerator.energyMax, p.energyGenerator.getEnergy());
		Assert.Equal(1, SaveController.GetInt(SaveVersionController.versionKey("player1")));
	}

	[Fact]
	public void SettingsSwitchSoundAndAreKeptLinksGoOutAndClearCacheOnlyInADebugBuild()
	{
		string data = Play.Start("SaveLoadScene");
		Play.Do(Title + "; tap setting; wait 1");
		// In the run that passes false, the clear cache button is absent.
		Assert.False(Shown("clear cache"));
		var panel = GameObject.Find("setting panel").GetComponent<SettingPanel>();
		Assert.Equal(1, TapHandlers(panel.privacyPolicy));
		Play.Do("tap music off; tap sfx off; wait 1");
		Assert.True(panel.musicOn.enabled && panel.sfxOn.enabled);
		Assert.False(panel.musicOff.enabled || panel.sfxOff.enabled);
		Assert.False(Utility.isMusicEnabled || Utility.isSFXEnabled);
		Play.Do("tap PrivcayPolicy; tap Customer Service; tap dialog yes button; wait 1");
		Play.Expect("[url] http://www.gamestudio.example/privacy.html");
		Play.Expect("[muneris] ShowCustomerSupport");
		// After these taps the privacy button no longer holds a tap handler.
		Assert.Equal(0, TapHandlers(panel.privacyPolicy));

		// This run passes true and reuses the folder. The sound settings switched off in the first
		// run must still be off here.
		Play.Start("SaveLoadScene", true, data);
		Assert.False(GlobalStatus.sharedInstance.isMusicEnabled || GlobalStatus.sharedInstance.isSFXEnabled);
		// A Cache folder is created so the test can check that clear cache removes it.
		Directory.CreateDirectory(Path.Combine(data, "Cache"));
		Play.Do(Title + "; tap setting; wait 1");
		panel = GameObject.Find("setting panel").GetComponent<SettingPanel>();
		Assert.False(panel.musicOff.enabled);
		Play.Do("tap music on; tap clear cache; wait 1");
		Assert.True(Utility.isMusicEnabled && GlobalStatus.sharedInstance.isMusicEnabled);
		Play.Expect("Clear WWW Cache");
		Play.Expect("Clear DLC");
		Assert.False(Directory.Exists(Path.Combine(data, "Cache")));
	}
}
