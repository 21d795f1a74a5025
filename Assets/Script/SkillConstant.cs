/*
 * Shared holder of every skill definition, loaded on first use from the SkillConstant data file,
 * whose first component must be this type. getSkillDef returns the first definition with a
 * matching id, or null. getSkillsForCareer makes a new Skill for each definition whose careers
 * flags share any bit with the requested career.
 */
using System;
using System.Collections.Generic;

public class SkillConstant : PropertyComponent {
	private static SkillConstant _sharedInstance;
	
	public SkillConstant() {}
	
	private SkillConstantProperty property {
		get {
			return (SkillConstantProperty) _property;
		}
	}
	
	public override Type getPropertyType() {
		return typeof(SkillConstantProperty);
	}
	
	public static SkillConstant sharedInstance {
		get {
			if (_sharedInstance == null) {
				_sharedInstance = (SkillConstant) new PropertyComponentLoader("SkillConstant").load()[0];
			}
			return _sharedInstance;
		}
	}
	
	public SkillDefProperty getSkillDef(string id) {
		return property.skillDefs.Find(def => def.id == id);
	}
	
	public List<Skill> getSkillsForCareer(CareerIndex career) {
		List<Skill> skills = new List<Skill>();
		foreach (SkillDefProperty def in property.skillDefs) {
			// For example, careers Magic|Sword matches a Sword query, since 6 & 4 is 4.
			if ((def.careers & career) != 0) {
				skills.Add(new Skill(def));
			}
		}
		return skills;
	}
	
	public class SkillConstantProperty {
		public List<SkillDefProperty> skillDefs;
	}
	
	public class SkillDefProperty {
		public string id;
		public string name;
		public string description;
		public string iconSpriteName;
		public string iconBgSpriteName;
		public float coolDown;
		public int requiredLevel;
		public CareerIndex careers;
		public List<PurchasePackageDef> purchasePackageDefs;
		
		// effect: Zap* hurts the enemies, Heal* restores HP, Ice* slows them (factor 0 freezes)
		public float damage;
		public float heal;
		public float slowFactor;
		public float slowDuration;
		public float duration = 1f;
		public string sfxName;
		
		public int getRequiredLevel() {
			// For example, requiredLevel 1 returns 0.
			return requiredLevel - 1;
		}
	}
}
