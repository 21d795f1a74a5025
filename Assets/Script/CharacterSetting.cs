/*
 * Per-career configuration: CharacterSetting wraps a base PropertyComponent whose stored _property
 * is cast to the nested CharacterSettingProperty, the type getPropertyType reports. Player reads
 * level thresholds and per-level attributes from it.
 */
using System;

public class CharacterSetting : PropertyComponent {
	public class CharacterSettingProperty  {
		public String prefix;
		public String name;
		public String description;
		public String spriteName;
		public String iconSpriteName;
		public String statusSpriteName;
		public String levelMapIconSpriteName;
		public String weaponFileName;

		/// <summary>
		/// One entry per level-up, so its length is the max level. Player indexes attributes by
		/// level up to and including that max, so attributes needs one more entry.
		/// </summary>
		public int[] expRequirements;
		
		public GameAttribute[] attributes;

		public int getMaxLevel() {
			return expRequirements.Length;
		}

		public override String ToString() {
			String str = name + " {";
			foreach( float entry in attributes[0].getAttributeEntries() ) {
				str += entry + " ";
			}
			str += "}";

			return str;
		}
	}

	public CharacterSetting() {}

	public CharacterSettingProperty property { get { return (CharacterSettingProperty)_property; } }

	public override Type getPropertyType() {		
		return typeof(CharacterSettingProperty);
	}

}
