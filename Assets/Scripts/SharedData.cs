/*
 * Static hub for the session: it holds three save slots whose players load lazily through
 * SaveVersionController and tracks the selected slot, zone and level. It also caches character,
 * zone and per-zone level settings, read with PropertyComponentLoader on first access.
 * currentPlayer is the entry point most members use, and the zone and level setters write the
 * selection into that player, so a player must exist before either is set. Debug builds with no
 * slot chosen get a built-in test player instead of a saved one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SharedData
{
	public const int saveRecordCount = 3;
	/// <summary>
	/// -1 means no slot is selected; valid slots run from 0 to saveRecordCount - 1.
	/// </summary>
	public static int currentSaveIndex = -1;
	
	protected static List<Player> _players;
	
	private static Player _currentPlayer;
	private static List<CharacterSetting.CharacterSettingProperty> _characterSettings;
	private static List<ZoneSetting.ZoneSettingProperty> _zoneSettings;
	protected static List<List<LevelSetting.LevelSettingProperty>> _levelSettingsList;
	
	private static int _selectedZoneIndex = -1;
	private static int _selectedLevelIndex = -1;
	
	/// <summary>
	/// Filled with saveRecordCount null entries, so every slot index is valid before any load.
	/// </summary>
	protected static List<Player> players
	{
		get {
			if (_players == null)
			{
				_players = new List<Player>();
				for (int i = 0; i < saveRecordCount; ++i) {
					_players.Add(null);
				}
			}
			return _players;
		}
	}
	
	public static int getSaveIndex(Player player)
	{
		// Returns -1 for a player that sits in no slot, such as the debug test player.
		return players.IndexOf(player);
	}
	
	public static void clearCurrentPlayer()
	{
		currentSaveIndex = -1;
		_currentPlayer = null;
	}
	
	public static Player currentPlayer
	{
		get {
			// Only debug builds with no slot selected reach this branch; the test player is built
			// once and kept until clearCurrentPlayer or testPlayer drops it.
			if (Debug.isDebugBuild && currentSaveIndex < 0) {
				if (_currentPlayer == null) {
					_currentPlayer = new Player(CareerIndex.Hammer);
					GlobalStatus.sharedInstance.cash = 10000;
					_currentPlayer.money = 10000;
					_currentPlayer.exp = 999999;
					_currentPlayer.updateLevel();
					_currentPlayer.isInventoryTutorialCompleted = true;
					_currentPlayer.latestZoneIndex = 0;
					_currentPlayer.latestLevelIndexes[0] = 12;
					// Marks levels 0 to 11 of zone 0 passed with a best time of 65 and grade 1,
					// and the blocks below do the same for zones 1 to 3, so the player needs at
					// least four zones with enough level entries.
					for (int i = 0; i <= 11; ++i) {
						_currentPlayer.zoneStatusList[0].levelStatusList[i].isPassed = true;
						_currentPlayer.zoneStatusList[0].levelStatusList[i].bestGameDuration = 65;
						_currentPlayer.zoneStatusList[0].levelStatusList[i].grade = 1;
					}
					_currentPlayer.zoneStatusList[0].isPassed = false;
					_currentPlayer.zoneStatusList[0].isStoryPlayed = true;
					
					_currentPlayer.latestLevelIndexes[1] = 19;
					for (int i = 0; i <= 18; ++i) {
						_currentPlayer.zoneStatusList[1].levelStatusList[i].isPassed = true;
						_currentPlayer.zoneStatusList[1].levelStatusList[i].bestGameDuration = 65;
						_currentPlayer.zoneStatusList[1].levelStatusList[i].grade = 1;
					}
					_currentPlayer.zoneStatusList[1].isPassed = false;
					_currentPlayer.zoneStatusList[1].isStoryPlayed = true;
					
					_currentPlayer.latestLevelIndexes[2] = 6;
					for (int i = 0; i <= 18; ++i) {
						_currentPlayer.zoneStatusList[2].levelStatusList[i].isPassed = true;
						_currentPlayer.zoneStatusList[2].levelStatusList[i].bestGameDuration = 65;
						_currentPlayer.zoneStatusList[2].levelStatusList[i].grade = 1;
					}
					_currentPlayer.zoneStatusList[2].isPassed = false;
					_currentPlayer.zoneStatusList[2].isStoryPlayed = true;
					
					_currentPlayer.latestLevelIndexes[3] = 9;
					for (int i = 0; i <= 8; ++i) {
						_currentPlayer.zoneStatusList[3].levelStatusList[i].isPassed = true;
						_currentPlayer.zoneStatusList[3].levelStatusList[i].bestGameDuration = 65;
						_currentPlayer.zoneStatusList[3].levelStatusList[i].grade = 1;
					}
					_currentPlayer.zoneStatusList[3].isPassed = false;
					_currentPlayer.zoneStatusList[3].isStoryPlayed = true;
					
					GameUnit gameUnit;
					// These IDs must exist in GameUnitConstant, because getGameUnitDef throws on
					// an unknown one.
					gameUnit = GameUnitConstant.sharedInstance.getGameUnitDef(1000010).createNewUnit();
					_currentPlayer.inBagGameUnitLists[0].Add(gameUnit);
					_currentPlayer.equipGameUnit(gameUnit);
					
					gameUnit = GameUnitConstant.sharedInstance.getGameUnitDef(1100005).createNewUnit();
					_currentPlayer.inBagGameUnitLists[1].Add(gameUnit);
					_currentPlayer.equipGameUnit(gameUnit);
					
					gameUnit = GameUnitConstant.sharedInstance.getGameUnitDef(1200003).createNewUnit();
					_currentPlayer.inBagGameUnitLists[2].Add(gameUnit);
					_currentPlayer.equipGameUnit(gameUnit, 2);
					gameUnit = GameUnitConstant.sharedInstance.getGameUnitDef(1200004).createNewUnit();
					_currentPlayer.inBagGameUnitLists[2].Add(gameUnit);
					_currentPlayer.equipGameUnit(gameUnit, 3);
					
					// Skills are found by ID, and each one gets an amount of 5 and is equipped at
					// positions 1 and 2.
					int healSkillIndex = _currentPlayer.getSkillIndexWithId("Heal0");
					_currentPlayer.availableSkills[healSkillIndex].amount = 5;
					_currentPlayer.equipSkill(_currentPlayer.availableSkills[healSkillIndex], 1);
					int iceSkillIndex = _currentPlayer.getSkillIndexWithId("Ice0");
					_currentPlayer.availableSkills[iceSkillIndex].amount = 5;
					_currentPlayer.equipSkill(_currentPlayer.availableSkills[iceSkillIndex], 2);
				}
			} else {
				// Release builds, and debug builds with a slot chosen, read from the slot cache
				// and load the slot on first access.
				if (currentSaveIndex < 0) {
					return null;
				}
				// loadPlayer returns null when the slot has no record, so the result can still be
				// null.
				if (players[currentSaveIndex] == null) {
					loadPlayer(currentSaveIndex);
				}
				_currentPlayer = players[currentSaveIndex];
			}
			return _currentPlayer;
		}
	}
	
	public static string playerSaveRecordKey(int index)
	{
		return "player"+index;
	}
	
	public static void newPlayer(Player player, int saveIndex)
	{
		// The slot is written to storage at once, replacing any earlier record under that key.
		players[saveIndex] = player;
		SaveVersionController.SaveObject<Player>(playerSaveRecordKey(saveIndex), player);
	}
	
	public static void savePlayer(Player player)
	{
		int i = getSaveIndex(player);
		// A player that sits in no slot is never saved.
		if (i < 0) {
			return;
		}
		SaveVersionController.SaveObject<Player>(playerSaveRecordKey(i), player);
	}
	
	public static bool isSaveRecordExist(int index)
	{
		// Checks the data key, not the version key that LoadObject also requires.
		return EncryptedData.HasKey(playerSaveRecordKey(index));
	}
	
	public static Player loadPlayer(int index)
	{
		if (!isSaveRecordExist(index))
		{
			return null;
		}
		else
		{
			// Cached per slot; a load that fails stores null and is tried again on the next call.
			if (players[index] == null) {
				players[index] = SaveVersionController.LoadObject<Player>(playerSaveRecordKey(index));
			}
			return players[index];
		}
	}
	
	public static void releasePlayerCache()
	{
		Debug.Log ("releasePlayerCache");
		// Drops every cached slot except the selected one, so those load again on next access.
		for (int i = 0; i < saveRecordCount; ++i) {
			if (i != currentSaveIndex) {
				players[i] = null;
			}
		}
	}
	
	public static void deletePlayer(int index)
	{
		players[index] = null;
		SaveVersionController.DeleteKey(playerSaveRecordKey(index));
	}
	
	public static void testPlayer()
	{
		// Clearing the cache makes the next debug access rebuild the test player.
		_currentPlayer = null;
	}
	
	public static CharacterSetting.CharacterSettingProperty getCharacterSetting(CareerIndex index)
	{
		// The career's position in Player.careerIndexes selects the setting, so the
		// CharacterSettings data must follow that order.
		return characterSettings[Player.careerIndexes.IndexOf(index)];
	}
	
	public static string getZoneName(int index)
	{
		return zoneSettings[index].name;
	}
	
	public static string getZoneSceneName()
	{
		// A zone prefix P gives the scene LevelMap_P.
		return "LevelMap_" + zoneSettings[selectedZoneIndex].prefix;
	}
	
	public static string getLevelSceneName()
	{
		return getCurrentLevelSettings()[selectedLevelIndex].sceneName;
	}
	
	public static string getLevelFileName()
	{
		string zonePrefix = zoneSettings[selectedZoneIndex].prefix;
		// A zone prefix P and level index 3 give Level_P_3.
		return "Level_" + zonePrefix + "_" + selectedLevelIndex;
	}
	
	public static List<CharacterSetting.CharacterSettingProperty> characterSettings
	{
		get {
			if (_characterSettings == null) {
				PropertyComponentLoader loader = new PropertyComponentLoader("CharacterSettings");
				List<PropertyComponent> list = loader.load();
				_characterSettings = new List<CharacterSetting.CharacterSettingProperty>();
				foreach (PropertyComponent d in list) {
					_characterSettings.Add(((CharacterSetting)d).property);
				}
			}
			return _characterSettings;
		}
	}
	
	public static List<ZoneSetting.ZoneSettingProperty> zoneSettings
	{
		get {
			if (_zoneSettings == null) {
				PropertyComponentLoader loader = new PropertyComponentLoader("ZoneSettings");
				List<PropertyComponent> list = loader.load();
				_zoneSettings = new List<ZoneSetting.ZoneSettingProperty>();
				foreach (PropertyComponent d in list) {
					_zoneSettings.Add(((ZoneSetting)d).property);
				}
			}
			return _zoneSettings;
		}
	}
	
	public static int zoneCount
	{
		get {
			return zoneSettings.Count;
		}
	}
	
	public static List<List<LevelSetting.LevelSettingProperty>> levelSettingsList
	{
		get {
			if (_levelSettingsList == null) {
				_levelSettingsList = new List<List<LevelSetting.LevelSettingProperty>>();
				// One list per zone in zoneSettings order, each loaded from Zone_ plus the prefix,
				// so the outer index is the zone index.
				for (int i = 0; i < zoneCount; ++i) {
					string zonePrefix = zoneSettings[i].prefix;
					PropertyComponentLoader loader = new PropertyComponentLoader("Zone_" + zonePrefix);
					List<PropertyComponent> list = loader.load();
					List<LevelSetting.LevelSettingProperty> zoneLevelSettings = new List<LevelSetting.LevelSettingProperty>();
					foreach (PropertyComponent d in list) {
						zoneLevelSettings.Add(((LevelSetting)d).property);
					}
					_levelSettingsList.Add(zoneLevelSettings);
				}
			}
			return _levelSettingsList;
		}
	}
	
	public static int selectedZoneIndex
	{
		get {
			return _selectedZoneIndex;
		}
		set {
			// Written to the player before the equality check, so it updates even when the zone is
			// unchanged; a null currentPlayer throws here.
			currentPlayer.latestZoneIndex = value;
			if (_selectedZoneIndex == value) {
				return;
			}
			
			_selectedZoneIndex = value;
		}
	}
	
	public static void updateAvailableItem()
	{
		// Rebuilds the list from scratch: first the premium units the player's career allows and
		// has not unlocked, then the items from the selected zone's shops.
		currentPlayer.availableGameUnits.Clear();
		List<GameUnitDef> gameUnitDefs = GameUnitConstant.sharedInstance.getGameUnitDefsForPlayer(currentPlayer);
		foreach (GameUnitDef gameUnitDef in gameUnitDefs) {
			if (gameUnitDef.premium && !currentPlayer.isGameUnitUnlocked(gameUnitDef)) {
				GameUnit gameUnit = new GameUnit(gameUnitDef);
				currentPlayer.availableGameUnits.Add(gameUnit);
			}
		}
		foreach (ZoneSetting.UnlockableShop unlockableShop in zoneSettings[_selectedZoneIndex].unlockableShops) {
			// A shop opens when its requiredLevel is negative or the level at that index in the
			// selected zone is passed; shop items are not filtered by career.
			bool unlocked = unlockableShop.requiredLevel < 0 || currentPlayer.getLevelStatusList(_selectedZoneIndex)[unlockableShop.requiredLevel].isPassed;
			if (!unlocked) continue;
			
			gameUnitDefs = GameUnitConstant.sharedInstance.getGameUnitDefs(unlockableShop.itemIds);
			foreach (GameUnitDef gameUnitDef in gameUnitDefs) {
				if (currentPlayer.isGameUnitUnlocked(gameUnitDef)) continue;
				
				GameUnit gameUnit = new GameUnit(gameUnitDef);
				currentPlayer.availableGameUnits.Add(gameUnit);
			}
		}
	}
	
	public static List<LevelSetting.LevelSettingProperty> getLevelSettings(int zoneIndex)
	{
		return levelSettingsList[zoneIndex];
	}
	
	public static List<LevelSetting.LevelSettingProperty> getCurrentLevelSettings()
	{
		return getLevelSettings(selectedZoneIndex);
	}
	
	public static int selectedLevelIndex
	{
		get {
			return _selectedLevelIndex;
		}
		set {
			_selectedLevelIndex = value;
			// Stored under the selected zone, so selectedZoneIndex must be set first, since -1 is
			// out of range.
			currentPlayer.latestLevelIndexes[selectedZoneIndex] = value;
		}
	}
}
