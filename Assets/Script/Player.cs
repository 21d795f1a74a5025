/*
 * Holds one career's saved progress and inventory, plus its combat state during a stage. The
 * running gameAttribute is the current level's attribute plus every equipped unit's attribute.
 * init rebuilds it through updateAttribute, then equipGameUnit, unequipGameUnit and updateLevel
 * add or subtract single pieces so it stays in step. The career constructor builds a fresh save
 * and calls init; an instance made by the parameterless constructor needs init called before use.
 * During a stage, onStageStart refills HP and armor and drops statuses, timePassed ticks
 * cooldowns, armor regeneration and statuses, and onStageEnd drops statuses again.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class Player {
	// Use public member to allow xml file access.
	public List<List<GameUnit>> inBagGameUnitLists = new List<List<GameUnit>>();
	/// <summary>
	/// One entry per slot, aligned with slotTypes; null means the slot is empty.
	/// </summary>
	public List<GameUnit> equipedGameUnits = new List<GameUnit>();
	public List<ZoneStatus> zoneStatusList = new List<ZoneStatus>();
	public List<Skill> availableSkills = new List<Skill>();
	/// <summary>
	/// Each entry is an index into availableSkills, or -1 for an empty slot. The career constructor
	/// creates three entries.
	/// </summary>
	public List<int> equipedSkillIndexes = new List<int>();

	// After saveVersion 2, this tempory list is only used when players buy new units.
	// XmlIgnore is to prevent xml serialization from getting confused.
	[XmlIgnoreAttribute]
	public List<GameUnit> availableGameUnits = new List<GameUnit>();

	public const int slotCount = 4;
	public const int skillSlotCount = 3;
	public const int defaultSkillCount = 5;
	/// <summary>
	/// Slot 0 takes a weapon, slot 1 armor, and slots 2 and 3 items. findSlotForType returns the
	/// first match, so equipGameUnit(unit) always puts an item in slot 2.
	/// </summary>
	public static GameUnitType[] slotTypes = new GameUnitType[]{
		GameUnitType.Weapon, GameUnitType.Armor, GameUnitType.Item, GameUnitType.Item
	};

	static List<CareerIndex> _careerIndexes;
	/// <summary>
	/// Built once from Enum.GetValues, which sorts by value, and skips the lowest value. The
	/// resulting positions are the indexes used by GlobalStatus.careerLocks.
	/// </summary>
	public static List<CareerIndex> careerIndexes { get {
		if( _careerIndexes == null ) {
			CareerIndex[] values = (CareerIndex[])System.Enum.GetValues( typeof(CareerIndex) );
			_careerIndexes = new List<CareerIndex>();
			for( int i = 1 ; i < values.Length ; i++ ) {
				_careerIndexes.Add( values[i] );
			}
		}
		return _careerIndexes;
	} }

	public CareerIndex career;
	public int level;
	public int exp;
	public int latestZoneIndex;
	public List<int> latestLevelIndexes;
	public int money = 0;
	public EnergyGenerator energyGenerator = null;
	public bool isInventoryTutorialCompleted = false;

	/// <summary>
	/// Running attribute total. It is replaced wholesale by updateAttribute and adjusted piecewise
	/// elsewhere.
	/// </summary>
	GameAttribute gameAttribute = GameAttribute.createEmptyGameAttribute();
	protected List<PlayerStatus> statusList = new List<PlayerStatus>();
		
	public Player() {
		// This constructor is needed for simple XML deserializer.
	}

	public Player( CareerIndex career ) {
		this.career = career;
		// Four bag lists, indexed by (int)GameUnitType in getInBagGameUnits and equipGameUnit.
		// Each def that comes back null leaves a null unit.
		List<List<int>> emptyInBag = new List<List<int>>() { new List<int>(),new List<int>(),new List<int>(),new List<int>() };
		List<int> emptyEquiped = new List<int>(){ -1, -1, -1, -1 };

		inBagGameUnitLists = new List<List<GameUnit>>();
		for( int i = 0 ; i < emptyInBag.Count ; i++ ) {
			List<int> list = emptyInBag[i];
			List<GameUnitDef> defs = GameUnitConstant.sharedInstance.getGameUnitDefs( list );
			List<GameUnit> units = new List<GameUnit>();
			foreach( GameUnitDef def in defs ) {
				GameUnit unit = null;
				if( def != null ) {
					unit = def.createNewUnit();
				}
				units.Add( unit );
			}
			inBagGameUnitLists.Add( units );
		}

		List<GameUnitDef> slotDefs = GameUnitConstant.sharedInstance.getGameUnitDefs( emptyEquiped );
		equipedGameUnits = new List<GameUnit>();
		// Reads slotDefs by slot index, so getGameUnitDefs must return at least slotCount entries.
		for( int i = 0 ; i < slotCount ; i++ ) {
			GameUnit unit = null;
			GameUnitDef def = slotDefs[i];
			if( def != null ) {
				unit = def.createNewUnit();
			}
			equipedGameUnits.Add( unit );
		}


		zoneStatusList = new List<ZoneStatus>();
		latestLevelIndexes = new List<int>();
		// One ZoneStatus per zone, holding one LevelStatus per level setting. latestLevelIndexes
		// starts at -1 per zone.
		for( int zoneIndex = 0 ; zoneIndex < SharedData.zoneCount ; zoneIndex++ ) {
			var zoneStatus = new ZoneStatus { levelStatusList = new List<LevelStatus> () };
			for( int levelIndex = 0 ; levelIndex < SharedData.getLevelSettings( zoneIndex ).Count ; levelIndex++ ) {
				zoneStatus.levelStatusList.Add( new LevelStatus () );
			}
			zoneStatusList.Add( zoneStatus );
			latestLevelIndexes.Add( -1 );
		}
		
		
		
		availableSkills = SkillConstant.sharedInstance.getSkillsForCareer( career );
		// Requires the career's skills to include "Zap0": otherwise the index is -1 and the
		// indexer throws.
		resetDefaultConsumable();

		// The default weapon skill must be equiped by default.
		int weaponIndex = getSkillIndexWithId( "Zap0" );
		// The "Zap0" skill takes slot 0.
		equipedSkillIndexes.Add(weaponIndex);
		// default, empty an other two slots
		equipedSkillIndexes.Add( -1 );
		equipedSkillIndexes.Add( -1 );

		
		// One false flag per money threshold, so checkFlurryMoneyReach can index both lists
		// together.
		moneyReached = new List<bool>();
		for( int i = 0 ; i < flurryMoneyReaches.Count ; i++ ) {
			moneyReached.Add(false);
		}

		

		level = 0;
		exp = 0;
		money = 100;
		energyGenerator = EnergyGenerator.createEnergyGenerator();

		// Runs last because it needs level, the skill list and the generator set above.
		init();
	}

	public void resetDefaultConsumable() {
		int zapIndex = getSkillIndexWithId("Zap0");
		availableSkills[zapIndex].amount = defaultSkillCount;
	}

	public void init() {
		if( energyGenerator == null ) {
			energyGenerator = EnergyGenerator.createEnergyGenerator();
		}
		// Adds the handler with +=, so init should run once per instance; a second call would make
		// every energy change save twice.
		energyGenerator.onChange += onEnergyGeneratorChange;
		
		// Rebuilds the total at the stored level before updateLevel, which then applies any
		// level-up with an incremental swap.
		updateAttribute();
		updateLevel();

		foreach( Skill skill in availableSkills ) {
			if( skill == null ) continue;
			skill.init( this );
		}
	}

	public void onStageStart() {
		resetStageStatus();
		clearStatus();
	}
	public void timePassed( float deltaTime ) {
		updateSkillCoolDown( deltaTime );
		regenerateArmor( deltaTime );
		
		updateStatus( deltaTime );
	}
	public void onStageEnd() {
		clearStatus();
	}
	

	public CharacterSetting.CharacterSettingProperty getCharacterSetting() {
		return SharedData.getCharacterSetting( career );
	}

	//now we don't have to add up levels
	public string levelName { get { return "" + (level + 1); } }



	/// <summary>
	/// Zero at max level; otherwise the exp needed to leave the current level.
	/// </summary>
	public int expRequirement { get { return level == getCharacterSetting().getMaxLevel() ? 0 : getCharacterSetting().expRequirements[ level ]; } }

	public void updateLevel() {
		int prevlevel = level;
		int maxLevel = getCharacterSetting().getMaxLevel();
		int[] expRequirements = getCharacterSetting().expRequirements;

		// For example, with requirements [100, 200], level 0 and exp 350: subtract 100 to reach
		// level 1 with 250, then subtract 200 to reach level 2 with 50. That is the max level, so
		// exp is then cleared to 0.
		while( level < maxLevel && exp >= expRequirement ) {
			exp -= expRequirements[ level ];
			level ++;
		}
		// overflows:
		if( level == maxLevel ) {
			exp = 0;
		}

		//reset characterAttribute
		if(prevlevel != level){
			GameAttribute[] attributes = getCharacterSetting().attributes;
			// Swaps only the level part of the total. This assumes gameAttribute already contains
			// attributes[prevlevel], which init guarantees by calling updateAttribute first.
			reduceAttribute(attributes[prevlevel]);
			addAttribute(attributes[level]);
			if( onPlayerLevelChange != null ) onPlayerLevelChange(this);
		}
	}

	public List<GameUnit> getInBagGameUnits(GameUnitType type) {
		if(type == GameUnitType.None){
			// A fresh list, so adding to it changes nothing stored in the player.
			return new List<GameUnit>();
		}
		return inBagGameUnitLists[ (int)type ];
	}

	/// <summary>
	/// Matches by gameUnitID rather than by instance. It returns true if any shop, equipped or bag
	/// unit shares the definition's ID.
	/// </summary>
	public bool isGameUnitUnlocked(GameUnitDef def) {
		foreach( GameUnit unit in availableGameUnits ) {
			if( unit != null && unit.definition.gameUnitID == def.gameUnitID ) {
				return true;
			}
		}

		foreach( GameUnit unit in equipedGameUnits ) {
			if( unit != null && unit.definition.gameUnitID == def.gameUnitID ) {
				return true;
			}
		}
		foreach( GameUnitType type in GameUnitDef.gameUnitTypes ) {
			foreach( GameUnit unit in getInBagGameUnits(type) ) {
				if( unit != null && unit.definition.gameUnitID == def.gameUnitID ) {
					return true;
				}
			}
		}
		return false;
	}

	public List<LevelStatus> getLevelStatusList( int zoneIndex ) {
		return zoneStatusList[ zoneIndex ].levelStatusList;
	}

	/// <summary>
	/// Returns the first non-null skill whose id matches, or -1 if none does.
	/// </summary>
	public int getSkillIndexWithId( string id ) {
		for( int i = 0 ; i < availableSkills.Count ; i++ ) {
			if( availableSkills[i] == null ) continue;

			if( availableSkills[i].skillDefProperty.id == id ) {
				return i;
			}
		}

		return -1;
	}

	public List<Skill> getEquipedSkills() {
		List<Skill> list = new List<Skill>();
		// The result has one entry per slot, with null for empty slots.
		for( int i = 0 ; i < equipedSkillIndexes.Count ; i++ ) {
			if( equipedSkillIndexes[i] == -1 ) {
				list.Add( null );
			} else {
				list.Add( availableSkills[ equipedSkillIndexes[i] ] );
			}
		}
		return list;
	}
	public List<Skill> getInBagSkills() {
		List<Skill> list = new List<Skill>();
		for( int i = 0 ; i < availableSkills.Count ; i++ ) {
			Skill skill = availableSkills[i];
			if( !equipedSkillIndexes.Contains( i ) && skill.amount > 0 ) {
				list.Add( skill );
			}
		}
		return list;
	}
	
	public Skill getEquipedSkillAt( int index ) {
		// A negative slot entry means empty, so it returns null.
		int listIndex = equipedSkillIndexes[index];
		return listIndex < 0 ? null : availableSkills[  listIndex ];
	}
	public int getEquipedSkillIndex( Skill skill ) {
		return equipedSkillIndexes.IndexOf( availableSkills.IndexOf( skill ) );
	}

	public bool isSkillEquiped( Skill skill ) {
		int index = availableSkills.IndexOf( skill );

		return equipedSkillIndexes.Contains( index );
	}
		
	protected void onEnergyGeneratorChange() {
		// Every energy change writes the whole player save.
		SharedData.savePlayer( this );
	}

	public GameAttribute getGameAttribute() {
		return gameAttribute;
	}
	private void reduceAttribute(GameAttribute attribute) {
		gameAttribute.reduceAttribute(attribute);
	}
	private void addAttribute(GameAttribute attribute) {
		gameAttribute.addAttribute(attribute);
	}

	public float getAttributeEntry(AttributeIndex index) {
		return gameAttribute.getAttributeEntry(index);
	}

	public void equipGameUnit(GameUnit gameUnit) {
		// If the type has no slot, slotIndex is -1, and the slotTypes lookup below throws.
		int slotIndex = findSlotForType(gameUnit.definition.type);
		equipGameUnit(gameUnit, slotIndex);
	}
	public void equipGameUnit(GameUnit gameUnit, int slotIndex) {
		if( gameUnit == null ) {
			throw new System.Exception( "Game unit cannot be null" );
		}
			
		GameUnitType type = gameUnit.definition.type;
		List<GameUnit> inBagList = inBagGameUnitLists[ (int)type ];
		// Only a unit in its type's bag can be equipped; a unit already in a slot fails here.
		if( ! inBagList.Contains( gameUnit ) ) {
			throw new System.Exception( "The player doesn't own this game unit:" + gameUnit.definition.name );
		}

		// slot type doesn't match
		if( slotTypes[slotIndex] != gameUnit.definition.type ) {
			throw new System.Exception( "Game unit type mismatch: slotTypes["+slotIndex+"]="+slotTypes[slotIndex]+" gameUnit:" + gameUnit.definition.type );
		}
	
		// unequip the gameUnit originally in the slot
		if( equipedGameUnits[slotIndex] != null ) {
			// The displaced unit returns to its bag and its attribute is subtracted before the new
			// one is added, so the total never counts both.
			unequipGameUnit( equipedGameUnits[slotIndex] );
		}

		inBagList.Remove( gameUnit );
		equipedGameUnits[slotIndex] = gameUnit;
		
		addAttribute( gameUnit.getAttribute() );
	}
	public int findSlotForType(GameUnitType type) {
		for( int i = 0 ; i < slotCount ; i ++ ) {
			if( slotTypes[i] == type ) {
				return i;
			}
		}
		return -1;
	}
	public void unequipGameUnit(GameUnit gameUnit) {
		if( gameUnit == null ) {
			throw new System.Exception( "Game unit cannot be null" );
		}
		
		// Instance equality, so an equal-looking copy of an equipped unit is rejected.
		if( ! equipedGameUnits.Contains( gameUnit ) ) {
			throw new System.Exception( "The player doesn't equip this game unit:" + gameUnit.definition.name );
		}

		int equipedIndex = equipedGameUnits.IndexOf( gameUnit );
		
		equipedGameUnits[equipedIndex] = null;
		// Moves the unit back to the bag list of its own type.
		inBagGameUnitLists[ (int)gameUnit.definition.type ].Add( gameUnit );
		reduceAttribute( gameUnit.getAttribute() );
	}
	
	protected void updateAttribute() {
		// Starts from empty so nothing stale survives; the level part comes from
		// attributes[level].
		gameAttribute = GameAttribute.createEmptyGameAttribute();
		addAttribute( SharedData.getCharacterSetting( career ).attributes[ level ] );

		foreach( GameUnit unit in equipedGameUnits ) {
			if( unit == null ) {
				continue;
			}
			addAttribute( unit.getAttribute() );
		}
	}

	
	public void buyGameUnit( GameUnit gameUnit ) {
		if( ! availableGameUnits.Contains( gameUnit ) ) {
			UnityEngine.Debug.LogWarning( "Invaild gameUnit" );
			return;
		}
		// Premium units are paid with account-wide cash; others are paid with this player's money.
		if( (!gameUnit.definition.premium && money < gameUnit.definition.price) ||
			( gameUnit.definition.premium && GlobalStatus.sharedInstance.cash < gameUnit.definition.price ) ) {
			UnityEngine.Debug.LogWarning( "Not enough money or cash" );
			return;
		}
			
		if( gameUnit.definition.premium ) {
			GlobalStatus.sharedInstance.cash -= gameUnit.definition.price;
			// Cash is saved at once. Player money is not saved here; that is left to the caller.
			GlobalStatus.Save();
		} else {
			money -= gameUnit.definition.price;
		}
		
		availableGameUnits.Remove( gameUnit );
		// Moves the bought instance from the shop list into its type's bag.
		inBagGameUnitLists[ (int)gameUnit.definition.type ].Add( gameUnit );
		FlurryController.LogEvent( "Buy Item:" + gameUnit.definition.gameUnitID + " " + gameUnit.definition.name );
	}
	public void sellGameUnit( GameUnit gameUnit, int sellPrice ) {
		// Only premium units can be sold. They return to the shop list and credit sellPrice to
		// account cash.
		if( ! gameUnit.definition.premium ) {
			Debug.Log( "Cannot sell non-premium item:" + gameUnit.definition.name );
			return;
		} 
		
		List<GameUnit> list = getInBagGameUnits( gameUnit.definition.type );
		if( !list.Contains( gameUnit ) ) {
			Debug.Log( "item not found:" + gameUnit.definition.name );
			return;
		}
		
		list.Remove( gameUnit );
		availableGameUnits.Add( gameUnit );
		if( gameUnit.definition.premium ) {
			GlobalStatus.sharedInstance.cash += sellPrice;
			GlobalStatus.Save();
		}
	}

	public void buySkill( Skill skill, PurchasePackageDef ppDef ) {
		if( ! availableSkills.Contains( skill ) ) {
			UnityEngine.Debug.LogWarning( "Invaild skill" );
			return;
		}
		// Price is per unit. For example, count 3 at price 50 costs 150 and adds 3 to
		// skill.amount.
		int totalPrice = ppDef.count * ppDef.price;
		if( (!ppDef.premium && money < totalPrice) ||
			( ppDef.premium && GlobalStatus.sharedInstance.cash < totalPrice ) ) {
			UnityEngine.Debug.LogWarning( "Not enough money or cash" );
			return;
		}
			
		if( ppDef.premium ) {
			GlobalStatus.sharedInstance.cash -= totalPrice;
			GlobalStatus.Save();
		} else {
			money -= totalPrice;
		}
			
		skill.amount += ppDef.count;
		FlurryController.LogEvent( "Buy Skill:" + skill.skillDefProperty.name );
	}
	
	public void equipSkill( Skill skill, int slotIndex ) {
		int skillIndex = availableSkills.IndexOf( skill );
		// A skill not in availableSkills yields -1, which empties the slot.
		equipedSkillIndexes[slotIndex] = skillIndex;
	}
	public void unequipSkill( Skill skill ) {
		int skillIndex = availableSkills.IndexOf( skill );
		// Clears the first slot holding this skill. A known skill that is not equipped gives -1
		// here, and the indexer then throws.
		int equipedIndex = equipedSkillIndexes.IndexOf( skillIndex );
		equipedSkillIndexes[equipedIndex] = -1;
	}
	
	protected void updateSkillCoolDown( float deltaTime ) {
		for( int i = 0 ; i < availableSkills.Count ; i++ ) {
			Skill skill = availableSkills[i];
			if( skill != null ) {
				skill.reduceCoolDown( deltaTime );
			}
		}
	}
	
	public void resetStageStatus() {
		// Sets the fields directly, so no HP or armor events fire and the death guard in
		// setCurrentHP is cleared for the new stage.
		_currentHP = maxHP;
		_currentArmor = maxArmor;
	}
	protected void clearStatus() {
		foreach( var status in statusList ) {
			// Stops each status without raising onPlayerStatusStop, unlike removeStatus.
			status.stop();
		}
		statusList.Clear();
	}
	public void addStatus( PlayerStatus status ) {
		statusList.Add( status );
		if( onPlayerStatusStart != null ) {
			onPlayerStatusStart( this, status );
		}
	}
	public void removeStatus( PlayerStatus status ) {
		status.stop();
		statusList.Remove( status );
		if( onPlayerStatusStop != null ) onPlayerStatusStop( this, status );
	}

	public delegate void OnPlayerStatusStart( Player sender, PlayerStatus status );
	public delegate void OnPlayerStatusStop( Player sender, PlayerStatus status  );
	public static OnPlayerStatusStart onPlayerStatusStart;
	public static OnPlayerStatusStop onPlayerStatusStop;

	protected void updateStatus( float deltaTime ) {
		// Iterates a copy because onUpdate may add or remove statuses. The Contains check skips
		// any status removed earlier in the same tick.
		List<PlayerStatus> statusListCopy = new List<PlayerStatus>( statusList );
		foreach( var status in statusListCopy ) {
			if( statusList.Contains( status ) ) {
				status.onUpdate( deltaTime );
			}
		}
	}

	protected float _prevHP;
	protected float _currentHP;
	protected float _prevArmor;
	protected float _currentArmor;
	/// <summary>
	/// Fraction of max armor restored per unit of deltaTime. For example, max 100 and deltaTime 0.5
	/// restore 1.65.
	/// </summary>
	public static float armorRegenerationRate = 0.033f;
	public delegate void OnPlayerHPChange( Player sender );
	public delegate void OnPlayerDie( Player sender );
	public delegate void OnPlayerArmorChange( Player sender );
	public delegate void OnPlayerLevelChange( Player sender );
	public static OnPlayerHPChange onPlayerHPChange;
	public static OnPlayerArmorChange onPlayerArmorChange;
	public static OnPlayerDie onPlayerDie;
	public static OnPlayerLevelChange onPlayerLevelChange;

	public float prevHP { get { return _prevHP; } }
	
	public float maxHP { get { return getAttributeEntry( AttributeIndex.HP ); } }
	public float getCurrentHP() { return _currentHP; }
	public void setCurrentHP( float value ) {
		if( isGoingToDie() ) {
			return;
		}
		var newHP = Mathf.Clamp( value, 0, maxHP );
		if( _currentHP == newHP ) {
			return;
		}
		// prevHP holds the old value only while onPlayerHPChange runs; afterwards it equals the
		// new HP.
		_prevHP = _currentHP;
		_currentHP = newHP;
		if( onPlayerHPChange != null ) {
			onPlayerHPChange( this );
		}
		_prevHP = newHP;

		// Once HP reaches 0, the guard at the top ignores later sets, so onPlayerDie fires only
		// once per stage.
		if( isGoingToDie() && onPlayerDie != null ) {
			onPlayerDie( this );
		}
	}

	public float prevArmor { get { return _prevArmor; } }
	public float maxArmor { get { return getAttributeEntry( AttributeIndex.Defense ); } }
	public float getCurrentArmor() { return _currentArmor; }
	public void setCurrentArmor( float value ) {
		float newArmor = value;
		// Clamped to [0, maxArmor]. prevArmor follows the same pattern as prevHP.
		if( value < 0 ) {
			newArmor = 0;
		} else if( value > maxArmor ) {
			newArmor = maxArmor;
		}
		if( _currentArmor == newArmor ) {
			return;
		}
		_prevArmor = _currentArmor;
		_currentArmor = newArmor;
		if( onPlayerArmorChange != null ) {
			onPlayerArmorChange( this );
		}
		_prevArmor = newArmor;
	}
	protected void regenerateArmor( float deltaTime ) {
		// Regeneration stops once HP has reached 0.
		if( isGoingToDie() ) {
			return;
		}

		setCurrentArmor( _currentArmor + maxArmor * armorRegenerationRate * deltaTime );
	}
	
	public bool isGoingToDie() { return _currentHP <= 0; }

	public static List<int> flurryMoneyReaches = new List<int>(){
		100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000
	};
	public List<bool> moneyReached;

	public void checkFlurryMoneyReach() {
		// Thresholds ascend, so it stops at the first unreached one. With money 700, it logs 100,
		// 200 and 500 once each and stops at 1000.
		for( int i = 0 ; i < flurryMoneyReaches.Count ; i++ ) {
			if( moneyReached[i] ) continue;

			if( money >= flurryMoneyReaches[i] ) {
				FlurryController.LogEvent( "Money reach " + flurryMoneyReaches[i] );
				moneyReached[i] = true;
			} else {
				break;
			}
		}
	}
}
