/*
 * Makes a standard enemy hop between stage holes on a timer. After showUp it waits idleDuration,
 * then setIsFlying(true) picks a random free hole. It swaps the hole bookkeeping in the stage's
 * points, enemies and freeHoles lists, tweens to the new hole over flyingDuration and schedules
 * landing. Landing schedules the next flight after idleDuration. The enemy is invulnerable while
 * flying, and attack or die clear the pending switch so it stays put.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlyingEnemy : StandardEnemy
{
	public class FlyingEnemyProperty : StandardEnemyProperty
	{
		public float flyingDuration;
		public float idleDuration;
	}
	
	protected bool isFlying;
	
	/// <summary>
	/// Seconds until targetIsFlying is applied. 0 means nothing is pending.
	/// </summary>
	protected float delaySetIsFlyingTime;
	protected bool targetIsFlying;
	
	private FlyingEnemyProperty property {
		get {
			return (FlyingEnemyProperty)_property;
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(FlyingEnemyProperty);
	}
	
	protected override void Update()
	{
		base.Update();
		
		updateIsFlying();
	}
	
	public bool getIsFlying()
	{
		return isFlying;
	}
	
	public override void showUp()
	{
		base.showUp();
		
		delaySetIsFlying(property.idleDuration, true);
	}
	
	protected void delaySetIsFlying(float duration, bool isF)
	{
		delaySetIsFlyingTime = duration;
		targetIsFlying = isF;
	}
	
	protected void updateIsFlying()
	{
		if (delaySetIsFlyingTime > 0) {
			delaySetIsFlyingTime -= Time.deltaTime;
			if (delaySetIsFlyingTime <= 0) {
				// Clamped to zero so an overshoot does not leave a negative pending time.
				delaySetIsFlyingTime = 0;
				
				setIsFlying(targetIsFlying);
			}
		}
	}
	
	protected void stopUpdatingIsFlying()
	{
		delaySetIsFlyingTime = 0;
	}
	
	protected void setIsFlying(bool isF)
	{
		isFlying = isF;
		if (isFlying) {
			enemyAnimation.receiveEvent("fly");
			
			List<Transform> shownHoles = stage.points;
			
			List<Transform> freeHoles = stage.freeHoles;
			List<Enemy> shownHoleEnemies = stage.enemies;
			
			int n = freeHoles.Count;
			// With no free hole the enemy stays grounded and tries again after 0.1 seconds.
			if (n == 0) {
				isFlying = false;
				delaySetIsFlying(0.1f, true);
				return;
			}
			
			int idx = -1;
			do {
				// Random.value can return 1, which gives idx == n, so the loop draws again until
				// idx is in range.
				idx = (int)(UnityEngine.Random.value * n); // don't merge this line to the 'while' line, because Random.value will jump if if you do so
			} while (0 > idx || idx >= n);
			
			// select one free hole
			Transform freeHole = freeHoles[idx];
			// find the index of the free hole
			idx = shownHoles.IndexOf(freeHole);
			// swap the hole states
			Transform myHole = null;
			freeHoles.Remove(freeHole);
			// points and enemies are parallel lists indexed by hole, so this enemy's slot index
			// gives its current hole.
			for (int i = 0; i < shownHoleEnemies.Count; i++) {
				if (shownHoleEnemies[i] == this) {
					myHole = shownHoles[i];
					shownHoleEnemies[i] = null;
					break;
				}
			}
			shownHoleEnemies[idx] = this;
			stage.freeHoles.Add(myHole);
			
			// The move takes flyingDuration, the same delay set before landing, so isFlying stays
			// true for the whole trip.
			iTween.MoveTo(gameObject, freeHole.position, property.flyingDuration);
			
			delaySetIsFlying(property.flyingDuration, false);
		} else {
			enemyAnimation.receiveEvent("normal");
			
			delaySetIsFlying(property.idleDuration, true);
		}
	}
	
	public override void attack()
	{
		base.attack();
		
		stopUpdatingIsFlying();
	}
	
	public override void die()
	{
		base.die();
		
		stopUpdatingIsFlying();
	}
	
	public override bool invulnerable
	{
		get {
			// Flying adds invulnerability on top of whatever the base reports.
			return base.invulnerable || isFlying;
		}
	}
}
