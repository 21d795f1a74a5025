/*
 * A blocking enemy whose block is a shield with its own HP. While blocking, only hits on the
 * shield transforms count. They drain shieldHP, and at zero the shield drops, blocking ends and
 * attacking stops; other hits deal no damage. Raising the shield refills shieldHP and resets
 * attacking; lowering it removes attack warnings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShieldingEnemy : BlockingEnemy
{
	public class ShieldingEnemyProperty : BlockingEnemyProperty
	{
		public float shieldHP;
	}
	
	protected List<Transform> shieldWeakPointTrans;
	
	protected float currentShieldHP;
	
	private ShieldingEnemyProperty property {
		get {
			return (ShieldingEnemyProperty)_property;
		}
	}

	public override Type getPropertyType()
	{
		return typeof(ShieldingEnemyProperty);
	}
	
	public override bool getIsBlocking()
	{
		return false;
	}
	
	public override void onInit()
	{
		base.onInit();

		ShieldingEnemyAnimation shieldingAnimation = (ShieldingEnemyAnimation)enemyAnimation;
		shieldWeakPointTrans = shieldingAnimation.getShieldWeakPointTrans();
	}
	
	public override void setIsBlocking(bool isB)
	{
		base.setIsBlocking(isB);
		
		if (isB) {
			currentShieldHP = property.shieldHP;
			resetAttacking();
		} else {
			removeAttackWarnings();
		}
	}
	
	public override void onReduceHPAt(object source, float damage, EventPoint eventPoint)
	{
		if (isBlocking) {
			if (shieldWeakPointTrans.Contains(eventPoint.transform)) {
				// shield area is hit
				if (currentShieldHP > 0) {
					// The full damage still passes on to BlockingEnemy, which scales it by
					// blockDamageReduction.
					currentShieldHP -= damage;
					if (currentShieldHP <= 0) {
						unshield();
					}
				}
			} else {
				damage = 0;
			}
		}
		
		base.onReduceHPAt(source, damage, eventPoint);
	}
	
	protected virtual void unshield()
	{
		setIsBlocking(false);
		stopAttacking();
	}
}
