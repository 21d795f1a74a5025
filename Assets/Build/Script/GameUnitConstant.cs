/*
 * Singleton catalog of game unit definitions loaded from property data. onInit indexes the
 * definitions by ID and groups them into one list per GameUnitType. Lookups go through
 * getGameUnitDef, which GameUnit.definition also uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameUnitConstant : PropertyComponent {
	private static GameUnitConstant _sharedInstance;
	
	private Dictionary<int, GameUnitDef> gameUnitDefs = new Dictionary<int, GameUnitDef>();
	private List<List<GameUnitDef>> gameUnitDefListByType = new List<List<GameUnitDef>>();
	
	public GameUnitConstant() {}
	
	private GameUnitConstantProperty property {
		get {
			return (GameUnitConstantProperty) _property;
		}
	}
	
	public override System.Type getPropertyType() {
		return typeof(GameUnitConstantProperty);
	}
	
	public static GameUnitConstant sharedInstance
	{
		get {
			if (_sharedInstance == null) {
				// Loads on first access and keeps the first loaded component; GC.Collect then runs
				// once after that load.
				_sharedInstance = (GameUnitConstant) new PropertyComponentLoader("GameUnitConstant").load()[0];
				
				GC.Collect();
			}
			return _sharedInstance;
		}
	}
	
	public override void onInit()
	{
		gameUnitDefs = new Dictionary<int, GameUnitDef>();
		for (int i = 0; i < property.gameUnitDefs.Count; ++i) {
			// Dictionary.Add throws on a duplicate gameUnitID, so IDs must be unique in the data.
			gameUnitDefs.Add(property.gameUnitDefs[i].gameUnitID, property.gameUnitDefs[i]);
		}
		
		// One list per enum value in Enum.GetValues order, with an empty list for a type that has
		// no definitions.
		foreach (GameUnitType type in GameUnitDef.gameUnitTypes) {
			List<GameUnitDef> gameUnitDefsForType = property.gameUnitDefs.FindAll(gameUnitDef => {
				return gameUnitDef.type == type;
			});
				gameUnitDefListByType.Add(gameUnitDefsForType);
		}
		
	}
	
	public GameUnitDef getGameUnitDef(int index) {
		if (index < 0) {
			return null;
		}
		// An unknown non-negative ID throws KeyNotFoundException; only negative IDs yield null.
		return gameUnitDefs[index];
	}
	
	public List<GameUnitDef> getGameUnitDefs(List<int> indexes) {
		List<GameUnitDef> list = new List<GameUnitDef>();
		foreach (int index in indexes) {
			list.Add(getGameUnitDef(index));
		}
		return list;
	}
	
	public List<GameUnitDef> getGameUnitDefsForPlayer(Player player) {
		List<GameUnitDef> list = new List<GameUnitDef>();
		foreach (GameUnitDef gameUnitDef in property.gameUnitDefs) {
			if (gameUnitDef.careerEnable(player.career)){
				list.Add(gameUnitDef);
			}
		}
		return list;
	}
	
	public class GameUnitConstantProperty {
		public List<GameUnitDef> gameUnitDefs;
	}
}
