/*
 * Data record for one kind of game unit, with price, level, career flags and attributes; it
 * creates GameUnit instances bound to itself.
 */
using System;
using System.Collections.Generic;

public class GameUnitDef
{
	
	public static List<GameUnitType> gameUnitTypes = new List<GameUnitType>((GameUnitType[]) Enum.GetValues(typeof(GameUnitType)));
	
	public int gameUnitID;
	
	public string name;
	
	public string description;
	
	public GameUnitType type;
	
	public int requiredLevel;
	
	public int price;
	
	public bool premium;
	
	public CareerIndex careerEnableFlag;
	
	public string iconSpriteName;
	
	public GameAttribute attribute;
	
	public PropertyComponentPointer additionalScript;
	
	public GameUnitDef ()
	{
	}
	
	public int getRequiredLevel()
	{
		// The stored level is one-based, so a requiredLevel of 5 returns 4.
		return requiredLevel-1;
	}
	
	public bool careerEnable(CareerIndex career)
	{
		// Bit test: a flag with bits 1 and 4 set accepts career 4 and rejects career 2.
		return ((int)career & (int)careerEnableFlag) > 0;
	}
	
	public GameUnit createNewUnit()
	{
		return new GameUnit(this);
	}
}
