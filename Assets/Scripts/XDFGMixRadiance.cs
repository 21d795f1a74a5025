/*
 * Fires fireCount fires from the offset, each in its own random direction. Each fire's definition
 * and speed are rolled from a weighted table. Fires are spaced timeInterval/fireCount apart. After
 * the cooldown the enemy is told via onGeneratorFinish, and calling stop ends the loop before the
 * next fire.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class XDFGMixRadiance : XangorDragonFireGenerator{
	/// <summary>
	/// One weighted entry in the table: its probability weight and the speed and definition used
	/// when it is rolled.
	/// </summary>
	public class FireProperbility{
		public float probability;
		public float speed;
		public XDFireDef def;	
	}
	
	public class XDFGMixRadianceProperty : XangorDragonFireGeneratorProperty{
		public int fireCount;
		public float timeInterval;
		public float cooldown;
		
		public float magnitude;
		public List<FireProperbility> firePD;
	}
	
	XDFGMixRadianceProperty property{
		get{ return (XDFGMixRadianceProperty)_property; }
	}
	
	public override Type getPropertyType(){
		return typeof(XDFGMixRadianceProperty);
	}
	
	protected override IEnumerator processAttack(Enemy enemy, Vector3 offset){
		float magnitude= property.magnitude;
		int fireCount=property.fireCount;
		float interval= property.timeInterval/fireCount;
		
		List<FireProperbility> firePD = property.firePD; 
		
		for(int i = 0;i<fireCount;i++){
			if(i!=0){
				yield return new WaitForSeconds(interval);
			}
			
			if(isStopped){
				yield break;
			}
			
			//roll for speed u and def
			int fireIndex = -1;
			// Walks the entries adding up weights until the sum reaches the roll. For example,
			// with weights 0.2, 0.5, 0.3 and a roll of 0.6, the sums are 0.2 then 0.7, which picks
			// index 1. If the weights sum below the roll, the last entry is used.
			float rand= UnityEngine.Random.value;
			float probabilitySum= 0;
			do{
				fireIndex++;
				probabilitySum+=firePD[fireIndex].probability;
			}while(probabilitySum<rand && fireIndex < firePD.Count-1);
			
			FireProperbility chosenFire= firePD[fireIndex];
			float speed = chosenFire.speed;
			
			XangorFire fire = createFire(chosenFire.def, enemy);
			Vector3 fromPos = offset;
			// Each fire gets a fresh random direction, unlike the hurricane's fixed sweep.
			Vector3 toPos= (Vector3)UnityEngine.Random.insideUnitCircle.normalized * magnitude + fromPos; 
			fire.fly(fromPos, toPos, speed);
			
			XangorFireEventPoint point = new XangorFireEventPoint(enemy ,fire.getWeakPointTran(), 0, fire);
			enemy.SendMessage("onGenerateFire", point);
		}
		
		yield return new WaitForSeconds(property.cooldown);
		enemy.SendMessage("onGeneratorFinish", this);
	}
}
