/*
 * Wrapper exposing one zone's name, prefix and unlockable shops; SharedData builds scene, level
 * file and settings names from the prefix.
 */
using System;
using System.Collections.Generic;

public class ZoneSetting : PropertyComponent
{
	
	public ZoneSetting ()
	{}
	
	
	public ZoneSettingProperty property {
		get {
			return (ZoneSettingProperty) _property;
		}
	}
	
	public override Type getPropertyType() {
		return typeof(ZoneSettingProperty);
	}
	
	public class ZoneSettingProperty	{
		public string name;
		public string prefix;
		public List<UnlockableShop> unlockableShops;
	}
	
	public class UnlockableShop {
		public int requiredLevel;
		public GameUnitType gameUnitType;
		public List<int> itemIds;
	}
}
