/*
 * Holds combat stats in two forms: named fields, and a float list indexed by AttributeIndex. The
 * list is used for arithmetic and lookups. It is built lazily from the hp, damage and defense
 * fields on first access and then cached.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GameAttribute
{
	public float hp;
	
	public float damage;
	
	public float defense;
	
	public float attackDOT;
	public float attackDOTDuration;
	public DOTType attackDOTType;
	
	public float beingHitDOT;
	public float beingHitDOTDuration;
	public DOTType beingHitDOTType;
	
	public float attackStunDuration;
	public float beingHitStunDuration;
	
	/// <summary>
	/// Once set, the list stays the source for entries, and later changes to the fields do not
	/// reach it.
	/// </summary>
	private List<float> _attributeEntries;
	
	public GameAttribute()
	{
		
	}
	
	public GameAttribute(List<float> attributeEntries)
	{
		this._attributeEntries = attributeEntries;
	}
	
	/// <summary>
	/// Entry positions are (int)index, so they line up only while the enum's values run 0, 1, 2… in
	/// order.
	/// </summary>
	public static AttributeIndex[] attributeIndexes = (AttributeIndex[])Enum.GetValues(typeof(AttributeIndex));
	
	/// <summary>
	/// All entries are zero. The named fields keep their defaults and are ignored, because the list
	/// already exists.
	/// </summary>
	public static GameAttribute createEmptyGameAttribute()
	{
		List<float> attributeEntries = new List<float>();
		for (int i = 0; i < attributeIndexes.Length; i++) {
			attributeEntries.Add(0);
		}
		
		return new GameAttribute(attributeEntries);
	}
	
	public List<float> getAttributeEntries()
	{
		// Each enum value needs a case below; any value other than HP, Damage or Defense throws on
		// first access.
		if(_attributeEntries == null)
		{
			
			_attributeEntries = new List<float>();
			for (int i = 0; i < attributeIndexes.Length; i++) {
				_attributeEntries.Add(0);
			}
			
			foreach(AttributeIndex index in attributeIndexes)
			{
				switch(index)
				{
				case AttributeIndex.HP:
					_attributeEntries[(int)index] = hp;
					break;
				case AttributeIndex.Damage:
					_attributeEntries[(int)index] = damage;
					break;
				case AttributeIndex.Defense:
					_attributeEntries[(int)index] = defense;
					break;
				default:
					throw new Exception("Unexpected attribute index:" + index);
				}
			}
		}
		
		return _attributeEntries;
	}
	
	/// <summary>
	/// Subtracts element-wise in place on this instance only. Example: entries {100, 10, 5} minus
	/// {0, 3, 0} become {100, 7, 5}, while the damage field stays 10.
	/// </summary>
	public void reduceAttribute(GameAttribute attribute)
	{
		for (int i = 0; i < attributeIndexes.Length; i++) {
			getAttributeEntries()[i] -= (attribute.getAttributeEntries()[i]);
		}
	}
	
	public void addAttribute(GameAttribute attribute)
	{
		for (int i = 0; i < attributeIndexes.Length; i++) {
			getAttributeEntries()[i] += (attribute.getAttributeEntries()[i]);
		}
	}
	
	public float getAttributeEntry(AttributeIndex index)
	{
		return getAttributeEntries()[(int)index];
	}
}
