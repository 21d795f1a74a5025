/*
 * Wrapper exposing one level's data: scene, rewards, energy cost, required level index (default
 * -1) and super duration (default 1).
 */
using System;

public class LevelSetting : PropertyComponent
{
	
	public LevelSetting ()
	{}
	
	
	public LevelSettingProperty property {
		get {
			return (LevelSettingProperty) _property;
		}
	}
	
	public override Type getPropertyType() {
		return typeof(LevelSettingProperty);
	}
	
	public class LevelSettingProperty {
		public string name;
		public string sceneName;
		public int expGain;
		public int moneyGain;
		public int energyCost;
		public int requiredLevelIndex = -1;
		public int superDuration = 1;
	}
}
