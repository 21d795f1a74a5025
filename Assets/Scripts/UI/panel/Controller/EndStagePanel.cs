/*
 * Shows the end-of-stage results dialog and animates an experience bar across any level-ups. Awake
 * hides the panel, hooks the tap handler, records the full bar width from the shadow sprite's x
 * scale and preloads the sounds. displayResult fills the labels, turns the level and experience
 * values into a starting fill ratio and a total gain measured in whole bars, then starts
 * expAnimation. The coroutine shrinks the shadow one bar at a time and shows the level-up sprite
 * each time a bar fills. A tap during the animation calls stopAnimation to jump to the final
 * state, and a later tap on inventory, retry or exit reports that name through onPanelDismiss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndStagePanel:MonoBehaviour {
	/// <summary>
	/// Bars per second: a full bar takes 1 / 0.5 = 2 seconds, and the same value is the pause
	/// before the first fill.
	/// </summary>
	public const float expBarSpeed = 0.5f;
	
	public delegate void OnPanelDismiss(string btnName);
	public OnPanelDismiss onPanelDismiss;
	
	public tk2dTextMesh kill;
	public tk2dTextMesh combo;
	public tk2dTextMesh moneyLabel;
	public tk2dTextMesh money;
	public tk2dTextMesh timeLabel;
	public tk2dTextMesh time;
	public tk2dTextMesh expLabel;
	public tk2dTextMesh exp;
	public tk2dTextMesh expTip;
	public tk2dTextMesh gradeName;
	public tk2dSprite gradeIcon;
	
	public tk2dSprite expBarShadow;
	public tk2dSprite levelUp;
	
	/// <summary>
	/// Width of a fully covered bar; the shadow covers the unfilled part, so its x scale is (1 -
	/// ratio) * expBarLength.
	/// </summary>
	public float expBarLength;
	protected float initExpRatio;
	protected float expGainRatio;
	protected float expMoveTo;
	
	protected bool isAnimating;
	
	protected void Awake(){
		gameObject.SetActiveRecursively(false);
		
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onUITouchTapped;
		
		expBarLength = expBarShadow.scale.x;
		
		Utility.loadSFX("Ranking");
		Utility.loadSFX("Level_Bar_Up");
		Utility.loadSFX("levelup");
	}
	
	protected void OnDestroy(){
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onUITouchTapped;	
	}
	
	public void displayResult(int killCount, int comboCount, int grade, int prevGrade, int moneyGain, int duration, int expGain, 
		float previousLevel, float previousExpReq, float previousExp, float currLevel, float currExpReq, float currExp){
		
		Utility.playOneShot("Ranking");
		
		gameObject.SetActiveRecursively(true);
		
		levelUp.gameObject.active = false;
		
		// Without a grade, the time is blanked, the grade icon uses a placeholder sprite and the
		// money row is labelled as a reward.
		bool displayFull = grade != LevelStatus.NO_GRADE;
		bool prevIsFirstClear = prevGrade == LevelStatus.NO_GRADE;
		
		kill.text = string.Empty + killCount;
		kill.Commit();
		
		combo.text = string.Empty + comboCount;
		combo.Commit();
		
		money.text = string.Empty + moneyGain;
		money.Commit();
		
		expTip.gameObject.active = false;
		if(expGain == 0){
			expLabel.gameObject.active = false;
			exp.gameObject.active = false;
			if(prevGrade != 0){
				expTip.gameObject.active = true;
			}
		}else{
			exp.text = string.Empty + expGain;
			exp.Commit();
		}
		
		time.text = displayFull ? Utility.displayTime(duration) : string.Empty;
		time.Commit();
		timeLabel.gameObject.active = displayFull;
		
		if(!displayFull){
			moneyLabel.text = "REWARD";
			moneyLabel.Commit();
			
			TK2DUtility.sharedInstance.changeSprite(gradeIcon, "areamap_ui_0");
			
			gradeName.text = string.Empty;
            gradeName.Commit();
		}else{
			TK2DUtility.sharedInstance.changeSprite(gradeIcon, LevelStatus.gradeSpriteNames[grade]);
			if(prevIsFirstClear){
				moneyLabel.text = "LEVEL BOUNS";
				moneyLabel.Commit();
				
				gradeName.text = "MEET GRADE " + LevelStatus.gradeNames[grade] + ":";
                gradeName.Commit();
			}else{
				moneyLabel.text = "PRIZE";
				moneyLabel.Commit();
				
				gradeName.text = "FROM " + LevelStatus.gradeNames[prevGrade] + " TO " + LevelStatus.gradeNames[grade] + ":";
                gradeName.Commit();
			}
		}

		gradeName.gameObject.active = false;
		
		transform.Find("dialog/combo label").gameObject.active = false;
		combo.gameObject.active = false;
		
		// A zero requirement starts the bar full, so a level-up then adds 1 - 1 = 0 for the first
		// bar.
		if(previousExpReq == 0){
			initExpRatio = 1f;
		}else{
			initExpRatio = previousExp / previousExpReq;
		}
		
		// Gain is counted in bars. Example: 30 of 100 before (0.3), going from level 2 to 4 with
		// 20 of 200: 0.7 + 0.1 + 1 = 1.8.
		expGainRatio = 0;
		// A zero current requirement leaves the gain at 0, so the bar does not move.
		if(currExpReq != 0){
			if(currLevel > previousLevel){
				expGainRatio += 1f - initExpRatio;
				expGainRatio += currExp / currExpReq;
				expGainRatio += currLevel - previousLevel - 1;
			}else{
				expGainRatio += (currExp - previousExp) / currExpReq;
			}	
		}

		// Started by name so stopAnimation can end it with StopCoroutine("expAnimation").
		StartCoroutine("expAnimation");
	}
	
	protected IEnumerator expAnimation(){
		isAnimating = true;
		
		bool isFirst = true;
		
		do{
			levelUp.gameObject.active = false;
		
			// Each pass fills at most to the end of one bar. With 0.3 and 1.8: the first pass
			// fills 0.7 (1.1 left), the second fills 1 (0.1 left), and the third stops at 0.1.
			expMoveTo = Mathf.Min(initExpRatio + expGainRatio, 1);
			float expMove = expMoveTo - initExpRatio;
			expGainRatio -= expMove;
			
			Vector3 s = expBarShadow.scale;
			s.x =  (1f - initExpRatio) * expBarLength;
			expBarShadow.scale = s;
			
			// With nothing to move, the loop exits after drawing the starting width.
			if(expMove == 0f){
				break;
			}
			
			if(isFirst){
				isFirst = false;
				yield return new WaitForSeconds(expBarSpeed);
			}
			
			float duration = expMove / expBarSpeed;
			
			s.x = (1f - expMoveTo) * expBarLength;
			SpriteScaleAnimationPlayer.create(expBarShadow, duration, s);
			
			Utility.playMusic("Level_Bar_Up", true);
			yield return new WaitForSeconds(duration);
			Utility.stopMusic();
			
			// Reaching the end of the bar counts as a level-up and adds a one-second pause before
			// the next bar starts from empty.
			if(expMoveTo == 1f){
				levelUp.gameObject.active = true;
				Utility.playOneShot("levelup");
				yield return new WaitForSeconds(1f);
			}
			
			initExpRatio = 0;
		}while(expMoveTo == 1f && expGainRatio > 0f);
		
		isAnimating = false;
	}
	
	public void stopAnimation(){
		if(!isAnimating){
			return;
		}
		
		isAnimating = false;
		
		StopCoroutine("expAnimation");
		
		Utility.stopMusic();
		
		SpriteScaleAnimationPlayer.stop(expBarShadow);
		Vector3 s = expBarShadow.scale;
		// The final fill is the current target plus what remains, wrapped to one bar: target 1
		// with 0.1 left gives 0.1. A zero result means the run ended exactly on a full bar, so it
		// is drawn full with the level-up sprite shown.
		expMoveTo = (expMoveTo + expGainRatio) % 1;
		if(expMoveTo == 0){expMoveTo = 1f;}
		s.x = (1f - expMoveTo) * expBarLength;
		expBarShadow.scale = s;
		
		if(expMoveTo == 1f){
			levelUp.gameObject.active = true;
		}else{
			levelUp.gameObject.active = false;
		}
	}
	
	protected void onUITouchTapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos){
		// The first tap during the animation only skips it, so a dismiss needs a later tap.
		if(isAnimating){
			stopAnimation();
			return;
		}
		
		bool doDispose = targetHTO.name == "inventory" || targetHTO.name == "retry" || targetHTO.name == "exit";
		if(doDispose && onPanelDismiss != null){
			onPanelDismiss(targetHTO.name);
		}
	}
	
}
