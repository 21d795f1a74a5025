/*
 * Fires a sweeping fan of fireCount fires from the offset, each aimed degreeStep further round
 * than the last and spread across timeInterval. Each fire is announced to the enemy as an event
 * point through onGenerateFire. Once the cooldown passes, onGeneratorFinish tells the enemy to
 * attack again. Calling stop ends the loop before the next fire.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class XDFGHurricane : XangorDragonFireGenerator{
	public class XDFGHurricaneProperty : XangorDragonFireGeneratorProperty{
		public int fireCount;
		public float timeInterval;
		public float cooldown;
		
		public float magnitude;
		public float degreeRange;
		public float speed;
		public XDFireDef def;
	}
	
	XDFGHurricaneProperty property{
		get{ return (XDFGHurricaneProperty)_property; }
	}
	
	public override Type getPropertyType(){
		return typeof(XDFGHurricaneProperty);
	}
	
	protected override IEnumerator processAttack(Enemy enemy, Vector3 offset){
		float magnitude= property.magnitude;
		int fireCount=property.fireCount;
		// For example, a timeInterval of 2 with 4 fires gives 0.5 s between fires.
		float interval= property.timeInterval/fireCount;
		
		// For example, a degreeRange of 90 over 4 fires steps 22.5°, so the fires point at 0,
		// 22.5, 45 and 67.5° from the start.
		float degreeStep=property.degreeRange/fireCount;
		float speed=property.speed;
		XDFireDef def= property.def;
		
		Vector3 direction = UnityEngine.Random.insideUnitCircle.normalized;
		// Picks at random whether the sweep turns clockwise or counterclockwise.
		int sign= UnityEngine.Random.value>0.5f?1:-1;
		Quaternion rotation = Quaternion.Euler(0, 0, sign*degreeStep);
		
		for(int i = 0;i<fireCount;i++){
			if(i!=0){
				yield return new WaitForSeconds(interval);
			}
			
			if(isStopped){
				yield break;
			}
			
			XangorFire fire = createFire(def, enemy);
			Vector3 fromPos = offset;
			// The target lies magnitude units from the start along the current sweep direction.
			Vector3 toPos= direction * magnitude + fromPos; 
			fire.fly(fromPos, toPos, speed);
			
			XangorFireEventPoint point = new XangorFireEventPoint(enemy ,fire.getWeakPointTran(), 0, fire);
			enemy.SendMessage("onGenerateFire", point);
			
			direction = rotation * direction;
			
		}
		
		// A stopped attack leaves the loop early and never sends onGeneratorFinish.
		yield return new WaitForSeconds(property.cooldown);
		enemy.SendMessage("onGeneratorFinish", this);
		
		
		
	}
	
}
