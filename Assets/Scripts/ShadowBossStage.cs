/*
 * Runs a stage in which a shadow boss waits while ordinary enemies are generated behind a
 * darkening shadow cover. When winGame is reached, the stage wins only if the boss is already
 * going to die. Otherwise the cover clears and the boss is unblocked. Hitting the boss restarts
 * the generator and darkens the cover again, and the boss's dismissal wins the stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShadowBossStage : StandardStage {
	public tk2dSprite shadowCover;
	public Transform shadowBossPos;
 
	protected ShadowBoss shadowBoss;
	
	/// <summary>
	/// The boss is created, registered and placed here, before startGame calls its showUp.
	/// </summary>
	public override void setComponentList(StageComponentList list){
		base.setComponentList(list);
		shadowBoss = ((ShadowBossEnemyGenerator)enemyGenerator).getShadowBoss();
		registerEventPoints(shadowBoss.eventPoints);
		shadowBoss.transform.position = shadowBossPos.position;
	}
	
	protected override void startGame(){
		base.startGame();
		shadowBoss.showUp();
	}
	
	protected override void startGenerator(){
		StartCoroutine(shadowCoverAnimation());
		base.startGenerator();
	}
	
	/// <summary>
	/// Fades the cover toward transparent black, then 0.5 s later fades it to opaque black.
	/// </summary>
	protected IEnumerator shadowCoverAnimation(){
		SpriteColorAnimationPlayer.create(shadowCover, 0.2f, new Color(0,0,0,0));
		yield return new WaitForSeconds(0.5f);
		SpriteColorAnimationPlayer.create(shadowCover, 0.8f, new Color(0,0,0,1));
	}
	
	protected override bool shouldPlayAnimationOnAutoPauseEnd(){
		return false;
	}
	
	/// <summary>
	/// A win that arrives while the boss is alive becomes a reveal instead: the cover fades out and
	/// the boss stops blocking.
	/// </summary>
	protected override void winGame(){
		if(shadowBoss.isGoingToDie()){
			base.winGame();
		}else{
			SpriteColorAnimationPlayer.create(shadowCover, 0.5f, new Color(0,0,0,0));
			shadowBoss.setIsBlocking(false);
		}		
	}
	
	/// <summary>
	/// A hit on the boss sends the stage back into the generating phase, with a fresh generator and
	/// a dark cover.
	/// </summary>
	protected override void onEnemyAttacked(Enemy enemy){
		base.onEnemyAttacked(enemy);
		if(enemy == shadowBoss){
			enemyGenerator.reset();	
			enemyGenerator.setIsGenerating(true);
			StartCoroutine(shadowCoverAnimation());		
		}
	}
	
	protected override void onEnemyDismissed(Enemy enemy){
		base.onEnemyDismissed(enemy);
		if(enemy == shadowBoss){
			winGame();
		}
	}
}
