/*
 * Runs the silver dragon stage. In OnInit the dragon is taken from the generator, hooked,
 * registered, placed, initialized and shown. Each frame the board follows the dragon's position
 * scaled by boardMoveRatio. Whenever the dragon resets its weak points, the stage swaps its
 * previously registered event points for the current ones. The dragon's dismissal wins the stage.
 */
using UnityEngine;
using System.Collections.Generic;

public class SilverDragonStage : StandardStage {
	public Transform silverDragonPos;
	public Transform board;
	public float boardMoveRatio;
	
	protected SilverDragon silverDragon;
	/// <summary>
	/// Snapshot of the event points last registered, so exactly those can be deregistered after the
	/// dragon replaces its points.
	/// </summary>
	protected List<EventPoint> oldEventPoints;
		
	protected override void OnUpdate(){
		base.OnUpdate();
		// For example, a ratio of 0.5 with the dragon at (4,2,0) puts the board at (2,1,0).
		board.position = silverDragon.transform.position * boardMoveRatio;
	}	
	
	protected override void OnInit(){
		base.OnInit();
		silverDragon = ((SilverDragonEnemyGenerator)enemyGenerator).getSilverDragon();
		silverDragon.onResetWeakPoints += onSDResetWeakPoints;
		registerEventPoints(silverDragon.eventPoints);
		// This is a separate list, so the snapshot stays as it was even if the dragon later
		// changes its own list.
		oldEventPoints = new List<EventPoint>(silverDragon.eventPoints);
		silverDragon.transform.position = silverDragonPos.position;
		silverDragon.onInit();
		silverDragon.showUp();
	}
	
	protected void onSDResetWeakPoints() {
		if(oldEventPoints != null){
			deregisterEventPoints(oldEventPoints);
		}		
		registerEventPoints(silverDragon.eventPoints);
		oldEventPoints = new List<EventPoint>(silverDragon.eventPoints);
	}

	protected override void startGame(){
		base.startGame();
		silverDragon.resetToTail();
	}

	protected override void startGenerator(){
		base.startGenerator();
		silverDragon.startMoving();
	}

	protected override void onEnemyDismissed(Enemy enemy){
		base.onEnemyDismissed(enemy);
		if(enemy == silverDragon){
			winGame();
		}
	}

	public override void setCombatSystemEnabled(bool isEnabled){
		base.setCombatSystemEnabled(isEnabled);
		// The dragon's attacks pause whenever the combat system is disabled and resume when it is
		// enabled.
		silverDragon.isAttackingPaused = !isEnabled;
	}
}
