/*
 * Makes a boss that, after its showUp animation, blocks and does not attack. Unblocking it replays
 * the showUp animation event and restarts its attack timer.
 */
using UnityEngine;
using System.Collections;

public class ShadowBoss : BlockingEnemy {
	public class ShadowBossProperty : BlockingEnemyProperty{}
	
	ShadowBossProperty property{
		get{ return (ShadowBossProperty)_property; }
	}
	
	public override System.Type getPropertyType(){
		return typeof(ShadowBossProperty);
	}
	
	public override void showUp(){
		base.showUp();
		stopAttacking();
		StartCoroutine(showUpAnimation());
	}

	protected IEnumerator showUpAnimation(){
		yield return new WaitForSeconds(enemyAnimation.eventAnimationLength("showUp"));
		setIsBlocking(true);
	}
	
	public override void setIsBlocking(bool isB){
		base.setIsBlocking(isB);
		if(!isB){
			enemyAnimation.receiveEvent("showUp");
			resetAttacking();
		}
		
	}
	
	/// <summary>
	/// Attack resets are ignored while the boss blocks, so attacking can only resume through
	/// setIsBlocking(false).
	/// </summary>
	public override void resetAttacking(){
		if(!isBlocking){
			base.resetAttacking();
		}
	}
}
