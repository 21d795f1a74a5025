/*
 * Makes a dragon that attacks only through fire generators. Each attack starts the next generator
 * listed for the current HP stage, and when that generator sends onGeneratorFinish the dragon
 * attacks again, so the cycle continues. Spawned fires are tracked and handed to
 * onCreateEventPoints. A hit counts only on a fire's event point: it kills that fire, applies the
 * damage and may advance the HP stage. XangorFire's static attack and dismiss events are
 * subscribed in onInit and removed in release.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class XangorDragon : StandardEnemy {
	public delegate void OnCreateEventPoints(List<EventPoint> points);
	public delegate void OnRemoveEventPoint(List<EventPoint> points);
	
	public class XDHPState{
		public float minHpRatio;
		public List<PropertyComponentPointer> fireGenerators;
	}
	
	public class XangorDragonProperty : StandardEnemyProperty{
		public List<XDHPState> xdhpStates;
	}
	
	/// <summary>
	/// Index into xdhpStates. It is reset to 0 by showUp and only increases afterward.
	/// </summary>
	protected int hpLevel;
	/// <summary>
	/// Index of the last generator used in the current stage; -1 makes the next attack use
	/// generator 0.
	/// </summary>
	protected int setIndex;
	
	protected XangorDragonFireGenerator fireGenerator;	
	protected List<XangorFire> fires = new List<XangorFire>();
	
	public OnCreateEventPoints onCreateEventPoints;
	public OnRemoveEventPoint onRemoveEventPoint;
	
	public static Vector3 fireOffset =new Vector3(0,0,-0.1f);
	
	XangorDragonProperty property{
		get{ return (XangorDragonProperty)_property; }
	}
	
	public override Type getPropertyType(){
		return typeof(XangorDragonProperty);
	}
	
	protected void updateHPLevel(){
		bool isChanged = false;
		// For example, with max hp 100, hp 45 and stage thresholds 0.7, 0.4, 0, the ratio 0.45 is
		// below 0.7 so the level moves to 1, then stops since 0.45 is at least 0.4.
		float hpRatio = hp/property.attribute.hp;
		while(hpRatio<property.xdhpStates[hpLevel].minHpRatio){
			hpLevel++;
			isChanged=true;
		}
		
		if(isChanged){
			setIndex = -1;
		}
	}
	
	public override void onInit(){
		base.onInit();
		XangorFire.onAttack += onFireAttack;
		XangorFire.onDismiss += onFireDismiss;
	}
	
	public override void release(){
		XangorFire.onAttack -= onFireAttack;
		XangorFire.onDismiss -= onFireDismiss;
		base.release();
	}
	
	public override void showUp(){
		base.showUp();
		// The stage starts the attack cycle itself by calling attack after its start animation.
		stopAttacking();
		hpLevel=0;
		setIndex=-1;
	}
	
	protected override bool shouldShowAttackWarning(){
		return false;
	}
	
	public override void attack(){
		if(isGoingToDie()){
			return;
		}
		
		base.attack();
		// The attacking flag is cleared right after the base attack, because the fire generator
		// controls the timing instead.
		_isAttacking = false;
		

		
		XDHPState hpState = property.xdhpStates[hpLevel];
		setIndex ++;
		// Cycles through the stage's generators. For example, with three generators the index runs
		// 0, 1, 2, 0.
		setIndex%=  hpState.fireGenerators.Count;
		
		fireGenerator= (XangorDragonFireGenerator)getComponentBy(hpState.fireGenerators[setIndex]);
		fireGenerator.attack(this, fireOffset);
	}
	
	/// <summary>
	/// Left empty so the base attack timer never restarts; the next attack comes only from
	/// onGeneratorFinish.
	/// </summary>
	public override void resetAttacking(){
	}
	
	public void onGenerateFire(XangorFireEventPoint point){
		fires.Add(point.fire);
		List<EventPoint> eventPoints = new List<EventPoint>{point};
		if(onCreateEventPoints != null){
			onCreateEventPoints(eventPoints);
		}
	}
	
	protected void onFireAttack(XangorFire sender){
		// The event is static, so each subscribed dragon handles every fire's attack.
		CombatLogic.EnemyAttack(this, sender.def.attribute, stage);
	}
	
	protected void onFireDismiss(XangorFire sender){
		fires.Remove(sender);
		onRemoveEventPoint(new List<EventPoint>{sender.eventPoint});
	}
	
	public void onGeneratorFinish(XangorDragonFireGenerator sender){
		attack();
	}
	
	public override void onReduceHPAt(object source, float damage, EventPoint eventPoint){
		bool isValidHit = false;
		// Hits on any other kind of event point do no damage.
		if(typeof(XangorFireEventPoint).IsAssignableFrom(eventPoint.GetType())){
			isValidHit=true;
			XangorFireEventPoint firePoint = (XangorFireEventPoint)eventPoint;
			// The point is removed right away so it stops being a target during the fire's die
			// animation.
			onRemoveEventPoint(new List<EventPoint>{eventPoint});
			firePoint.fire.die();
		}
		
		if(isValidHit){
			base.onReduceHPAt(source, damage, eventPoint);
			updateHPLevel();
		}
	}
	
	protected override void onDie(){
		base.onDie();
		fireGenerator.stop();
		// Iterates over a copy because dismissed fires remove themselves from fires through
		// onFireDismiss.
		List<XangorFire> clonedFires = new List<XangorFire>(fires);
		foreach(XangorFire fire in clonedFires){
			fire.die();
		}
	}
}
