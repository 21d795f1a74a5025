/*
 * Runs a boss whose body is split into separate part enemies. Each part is cloned from a component
 * pointer when the animation is assigned. Exactly one incomplete part is highlighted at a time.
 * The first pick happens after the showUp animation length, later picks come from Update every
 * swapHighlightInterval seconds, and an immediate re-pick happens when the highlighted part
 * completes. Parts report back through onPartCompleted, and the boss dies once no part is left
 * incomplete.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RockDragon : StandardEnemy {
	public class RockDragonProperty : StandardEnemyProperty{
		public float highlightedDamageFactor;
		/// <summary>
		/// Seconds a part stays highlighted before updateHighlight picks another one.
		/// </summary>
		public float swapHighlightInterval = 1f;
	}
	
	RockDragonProperty property{
		get{ return (RockDragonProperty)_property; }
	}
	
	public override Type getPropertyType(){
		return typeof(RockDragonProperty);
	}
	
	/// <summary>
	/// Time.time of the last random pick. It is set to -1 to block updateHighlight until
	/// delayFirstHighlight makes the first pick.
	/// </summary>
	protected float chooseHighLightedTime;
	
	protected override void Update(){
		base.Update();
		updateHighlight();
	}
	
	protected override void setEnemyAnimation(EnemyAnimation ea){
		base.setEnemyAnimation(ea);

		RockDragonAnimation rda =(RockDragonAnimation)enemyAnimation;
		for(int i = 0 ;i<rda.getPartCount(); i++){
			PropertyComponentPointer pointer = new PropertyComponentPointer();
			pointer.pointerType= "relative";
			// Relative pointer indices start at 1 here, so part i comes from component i+1.
			pointer.index = i+1;

			// The clone skips onInit so the attribute, damage factor and owning dragon can be set
			// first; part.onInit is called only after them.
			RockDragonPart part =(RockDragonPart)getComponentBy(pointer).cloneWithoutOnInit(); 
			parts.Add(part);
			rda.setEnemyToPart(part, i);
			
			RockDragonPart.RockDragonPartProperty partProperty= (RockDragonPart.RockDragonPartProperty)part.getProperty();
			partProperty.attribute = property.attribute;
			
			part.highlightedDamageFactor = property.highlightedDamageFactor;
			part.setRockDragon(this);
			part.onInit();
			
			// Part event points are copied into the dragon's own list, so whoever registers the
			// dragon's eventPoints also receives every part's points.
			foreach(EventPoint ep in part.eventPoints){
				_eventPoints.Add(ep);
			}
		}
	}
	
	protected List<RockDragonPart> parts = new List<RockDragonPart>();
	protected List<RockDragonPart> incompleteParts = new List<RockDragonPart>();
	
	public override void showUp(){
		base.showUp();
		foreach(RockDragonPart part in parts){
			part.showUp();
		}
		
		// Every part counts as incomplete again on each showUp.
		incompleteParts.Clear();
		incompleteParts.AddRange(parts);
		
		prevHighlightedPart = null;
		StartCoroutine(delayFirstHighlight());
	}
	
	
	protected IEnumerator delayFirstHighlight(){
		chooseHighLightedTime=-1;
		yield return new WaitForSeconds(enemyAnimation.eventAnimationLength("showUp"));
		chooseHighLighted ();
	}
	
	public void onPartCompleted(RockDragonPart rockDragonPart){
		incompleteParts.Remove(rockDragonPart);
		
		// Once the list is empty the boss dies; a following chooseHighLighted call then returns at
		// once because nothing is left.
		if(incompleteParts.Count == 0){
			die();
		}
		
		if(rockDragonPart.getHighLighted()){
			chooseHighLighted();
		}
	}
	
	protected RockDragonPart prevHighlightedPart;
	
	protected void chooseHighLighted(){
		if(incompleteParts.Count == 0){
			return;
		}
		
		// With a single part left, that part is highlighted and the timer is not restarted;
		// updateHighlight also stops swapping at a count of one or less.
		if(incompleteParts.Count == 1){
			var lonePart = incompleteParts[0] ;
			if(!lonePart.getHighLighted() ){
				lonePart.setHighLighted(true);
			}
			return;
		}
		
		RockDragonPart part;
		// Rerolls until the pick differs from the previous highlight. This ends because at least
		// two parts remain here.
		do{
			int index = UnityEngine.Random.Range(0, incompleteParts.Count);
			part= incompleteParts[index];
		}while(part == prevHighlightedPart);
		
		if(prevHighlightedPart != null){
			prevHighlightedPart.setHighLighted(false);
		}

		part.setHighLighted(true);
		prevHighlightedPart = part;
		
		chooseHighLightedTime= Time.time;
	}
	
	protected void updateHighlight(){
		if(incompleteParts.Count <=1 || chooseHighLightedTime < 0){
			return ;
		}
		float activeTime= Time.time - chooseHighLightedTime;
		if(activeTime>property.swapHighlightInterval){
			chooseHighLighted();
			// Carries over the overshoot so swaps don't drift. For example, with an interval of 1
			// and activeTime 1.3, the new start is Time.time minus 0.3.
			chooseHighLightedTime = Time.time - activeTime % property.swapHighlightInterval;
		}
	}
}
