/*
 * Describes older save layouts so stored data can be read and converted. Each SaveVersion returns
 * a map from a current type to the class shape used by that version, and may override
 * upgradeFromPrevVersion to build the converted object. The nested SaveVersion0 classes mirror
 * that layout with plain fields. SaveVersion1_TypeMap also builds a SaveVersion1 skill list from
 * the current career data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public abstract class SaveVersion {

	public abstract Dictionary<Type,Type> typeMap{ get; }

	/// <summary>
	/// The base version performs no conversion: it logs the type and version and returns null.
	/// </summary>
	public virtual object upgradeFromPrevVersion( Type type, object oldObject, object newObject ) {
		Debug.Log( "Not converting:" + type.Name + " for " + this.GetType().Name );
		return null;
	}
}

public class SaveVersion0_TypeMap {
	public static Dictionary<Type,Type> typeMap;
	/// <summary>
	/// The static constructor fills the map once, on first use of the class.
	/// </summary>
	static SaveVersion0_TypeMap() {
		typeMap = new Dictionary<Type, Type>();
		typeMap.Add( typeof( Player ),        typeof( SaveVersion0.Player ) );
	}
}
public class SaveVersion0 : SaveVersion {
	
	/// <summary>
	/// Values are powers of two so they can be combined. getAvailableSkills casts a stored career
	/// by its number, so the current CareerIndex must use the same numbers.
	/// </summary>
	[FlagsAttribute]
	public enum CareerIndex {
		None = 0,
		Hammer = 1,
		Magic = 2,
		Sword = 4,
	}

	// Data Structure when the Game is first developed.
	public class GameUnit {
		/// <summary>
		/// -1 is the default when no definition index is set.
		/// </summary>
		public int gameUnitDefIndex = -1;
	}
	public class LevelStatus {
		public const int NO_GRADE = 10000;
		public bool isPassed = false;
		public int bestGameDuration = 0;
		public int winCount = 0;
		public int loseCount = 0;
		public int grade = NO_GRADE;
		
	}
	public class ZoneStatus {
		public bool isStoryPlayed = false;
		public bool isPassed = false;
		public List<LevelStatus> levelStatusList;
	}
	public class Skill {
		public String prefix;
	}
	public class Player {
		public List<List<GameUnit>> inBagGameUnitLists = new List<List<GameUnit>>();
		public List<GameUnit> equipedGameUnits = new List<GameUnit>();
		public List<ZoneStatus> zoneStatusList = new List<ZoneStatus>();
		
		public CareerIndex career;
		public int level;
		public int exp;
		public int latestZoneIndex;
		public List<int> latestLevelIndexes;
		public int money = 0;

		public List<Skill> availableSkills = new List<Skill>();
		public List<int> equipedSkillIndexes = new List<int>();


		public bool isInventoryTutorialCompleted = false;

		public List<bool> moneyReached;
	}

	public override Dictionary<Type,Type> typeMap { get { return SaveVersion0_TypeMap.typeMap; } }
}
public class SaveVersion1_TypeMap {
	public static Dictionary<Type,Type> typeMap;
	static SaveVersion1_TypeMap() {
		typeMap = new Dictionary<Type, Type>();
		typeMap.Add( typeof( Player ),        typeof( SaveVersion1.Player ) );
	}
	/// <summary>
	/// Builds one SaveVersion1 skill per current career skill, copying only the id, and gives the
	/// first skill the default count. An empty career skill list makes skills[0] throw.
	/// </summary>
	public static List<SaveVersion1.Skill> getAvailableSkills( SaveVersion1.Player player ) {
		CareerIndex career = (CareerIndex)player.career;
		List<Skill> careerSkills = SkillConstant.sharedInstance.getSkillsForCareer( career );
		List<SaveVersion1.Skill> skills = new List<SaveVersion1.Skill>();
		foreach( var skill in careerSkills ) {
			skills.Add( new SaveVersion1.Skill{ id = skill.id } );
		}
		
		skills[0].amount = SaveVersion1.Player.defaultSkillCount;

		return skills;
	}
}
