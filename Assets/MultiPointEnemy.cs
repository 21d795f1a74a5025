/*
 * A blocking enemy that must be hit at every weak point while its guard is down. Each weak point
 * has a status. While not blocking, the first hit on a point marks it, removes its attack warning
 * and hides its aim sprite; later hits on a marked point deal no damage. When all points are
 * marked and the enemy survives, attacking stops. After the beingHit animation length, attacking
 * is reset and blocking resumes. Leaving the block state clears all marks and restarts the aim
 * blink. Entering it, attacking or dying hides the aims.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MultiPointEnemy : BlockingEnemy
{
	public class WeakPointStatus
	{
		public WeakPoint weakPoint;
		public bool isHit;
		
		public virtual void reset()
		{
			isHit = false;
		}
	};
	public class MultiPointEnemyProperty : BlockingEnemyProperty
	{
	}
	
	/// <summary>
	/// Keyed by each WeakPoint as an EventPoint, so onReduceHPAt can look up the point that was
	/// hit.
	/// </summary>
	protected Dictionary<EventPoint, WeakPointStatus> weakPointStatusList;
	
	private MultiPointEnemyProperty property {
		get {
			return (MultiPointEnemyProperty)_property;
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(MultiPointEnemyProperty);
	}
	
	private MultiPointEnemyAnimation getAnimation()
	{
		return (MultiPointEnemyAnimation)enemyAnimation;
	}
	
	public override void onInit()
	{
		base.onInit();
		
		initWeakPointStatus();
	}
	
	protected virtual void initWeakPointStatus()
	{
		// Built once; setIsBlocking clears the flags rather than rebuilding the dictionary.
		weakPointStatusList = new Dictionary<EventPoint, WeakPointStatus>();
		foreach (WeakPoint weakPoint in weakPoints) {
			weakPointStatusList.Add(weakPoint, new WeakPointStatus() { weakPoint = weakPoint } );
		}
	}
	
	public override void setIsBlocking(bool isB)
	{
		base.setIsBlocking(isB);
		
		if (!isB) {
			foreach (WeakPointStatus weakPointStatus in weakPointStatusList.Values) {
				weakPointStatus.reset();
				getAnimation().resetAimSprites();
			}
		} else {
			getAnimation().hideAimSprites();
		}
	}
	
	public override void attack()
	{
		base.attack();
		
		getAnimation().hideAimSprites();
	}
	
	public override void die()
	{
		base.die();
		
		getAnimation().hideAimSprites();
	}
	
	protected override void showAttackWarning()
	{
		base.showAttackWarning();
		
		// Points already hit get no warning when the warning is shown again.
		foreach (WeakPoint weakPoint in weakPoints) {
			WeakPointStatus weakPointStatus = weakPointStatusList[weakPoint];
			if (weakPointStatus.isHit) {
				removeAttackWarningAt(weakPoint);
			}
		}
	}

	public override void onReduceHPAt(object source, float damage, EventPoint eventPoint)
	{
		bool isAllHit = false;
		
		// Hits while blocking, or on points that are not weak points, pass to BlockingEnemy
		// unchanged.
		if (!isBlocking && eventPoint is WeakPoint) {
			WeakPoint weakPoint = (WeakPoint)eventPoint;
			WeakPointStatus weakPointStatus = weakPointStatusList[weakPoint];
			if (!weakPointStatus.isHit) {
				removeAttackWarningAt(weakPoint);
			
				weakPointStatus.isHit = true;
				getAnimation().hitAimSprite(weakPoints.IndexOf(weakPoint));
				isAllHit = true;
				foreach (WeakPointStatus status in weakPointStatusList.Values) {
					if (!status.isHit) {
						isAllHit = false;
						break;
					}
				}
			} else {
				// A second hit on the same point deals no damage.
				damage = 0;
			}
		}
		
		base.onReduceHPAt(source, damage, eventPoint);

		// Checked after the base applies damage, so a killing final hit does not start the reset.
		if (!isGoingToDie() && isAllHit) {
			stopAttacking();
			StartCoroutine(delayResetAfterAllHit());
		}
	}
	
	protected IEnumerator delayResetAfterAllHit()
	{
		yield return new WaitForSeconds(enemyAnimation.eventAnimationLength("beingHit"));

		resetAttacking();
		setIsBlocking(true);
	}
}
