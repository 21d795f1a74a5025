/*
 * Runs the Xangor dragon stage. The dragon is built, placed, initialized and shown when the
 * components are set. Its attack cycle starts after the start animation. The event points it
 * creates or removes for fires are registered or deregistered with the stage, and the dragon's
 * dismissal wins the stage.
 */
using UnityEngine;
using System.Collections.Generic;

public class XangorDragonStage : StandardStage {
	public Transform xangorDragonPos;
	
	protected XangorDragon xangorDragon;
	
	public override void setComponentList(StageComponentList list){
		base.setComponentList(list);
		xangorDragon = ((XangorDragonEnemyGenerator)enemyGenerator).getXangorDragon();
		xangorDragon.transform.position = xangorDragonPos.position;
		xangorDragon.onInit();
		xangorDragon.showUp();
		
		xangorDragon.onCreateEventPoints += onXDCreateEventPoints;
		xangorDragon.onRemoveEventPoint += onXDRemoveEventPoint;
	}
	
	protected override void onStartAnimationEnd(){
		base.onStartAnimationEnd();
		xangorDragon.attack();
	}
	
	protected void onXDCreateEventPoints(List<EventPoint> points){
		registerEventPoints(points);
	}
	
	protected void onXDRemoveEventPoint(List<EventPoint> points){
		deregisterEventPoints(points);
	}
	
	/// <summary>
	/// Only the dragon's dismissal is handled here.
	/// </summary>
	protected override void onEnemyDismissed(Enemy enemy){
		if(enemy == xangorDragon){
			winGame();
		}
	}
}
