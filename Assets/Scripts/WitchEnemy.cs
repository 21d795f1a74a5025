/*
 * Defines a witch that may be fake. A fake witch takes no damage. Instead of attacking, it removes
 * its warnings and dismisses itself after the attack animation plus 0.2 s. Fake witches that have
 * shown up are tracked in a static list. The real witch's death kills all of them, while the real
 * witch's attack only clears the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class WitchEnemy : StandardEnemy {
	public class WitchEnemyProperty: StandardEnemyProperty{}
	
	/// <summary>
	/// Static and shared by every witch, so one real witch's death or attack affects all tracked
	/// fakes.
	/// </summary>
	public static List<WitchEnemy> fakeWitches = new List<WitchEnemy>(); 	

	public bool isFake;
	
	WitchEnemyProperty property{
		get{ return (WitchEnemyProperty)_property; }
	}
	
	public override Type getPropertyType(){
		return typeof(WitchEnemyProperty);
	}
	
	public static void killAllFakeWitches(){
		foreach(WitchEnemy witch in fakeWitches){
			witch.die();
		}
		// The list is cleared after the loop rather than during it, which a foreach would not
		// allow.
		fakeWitches.Clear();
	}
	
	public override void showUp(){
		base.showUp();
		if(isFake){
			fakeWitches.Add(this);
		}
	}
	
	public override void attack(){
		if(isFake){
			StartCoroutine(delayDismiss());
		}else{
			fakeWitches.Clear();
			base.attack();
		}
	}
	
	protected IEnumerator delayDismiss(){
		removeAttackWarnings();
		yield return new WaitForSeconds(
			enemyAnimation.eventAnimationLength("attack")+0.2f);
		dismiss();
	}
	
	/// <summary>
	/// Damage to a fake witch is discarded entirely.
	/// </summary>
	public override void onReduceHPAt(object source, float damage, EventPoint eventPoint){
		if(isFake){
			return;
		}else{
			base.onReduceHPAt(source, damage, eventPoint);
		}
	}
	
	public override void die(){
		base.die();
		if(!isFake){
			killAllFakeWitches();
		}
	}
}
