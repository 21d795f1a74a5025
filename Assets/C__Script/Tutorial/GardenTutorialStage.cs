/*
 * On a first try (level not yet passed), the stage becomes a tutorial. Skill slot 0 is emptied and
 * disabled until wave 1. Tips are attached to the first two wave-0 enemies, and one more goes on
 * the skill button in wave 1. The attacker stays off until a skill is used. Quit and exit buttons
 * are grayed out.
 */
using UnityEngine;
using System.Collections.Generic;

public class GardenTutorialStage : StandardStage {

	protected GameObject tipPrefab;
	
	protected bool firstTry;
	protected int tipCount;
	protected bool disableAttacker;
	
	protected List<GameObject> tips = new List<GameObject>();
	
	protected override void OnInit(){
		base.OnInit();
		firstTry = !levelStatus.isPassed;
		if(firstTry){
			player.resetDefaultConsumable();
			skillButtons[0].clearButton("StageSpriteCollection", "PU_itembg_d");
			skillButtons[0].GetComponent<HTOButton>().enabled = false;
			tipPrefab = (GameObject)LocalResources.sharedInstance.load("TutorialStageTip");
		}
	}
	
	protected override void restartGenerator(){
		base.restartGenerator();
		// Wave 1 is where the skill slot is restored, filled from equipped skill 0 with its
		// cooldown reset.
		if(firstTry && enemyGenerator.getCurrentWaveIndex()==1){
			Skill skill = player.getEquipedSkillAt(0);
			skillButtons[0].GetComponent<HTOButton>().enabled = true;
			skillButtons[0].updateSprite(skill.getSpriteCollectionName(), skill.skillDefProperty.iconSpriteName, "PU_itembg_c", skill.amount);
			skillButtons[0].updateCD(0);
		}
	}
	
	public override void enemyGeneratedAt(int index, Enemy enemy){
		base.enemyGeneratedAt(index, enemy);
		if(firstTry){
			SimpleEnemyGenerator g = (SimpleEnemyGenerator)enemyGenerator;
			if(g.getCurrentWaveIndex()==0){
				// tipCount is shared across waves. Wave 0 stops at 2, so wave 1 can add only one
				// more before reaching 3.
				if(tipCount >= 2){
					return;
				}
				tipCount ++;
				GameObject tip = (GameObject)Instantiate(tipPrefab);
				tip.transform.parent = enemy.transform;
				tip.transform.localPosition = new Vector3(0, 0.1374116f, -1.5f);
				tips.Add(tip);
			}else if(g.getCurrentWaveIndex()==1){
				if(tipCount >= 3){
					return;
				}
				tipCount++;
				GameObject tip = (GameObject)Instantiate(tipPrefab);
				tip.transform.parent = skillButtons[0].transform;
				tip.transform.localPosition = new Vector3(0, 0, -1.0f);
				// disableAttacker is kept so that closing the pause menu turns the attacker off
				// again.
				disableAttacker = true;
				attacker.setIsEnabled(false);
				tips.Add(tip);
			}
		}
	}
	
	protected void clearTips(){
		foreach(GameObject tip in tips){
			Destroy(tip);
		}
		tips.Clear();
	}
	
	/// <summary>
	/// In wave 0, dismissing any enemy removes every tip.
	/// </summary>
	protected override void onEnemyDismissed(Enemy enemy){
		SimpleEnemyGenerator g = (SimpleEnemyGenerator)enemyGenerator;
		if(g.getCurrentWaveIndex()==0){
			clearTips();
		}
		base.onEnemyDismissed(enemy);
	}
	
	/// <summary>
	/// Using a skill clears the tips and stops the pause menu from disabling the attacker again.
	/// </summary>
	protected override void evaluateSkill (int index){
		base.evaluateSkill(index);
		clearTips();
		disableAttacker = false;
	}
	
	public override void setDisplayPauseMenu(bool isDisplay){
		base.setDisplayPauseMenu(isDisplay);
		if(firstTry){
			if(isDisplay){
				GameObject obj = pauseUI.transform.Find("quit").gameObject;
				obj.GetComponent<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
				obj.GetComponent<HTOButton>().enabled = false;	
			}else if(disableAttacker){
				attacker.setIsEnabled(false);
			}
		}
	}
	
	/// <summary>
	/// Exit is always grayed. After a loss, inventory is grayed too, leaving retry. After a win,
	/// retry is grayed and the inventory hint is spawned.
	/// </summary>
	protected override void showEndStagePanel(){
		base.showEndStagePanel();
		
		if(firstTry){
			GameObject obj = endStagePanel.transform.Find("exit").gameObject;
			obj.GetComponent<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
			obj.GetComponent<HTOButton>().enabled = false;
			if(!isWinning){
				obj = endStagePanel.transform.Find("inventory").gameObject;
				obj.GetComponent<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
				obj.GetComponent<HTOButton>().enabled = false;
			}else{
				obj = endStagePanel.transform.Find("retry").gameObject;
				obj.GetComponent<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
				obj.GetComponent<HTOButton>().enabled = false;
				Instantiate(LocalResources.sharedInstance.load("GardenTutorial_InvHint"));
			}
		}
	}
}
