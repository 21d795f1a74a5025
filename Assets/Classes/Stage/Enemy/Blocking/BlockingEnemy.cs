/*
 * Makes a standard enemy alternate between blocking and idle on a timer. setIsBlocking switches
 * the state, sends "block" or "normal" to the animation, and arms a countdown through
 * delaySetIsBlocking to flip back after blockingDuration or idleDuration. updateIsBlocking runs
 * every Update and applies the flip when the countdown crosses zero. While blocking, damage is
 * scaled down and the hit animation is suppressed. When feedbackAttack is positive, an AttackEvent
 * whose sender is an Attacker also sends a counter-attack event to the stage. attack, die and
 * dismiss clear the countdown, or rearm it for after the attack animation.
 */
using UnityEngine;
using System;

public class BlockingEnemy : StandardEnemy
{
	public class BlockingEnemyProperty : StandardEnemyProperty
	{
		public float blockingDuration;
		public float idleDuration;
		public int feedbackAttack;
		/// <summary>
		/// Fraction of damage removed while blocking. The default 1 cancels all damage; 0.25 would
		/// leave 75%.
		/// </summary>
		public float blockDamageReduction = 1;
	}
	
	protected bool isBlocking;
	
	/// <summary>
	/// Seconds left before targetIsBlocking is applied. Zero or below means no switch is pending.
	/// </summary>
	protected float delaySetIsBlockingTime;
	protected bool targetIsBlocking;
	
	private BlockingEnemyProperty property {
		get {
			return (BlockingEnemyProperty)_property;
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(BlockingEnemyProperty);
	}
	
	protected override void Update()
	{
		base.Update();
		
		updateIsBlocking();
	}
	
	public virtual bool getIsBlocking()
	{
		return isBlocking;
	}
	
	public override void showUp()
	{
		// Enemies appear in the blocking state, which also starts the blockingDuration countdown.
		setIsBlocking(true);
		
		base.showUp();
	}
	
	protected void delaySetIsBlocking(float duration, bool isB)
	{
		delaySetIsBlockingTime = duration;
		targetIsBlocking = isB;
	}
	
	protected void updateIsBlocking()
	{
		// The countdown only runs while positive, so setting it to 0 disables it without a
		// separate flag.
		if (delaySetIsBlockingTime > 0) {
			delaySetIsBlockingTime -= Time.deltaTime;
			if (delaySetIsBlockingTime <= 0) {
				setIsBlocking(targetIsBlocking);
			}
		}
	}
	
	public virtual void setIsBlocking(bool isB)
	{
		isBlocking = isB;
		enemyAnimation.receiveEvent(isBlocking ? "block" : "normal");
		
		if (isBlocking) {
			// Each switch schedules the opposite one, so the enemy keeps cycling until the
			// countdown is cleared.
			delaySetIsBlocking(property.blockingDuration, false);
			// With feedbackAttack set, weak points are harmful only while blocking.
			if (property.feedbackAttack > 0) {
				updateWeakPointHarmful(true);
			}
		} else {
			delaySetIsBlocking(property.idleDuration, true);
			if (property.feedbackAttack > 0) {
				updateWeakPointHarmful(false);
			}
		}
	}
	
	protected void updateWeakPointHarmful(bool isHarmful)
	{
		foreach (WeakPoint weakPoint in weakPoints) {
			weakPoint.isHarmful = isHarmful;
		}
	}
	
	public override bool shouldAnimateBeingHit(object source, float damage, EventPoint eventPoint)
	{
		return !isBlocking;
	}

	public override void onReduceHPAt(object source, float damage, EventPoint eventPoint)
	{
		if (isBlocking) {
			// Example: damage 10 with blockDamageReduction 0.8 leaves 10 * 0.2 = 2.
			damage *= 1 - property.blockDamageReduction;
			
			if (property.feedbackAttack > 0 && source is AttackEvent) {
				AttackEvent attackEvent = (AttackEvent)source;
				if (attackEvent.sender is Attacker) {
					stage.receiveBeingAttackedEvent(new BeingAttackedEvent(this, property.feedbackAttack));
				}
			}
			
			// With full reduction the damage becomes 0 and the block-hit animation is skipped.
			if (damage > 0) {
				enemyAnimation.receiveEvent("blockBeingHit");
			}
		}
		
		base.onReduceHPAt(source, damage, eventPoint);
	}
	
	public override void attack()
	{
		base.attack();
		
		// When the enemy keeps attacking, blocking resumes after the attack animation's length.
		// Otherwise the cycle stops.
		if (property.keepAttacking) {
			delaySetIsBlocking(enemyAnimation.eventAnimationLength("attack"), true);
		} else {
			delaySetIsBlockingTime = 0;
		}
	}
	
	public override void die()
	{
		base.die();
		
		delaySetIsBlockingTime = 0;
	}
	
	public override void dismiss()
	{
		base.dismiss();
		
		delaySetIsBlockingTime = 0;
	}
}
