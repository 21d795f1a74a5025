/*
 * Drives one skill slot. clearButton empties the slot and disables its HTOButton, while
 * updateSprite fills the icon, background and amount and enables it. hasSkill records which of the
 * two ran last, so setUIEnable can't turn on an empty slot.
 */
using UnityEngine;

public class SkillButton:MonoBehaviour{
	public tk2dSprite icon;
	public tk2dSprite bg;
	public tk2dSprite cd;
	public tk2dTextMesh amountLabel;
	
	protected HTOButton btn;
	
	protected float cdHeight;
	
	protected bool hasSkill;
	
	protected void Awake(){
		// The full height is captured before any updateCD call shrinks the cooldown sprite.
		cdHeight = cd.scale.y;
		btn = gameObject.GetComponent<HTOButton>();
	}
	
	public void clearButton(string iconSpriteCollectionName, string bgSpriteName){
		hasSkill = false;
		
		btn.enabled = false;
		icon.gameObject.active = false;
		cd.gameObject.active = false;
		amountLabel.gameObject.active = false;
		
		TK2DUtility.sharedInstance.changeSprite(bg, iconSpriteCollectionName, bgSpriteName);
	}
	
	public void updateSprite(string iconSpriteCollectionName, string iconSpriteName, string bgSpriteName, int amount){
		hasSkill = true;
		
		btn.enabled = true;
		icon.gameObject.active = true;
		cd.gameObject.active = true;

		TK2DUtility.sharedInstance.changeSprite(icon, iconSpriteCollectionName, iconSpriteName);
		
		updateAmount(amount);
		
		TK2DUtility.sharedInstance.changeSprite(bg, iconSpriteCollectionName, bgSpriteName);
	}
	
	public void updateAmount(int amount){
		amountLabel.text = string.Empty + amount;
		amountLabel.Commit();
	}
	
	public void updateCD(float ratio){
		// Height scales from the height stored in Awake: a ratio of 0.5 gives half, and 0 hides it
		// vertically.
		cd.scale = new Vector3(cd.scale.x, (cdHeight * ratio), 1);
	}
	
	public void setUIEnable(bool isEnable){
		btn.enabled = (isEnable && hasSkill);
	}
}
