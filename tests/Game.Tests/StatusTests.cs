/*
 * Checks the character status scene: the inventory tutorial and its saved result, shown stats and
 * the preview a candidate item gives, buying with money or GP, equipping into tapped slots, locked
 * items and skill info. It also checks the Player buy, sell and equip rules on their own.
 * NewPlayerAtStatus makes a Hammer player through the title, marks the first garden level passed,
 * saves, and continues from the title, tapping the char button only when the tutorial is done.
 * TestPlayerAtStatus uses the debug build's test player instead. NoStatusErrors keeps only
 * recorded errors whose stack trace passes through the status classes or Player.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Character status, inventory and shop, skill info (J13-J15) and the Player rules beneath them.
public class StatusTests
{
	// a careerSelection player that has won the garden level (what the stage would save), continued from the title
	static string NewPlayerAtStatus(bool tutorialDone = false)
	{
		string data = Play.Start("SaveLoadScene");
		Play.Do("wait 3; tap tap to start; wait 1; tap start; wait 1; tap Hammer; wait 1");
		// Level 0 of zone 0 is marked passed and the player saved, then the game restarts on the
		// same folder.
		SharedData.currentPlayer.getLevelStatusList(0)[0].isPassed = true;
		SharedData.currentPlayer.isInventoryTutorialCompleted = tutorialDone;
		SharedData.savePlayer(SharedData.currentPlayer);
		Play.Start("SaveLoadScene", false, data);
		Play.Do("wait 3; tap tap to start; wait 1; tap continue; wait 3" + (tutorialDone ? "; tap char btn; wait 3" : ""));
		return data;
	}

	// the debug build's test player, through the world map and the garden level map
	static void TestPlayerAtStatus()
	{
		Play.Start("SaveLoadScene", true);
		Play.Do("wait 3; tap test; wait 2; tap go button; wait 2; tap char btn; wait 3");
	}

	static void NoStatusErrors()
	{
		string[] mine = { "CharacterStatus.", "StatusPanel.", "EquipmentPanel.", "ScrollSelectPanel.", "BuyPanel.", "MagicPanel.", "Player." };
		// An error without a stack trace is treated as empty text and so never matches.
		Assert.Empty(Driver.errors.Where(e => mine.Any(m => (e.StackTrace ?? "").Contains(m))));
	}

	static tk2dTextMesh Text(string name)
	{
		return GameObject.Find(name).GetComponent<tk2dTextMesh>();
	}

	[Fact]
	public void FirstVisitRunsTheInventoryTutorialThenSavesAndALaterVisitSkipsIt()
	{
		string data = NewPlayerAtStatus();
		Assert.Equal("CharacterStatus", Play.Scene);
		// Each tutorial step waits for its yes before the taps that carry it out.
		Play.Expect("Let's get a new weapon");
		Play.Do("tap dialog yes button; wait 1; tap tag 1; wait 1; tap manage btn 1; wait 1; tap dialog yes button; wait 1; tap dialog yes button; wait 1");
		Play.Expect("Let's buy more Thunder Spells!");
		Play.Do("tap dialog yes button; wait 1; tap type button 3; wait 1; tap manage btn 1; wait 1; tap dialog yes button; wait 1");
		Play.Expect("There are other spells");
		Play.Do("tap dialog yes button; wait 1");
		// The result is saved once the last tutorial dialog is closed.
		Player saved = SharedData.loadPlayer(0);
		Assert.True(saved.isInventoryTutorialCompleted);
		Assert.Equal("Wooden Stick", saved.equipedGameUnits[0].definition.name);
		Assert.Equal(5, saved.getEquipedSkillAt(0).amount);
		// The tutorial's purchases take money from 100 to 50.
		Assert.Equal(50, saved.money);
		Play.Do("tap back btn; wait 3");
		Assert.Equal("LevelMap_Garden", Play.Scene);

		Play.Start("SaveLoadScene", false, data);
		Play.Do("wait 3; tap tap to start; wait 1; tap continue; wait 3; tap char btn; wait 3");
		Assert.Equal("CharacterStatus", Play.Scene);
		// A later visit shows no tutorial.
		Assert.False(Play.Saw("Tutorial"));
		NoStatusErrors();
	}

	[Fact]
	public void StatusShowsThePlayerAndACandidateItemPreviewsTheChange()
	{
		TestPlayerAtStatus();
		// The debug test player's stats as shown on arrival.
		foreach (string s in new[] { "char level: 21", "exp: ---/---", "hp: 380", "money: 10000", "gp: 10000", "attack: 102", "defense: 103" })
			Play.Expect("[text] " + s);
		Play.Do("tap tag 1; wait 1");
		Play.Expect("item name: Wooden Stick");
		Assert.Equal("77", Text("attack").text);
		// The Wooden Stick as a candidate would lower attack to 77, so the preview is red.
		Assert.Equal(Color.red, Text("attack").color);
		Play.Do("tap equip weapon; wait 1; tap manage btn 1; wait 1");
		// Unequipping empties weapon slot 0 and attack drops to 72; the stick now previews 102 in
		// green.
		Assert.Null(SharedData.currentPlayer.equipedGameUnits[0]);
		Play.Expect("[text] attack: 72");
		Assert.Equal("102", Text("attack").text);
		Assert.Equal(Color.green, Text("attack").color);
		Play.Do("tap status btn; wait 1");
		// The status button shows plain stats again, in white.
		Assert.Equal("72", Text("attack").text);
		Assert.Equal(Color.white, Text("attack").color);
	}

	[Fact]
	public void ShopBuysWithMoneyOrGPAndItemsAndSkillsGoIntoTheTappedSlot()
	{
		TestPlayerAtStatus();
		Play.Do("tap tag 1; wait 1; tap type button 1; wait 1; tap scroll item 2; wait 1");
		Play.Expect("item name: Gardener Coat");
		Play.Do("tap manage btn 1; wait 1; tap dialog yes button; wait 1");
		Play.Expect("Buy for 25 GP?");
		// The coat costs 25 GP: cash goes from 10000 to 9975.
		Assert.Equal(9975, GlobalStatus.sharedInstance.cash);
		Play.Do("tap dialog yes button; wait 1");
		Play.Expect("[text] defense: 88");
		Play.Do("tap type button 2; wait 1; tap scroll item 0; wait 1; tap manage btn 1; wait 1; tap dialog yes button; wait 1; tap dialog yes button; wait 1; tap equip item 1; wait 1");
		// Lucky Charm goes into item slot 1, stored at equipedGameUnits[3], with hp 350 and 40
		// money spent.
		Play.Expect("[text] hp: 350");
		Assert.Equal("Lucky Charm", SharedData.currentPlayer.equipedGameUnits[3].definition.name);
		Assert.Equal(9960, SharedData.currentPlayer.money);

		// skills: pages of packages, unequip, equip into a tapped skill slot
		Play.Do("tap type button 3; wait 1; tap scroll arrow right; wait 1; tap scroll item 4; wait 1");
		Play.Expect("item name: Healing Potion x 5");
		Play.Do("tap scroll arrow left; wait 1; tap scroll item 0; wait 1; tap manage btn 0; wait 1");
		// Unequipping skill slot 0 stores -1.
		Assert.Equal(-1, SharedData.currentPlayer.equipedSkillIndexes[0]);
		Play.Do("tap scroll item 1; wait 1; tap manage btn 0; wait 1; tap equip skill 2; wait 1");
		// Thunder goes into the tapped skill slot 2.
		Assert.Equal("Thunder", SharedData.currentPlayer.getEquipedSkillAt(2).skillDefProperty.name);
		NoStatusErrors();
	}

	[Fact]
	public void TooLittleMoneyOffersTheGPShopAndAHigherLevelItemIsLocked()
	{
		NewPlayerAtStatus(true);
		Play.Do("tap tag 1; wait 1; tap scroll item 1; wait 1");
		Play.Expect("item name: Iron Rod");
		Play.Expect("level lock: Require lv3");
		Play.Do("tap manage btn 1; wait 1; tap dialog yes button; wait 1");
		// With 100 money the purchase leads to the GP panel, found under either name, and money is
		// unchanged.
		Assert.NotNull(GameObject.Find("GetSCGPPanel(Clone)") ?? GameObject.Find("GetSCGPPanel"));
		Assert.Equal(100, SharedData.currentPlayer.money);
		Play.Do("tap dialog yes button; wait 1");
		SharedData.currentPlayer.money = 400;
		Play.Do("tap manage btn 1; wait 1; tap dialog yes button; wait 1");
		// With 400 money the rod is bought for 300, but equip is not offered while the level lock
		// holds.
		Assert.Equal(100, SharedData.currentPlayer.money);
		Assert.DoesNotContain("Equip now?", Play.lines.Last(l => l.Contains("message:")));
		Play.Do("tap tag 0; wait 1");
		Assert.Equal("Iron Rod", Text("item name").text);
		Assert.Equal("Require lv3", Text("level lock").text);
		// In the inventory the locked rod has no manage button 1.
		Assert.Null(GameObject.Find("manage btn 1"));
		NoStatusErrors();
	}

	[Fact]
	public void TappingAnEquippedSkillSlotShowsItsInfoAlsoAfterTheShop()
	{
		TestPlayerAtStatus();
		Play.Do("tap tag 1; wait 1; tap status btn; wait 1; tap equip skill 1; wait 1");
		Play.Expect("skill name: Healing Potion");
		Play.Expect("skill description: Restores 30 HP.");
		// The info panel also shows the skill's icon frame.
		Assert.Equal("skill_heal0", GameObject.Find("skill icon").GetComponent<tk2dSprite>().CurrentSprite.name);
		NoStatusErrors();
	}

	static GameUnit Unit(int id)
	{
		// A fresh unit built from the definition with that id.
		return GameUnitConstant.sharedInstance.getGameUnitDef(id).createNewUnit();
	}

	[Fact]
	public void BuyingSellingAndEquippingFollowThePlayersRules()
	{
		Play.Start("SaveLoadScene");
		var p = new Player(CareerIndex.Hammer);
		GlobalStatus.sharedInstance.cash = 30;
		p.money = 100;
		GameUnit rod = Unit(1000002), stick = Unit(1000001), coat = Unit(1100006);
		p.availableGameUnits.AddRange(new[] { rod, stick, coat });
		p.buyGameUnit(rod);
		p.buyGameUnit(Unit(1000001));
		// Neither the rod nor a stick that is missing from availableGameUnits is bought: money
		// stays 100 and the rod stays available.
		Assert.Equal(100, p.money);
		Assert.Contains(rod, p.availableGameUnits);
		p.buyGameUnit(stick);
		p.buyGameUnit(coat);
		Assert.Equal(50, p.money);
		// The stick costs 50 money and the coat 25 GP (30 down to 5); both move into the bag, and
		// the coat leaves the available list.
		Assert.Equal(5, GlobalStatus.sharedInstance.cash);
		Assert.Contains(stick, p.getInBagGameUnits(GameUnitType.Weapon));
		Assert.Contains(coat, p.getInBagGameUnits(GameUnitType.Armor));
		Assert.DoesNotContain(coat, p.availableGameUnits);

		p.sellGameUnit(stick, 10);
		// The stick stays in the bag after the sale call.
		Assert.Contains(stick, p.getInBagGameUnits(GameUnitType.Weapon));
		p.sellGameUnit(coat, 12);
		// Selling the coat returns 12 GP (5 up to 17) and puts it back in availableGameUnits.
		Assert.Equal(17, GlobalStatus.sharedInstance.cash);
		Assert.Contains(coat, p.availableGameUnits);

		Skill zap = p.availableSkills[p.getSkillIndexWithId("Zap0")];
		var packs = zap.skillDefProperty.purchasePackageDefs;
		int amount = zap.amount;
		p.buySkill(zap, packs[1]);
		// With 50 money, package 1 is not bought.
		Assert.Equal(50, p.money);
		p.money = 90;
		p.buySkill(zap, packs[1]);
		p.buySkill(zap, packs[2]);
		Assert.Equal(0, p.money);
		Assert.Equal(7, GlobalStatus.sharedInstance.cash);
		// With 90 money, packages 1 and 2 together spend all 90 money and 10 GP and add 15 to the
		// skill's amount.
		Assert.Equal(amount + 15, zap.amount);

		float attack = p.getAttributeEntry(AttributeIndex.Damage), hp = p.getAttributeEntry(AttributeIndex.HP);
		GameUnit old = p.equipedGameUnits[0], crest = Unit(1200005);
		// Equipping a unit that is not in the bag throws.
		Assert.Throws<Exception>(() => p.equipGameUnit(rod));
		p.inBagGameUnitLists[(int)GameUnitType.Item].Add(crest);
		// An item in weapon slot 0 throws, while item slot 3 accepts it.
		Assert.Throws<Exception>(() => p.equipGameUnit(crest, 0));
		p.equipGameUnit(crest, 3);
		p.equipGameUnit(stick);
		Assert.Same(stick, p.equipedGameUnits[0]);
		if (old != null) Assert.Contains(old, p.getInBagGameUnits(GameUnitType.Weapon));
		float oldDamage = old == null ? 0 : old.getAttribute().damage;
		// The old weapon's damage comes off, and the stick and crest add 10 damage between them.
		Assert.Equal(attack - oldDamage + 5 + 5, p.getAttributeEntry(AttributeIndex.Damage));
		Assert.Equal(hp + 20, p.getAttributeEntry(AttributeIndex.HP));
		p.unequipGameUnit(crest);
		// Unequipping the crest removes its 20 hp and empties slot 3.
		Assert.Equal(hp, p.getAttributeEntry(AttributeIndex.HP));
		Assert.Null(p.equipedGameUnits[3]);
	}
}
