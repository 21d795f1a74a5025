/*
 * A RockDragon part handled as an Enemy, with its own HP and one weak point on its own transform.
 * setRockDragon must come before use, since the part takes its name, invulnerability and animation
 * from the dragon. Damage lowers the part's HP and is reported to CombatLogic against the dragon.
 * At zero or below, the part is completed, tells the dragon and turns gray, and isGoingToDie then
 * reports it. Tinting covers every sprite under the part's parent, inactive ones included.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

// one part of RockDragon: its own HP; a highlighted part takes highlightedDamageFactor times the damage
public class RockDragonPart : Enemy
{
	public class RockDragonPartProperty : EnemyProperty
	{
	}

	public static Color highlightedColor = new Color(1, 0.8f, 0.3f);
	public static Color completedColor = Color.gray;

	public float highlightedDamageFactor = 1;

	protected RockDragon rockDragon;
	protected bool isHighLighted;
	protected bool isCompleted;

	public override Type getPropertyType()
	{
		return typeof(RockDragonPartProperty);
	}

	public void setRockDragon(RockDragon rockDragon)
	{
		this.rockDragon = rockDragon;
		enemyAnimation = rockDragon.getEnemyAnimation();
	}

	public override void onInit()
	{
		base.onInit();
		weakPoints = createWeakPoints(new List<Transform> { transform });
		foreach(WeakPoint weakPoint in weakPoints)
		{
			_eventPoints.Add(weakPoint);
		}
	}

	public override string getName()
	{
		return rockDragon.getName();
	}

	public override bool invulnerable
	{
		get { return rockDragon.invulnerable; }
	}

	public override void reset()
	{
		base.reset();
		// isCompleted is cleared before setHighLighted, so the tint falls back to white instead of
		// staying gray.
		_hp = enemyProperty.attribute.hp;
		isCompleted = false;
		setHighLighted(false);
	}

	public bool getHighLighted()
	{
		return isHighLighted;
	}

	public void setHighLighted(bool isHighLighted)
	{
		this.isHighLighted = isHighLighted;
		// Completion wins over highlighting: a completed part stays gray whatever the flag says.
		tint(isCompleted ? completedColor : (isHighLighted ? highlightedColor : Color.white));
	}

	protected void tint(Color color)
	{
		foreach(tk2dSprite sprite in transform.parent.GetComponentsInChildren<tk2dSprite>(true))
		{
			sprite.color = color;
		}
	}

	public override bool isGoingToDie()
	{
		return isCompleted;
	}

	public override void onReduceHPAt(object source, float damage, EventPoint eventPoint)
	{
		if(isHighLighted)
		{
			// Example: a factor of 2 turns 10 damage into 20; the default of 1 leaves it
			// unchanged.
			damage *= highlightedDamageFactor;
		}
		if(damage > 0)
		{
			hp -= damage;
			CombatLogic.EnemyReceiveDamage(rockDragon, enemyProperty.attribute, source, damage);

			if(hp <= 0)
			{
				isCompleted = true;
				rockDragon.onPartCompleted(this);
				tint(completedColor);
			}
			else
			{
				// Only a surviving part plays the hit reaction.
				enemyAnimation.receiveEvent("beingHit");
			}
		}
		// The base call receives the scaled damage, even when it is zero or less.
		base.onReduceHPAt(source, damage, eventPoint);
	}

	protected override void onDie()
	{
		isCompleted = true;
		_isShowing = false;
		tint(completedColor);
	}

	public override void stopAttacking()
	{
		_isAttacking = false;
	}

	public override void resetAttacking()
	{
		_isAttacking = false;
	}
}
