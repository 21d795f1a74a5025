/*
 * Save-data schema for version 1: nested classes mirror the stored shapes, typeMap maps runtime
 * types to them, and upgradeFromPrevVersion turns a version 0 Player into this layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaveVersion1 : SaveVersion
{
	
	/// <summary>
	/// Values are powers of two, so careers can be combined and tested bitwise.
	/// </summary>
	[Flags]
	public enum CareerIndex {
		None = 0,
		Hammer = 1,
		Magic = 2,
		Sword = 4
	};

	public class GameUnit
	{
		public int gameUnitDefIndex = -1;
	}
	
	public class LevelStatus
	{
		/// <summary>
		/// Default grade, meaning no grade has been recorded yet.
		/// </summary>
		public const int NO_GRADE = 10000;
		public bool isPassed;
		public int bestGameDuration;
		public int grade = NO_GRADE;
		public int winCount;
		public int loseCount;
	}
	
	public class ZoneStatus
	{
		public bool isStoryPlayed;
		public bool isPassed;
		
		public List<LevelStatus> levelStatusList;
	}
	
	public class Skill
	{
		public string id;
		public int amount;
	}
	
	public class EnergyGenerator
	{
		public const int energyMax = 100;
		public int _energy;
		public long _lastGeneratingTime;
	}
	
	public class Player
	{
		public const int defaultSkillCount = 5;
		
		public CareerIndex career;
		public int level;
		public int exp;
		public int latestZoneIndex;
		public List<int> latestLevelIndexes;
		public int money;
		public EnergyGenerator energyGenerator;
		public bool isInventoryTutorialCompleted;
		public List<bool> moneyReached;
	 	public List<List<GameUnit>> inBagGameUnitLists = new List<List<GameUnit>>();
		public List<GameUnit> equipedGameUnits = new List<GameUnit>();
		public List<ZoneStatus> zoneStatusList = new List<ZoneStatus>();
		public List<Skill> availableSkills = new List<Skill>();
		public List<int> equipedSkillIndexes = new List<int>();
	}
	
	public SaveVersion1()
	{
	}
	
	public override Dictionary<Type, Type> typeMap {
		get {
			return SaveVersion1_TypeMap.typeMap;
		}
	}
	
	public override object upgradeFromPrevVersion (Type type, object oldObject, object newObject)
	{
		object result = null;
		// Dispatch is by simple type name, so only types named Player get the custom upgrade.
		switch (type.Name) {
		case "Player":
			result = upgradePlayerFromPrevVersion ((SaveVersion0.Player)oldObject, (SaveVersion1.Player)newObject);
			break;
		}
		// A null result, which includes every other type, falls back to the base upgrade.
		return result != null ? result : base.upgradeFromPrevVersion (type, oldObject, newObject);
	}
	
	protected SaveVersion1.Player upgradePlayerFromPrevVersion (SaveVersion0.Player oldObject, SaveVersion1.Player newObject)
	{
		Debug.Log ("SaveVersion1.upgradePlayerFromPrevVersion");
		
		// newObject is null when the stored data could not be read in the version 1 layout, so a
		// fresh Player is started.
		if (newObject == null)
			newObject = new SaveVersion1.Player ();
		// Every upgraded player becomes Hammer and gets skills for that state and a full energy
		// store of 100.
		newObject.career = CareerIndex.Hammer;
		newObject.availableSkills = SaveVersion1_TypeMap.getAvailableSkills (newObject);
		newObject.energyGenerator = new EnergyGenerator(){_energy = EnergyGenerator.energyMax};
		return newObject;
	}
}
