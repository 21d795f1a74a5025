/*
 * Item instance that stores only a definition index and resolves its GameUnitDef from
 * GameUnitConstant on first use, then exposes its icon sprite and attributes.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameUnit {
	public int gameUnitDefIndex = -1;
	
	private GameUnitDef def;
	
	public GameUnit() {}
	
	public GameUnit(GameUnitDef def) {
		this.def = def;
		this.gameUnitDefIndex = def.gameUnitID;
	}
	
	public GameUnitDef definition {
		get {
			// Lazy lookup; with the parameterless constructor the index stays -1 and this returns
			// null.
			if (def == null && gameUnitDefIndex >= 0) {
				def = GameUnitConstant.sharedInstance.getGameUnitDef(gameUnitDefIndex);
			}
			return def;
		}
	}
	
	public string getSpriteCollectionName()
	{
		return "SceneSpriteCollection3";
	}
	
	public string getIconSpriteName()
	{
		return definition.iconSpriteName;
	}
	
	public tk2dSprite getIconSprite()
	{
		return TK2DUtility.sharedInstance.createSprite(getSpriteCollectionName(), getIconSpriteName());
	}
	
	public void setIconSprite(tk2dSprite sprite)
	{
		TK2DUtility.sharedInstance.changeSprite(sprite, getSpriteCollectionName(), getIconSpriteName());
	}
	
	public GameAttribute getAttribute()
	{
		return definition.attribute;
	}
	
	public List<GameAttributeTypeEntry> getSignificantTypeEntries()
	{
		List<GameAttributeTypeEntry> entries = new List<GameAttributeTypeEntry>();
		List<float> attrEntries = definition.attribute.getAttributeEntries();
		// Keeps non-zero entries together with their positions: entries [0, 5, 0, 2] give (1, 5)
		// and (3, 2).
		for (int i = 0; i < attrEntries.Count; ++i) {
			if (attrEntries[i] != 0) {
				entries.Add(new GameAttributeTypeEntry(){typeIndex = i, entry = attrEntries[i]});
			}
		}
		return entries;
	}
}
