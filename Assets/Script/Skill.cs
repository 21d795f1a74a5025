/*
 * A skill owned by the player; only id and amount go through the XML serializer, and init fetches
 * the definition from SkillConstant by id. evaluate spends one use, starts the cooldown and runs
 * perform as a coroutine on the scene's Stage. perform picks the effect from the id's prefix and
 * calls didSkillFinished after the definition's duration. The cooldown falls only through
 * reduceCoolDown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class Skill {
	public delegate void DidSkillFinished(Skill sender);
	public static DidSkillFinished didSkillFinished;
	
	public const string spriteCollectionName = "StageSpriteCollection";
	
	// saved with the player
	public string id;
	public int amount;
	
	[XmlIgnore]
	public SkillConstant.SkillDefProperty skillDefProperty;
	
	private Player player;
	private float remainingCoolDown;
	
	public Skill() {
		// needed by the xml serializer
	}
	
	public Skill(SkillConstant.SkillDefProperty def) {
		id = def.id;
		skillDefProperty = def;
	}
	
	public void init(Player player) {
		this.player = player;
		skillDefProperty = SkillConstant.sharedInstance.getSkillDef(id);
	}
	
	public float getCoolDown() {
		return skillDefProperty.coolDown;
	}
	
	public float getRemainingCoolDown() {
		return remainingCoolDown;
	}
	
	public void reduceCoolDown(float deltaTime) {
		remainingCoolDown = Mathf.Max(0f, remainingCoolDown - deltaTime);
	}
	
	public void resetCoolDown() {
		remainingCoolDown = 0f;
	}
	
	public bool evaluate() {
		// No use is spent when none is left, while the cooldown is still running, or when no Stage
		// exists.
		if (amount <= 0 || remainingCoolDown > 0f) {
			return false;
		}
		Stage stage = (Stage)Object.FindObjectOfType(typeof(Stage));
		if (stage == null) {
			return false;
		}
		amount--;
		remainingCoolDown = getCoolDown();
		stage.StartCoroutine(perform(stage));
		return true;
	}
	
	protected IEnumerator perform(Stage stage) {
		SkillConstant.SkillDefProperty def = skillDefProperty;
		if (def.sfxName != null) {
			Utility.playOneShot(def.sfxName);
		}
		
		if (id.StartsWith("Heal")) {
			player.setCurrentHP(player.getCurrentHP() + def.heal);
		} else {
			bool isIce = id.StartsWith("Ice");
			if (isIce) {
				// the slow covers the whole screen: every enemy's points
				stage.receiveEvent(new SlowEvent(this, new HTO3DCircle(Vector3.zero, Mathf.Infinity), new SlowAttribute() { factor = def.slowFactor, duration = def.slowDuration }));
			} else {
				// Iterating a copy keeps the loop valid if the stage's enemy list changes during
				// it.
				foreach (Enemy enemy in new List<Enemy>(stage.enemies)) {
					if (enemy == null || enemy.isGoingToDie()) {
						continue;
					}
					// Only the first weak point of each enemy is hit; enemies without one take no
					// damage.
					EventPoint point = enemy.eventPoints.Find(p => p is WeakPoint);
					if (point != null) {
						// a weak point may belong to a part of the enemy (RockDragon)
						Enemy target = (point.owner as Enemy) ?? enemy;
						// Damage is reduced by defense and floored at 0. For example, damage 30
						// against defense 10 deals 20, and an invulnerable target gets 0.
						target.reduceHPAt(this, target.invulnerable ? 0f : Mathf.Max(0f, def.damage - target.enemyProperty.attribute.defense), point);
					}
				}
			}
			
			// The flash plays only for Ice skills, and only when an IceAnimationController exists
			// in the scene.
			IceAnimationController ice = isIce ? (IceAnimationController)Object.FindObjectOfType(typeof(IceAnimationController)) : null;
			if (ice != null) {
				// re-enabling plays the flash
				ice.gameObject.SetActiveRecursively(false);
				ice.gameObject.SetActiveRecursively(true);
			}
		}
		
		yield return new WaitForSeconds(def.duration);
		
		if (didSkillFinished != null) {
			didSkillFinished(this);
		}
	}
	
	public string getSpriteCollectionName() {
		return spriteCollectionName;
	}
	
	public tk2dSprite getIconSprite() {
		return TK2DUtility.sharedInstance.createSprite(getSpriteCollectionName(), skillDefProperty.iconSpriteName);
	}
	
	public void setIconSprite(tk2dSprite sprite) {
		TK2DUtility.sharedInstance.changeSprite(sprite, getSpriteCollectionName(), skillDefProperty.iconSpriteName);
	}
}
