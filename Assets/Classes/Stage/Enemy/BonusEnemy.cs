/*
 * A pickup-style enemy that cannot be harmed: any hit through reduceHPAt grants its bonus instead
 * of dealing damage. After showUp a timer counts up while attacking is not paused. At 70% of
 * dismissDelay it sends a warn event, and at the full delay it dismisses itself. Its animation
 * component is resolved from animationPointer in onInit before the base init runs, and the
 * pointer's string also serves as its ID. isDismissed stops the timer and makes later hits do
 * nothing until the next showUp.
 */
using UnityEngine;
using System;

public class BonusEnemy : Enemy
{
	public const int BonusType_Money = 0;
	public const int BonusType_HP = 1;
	
	/// <summary>
	/// Example: with dismissDelay 10 the warning starts at 7 seconds.
	/// </summary>
	public const float dismissWarningTimeRatio = 0.7f;
	
	public class BonusEnemyProperty : EnemyProperty
	{
		public int bonusType;
		public int amount;
		public float dismissDelay;
		
		public PropertyComponentPointer animationPointer;
	}
	
	protected bool isDismissed;
	
	protected float dismissDelayTime;
	
	protected bool isWarning;
	
	private BonusEnemyProperty property {
		get {
			return (BonusEnemyProperty)_property;
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(BonusEnemyProperty);
	}
	
	public override string getID()
	{
		return property.animationPointer.str;
	}
	
	public override string getName()
	{
		return enemyAnimation.getName();
	}
	
	public override bool invulnerable
	{
		get {
			return true;
		}
	}
	
	public override void onInit()
	{
		EnemyAnimation bonusEnemyAnimation = (EnemyAnimation)getComponentBy(property.animationPointer);
		setEnemyAnimation(bonusEnemyAnimation);
		
		base.onInit();
	}
	
	protected override void Update()
	{
		base.Update();
		
		if (!isDismissed) {
			updateDismissDelay();
		}
	}
	
	public override void showUp()
	{
		base.showUp();
		
		isDismissed = false;
		
		enemyAnimation.receiveEvent("showUp");
		
		dismissDelayTime = 0;
	}
	
	protected void updateDismissDelay()
	{
		// A negative timer turns the countdown off entirely.
		if (dismissDelayTime < 0) {
			return;
		}
		
		float deltaTime = Time.deltaTime;
		// Time spent with attacking paused does not count toward dismissal.
		if (!isAttackingPaused) {
			dismissDelayTime += deltaTime;
		}
		
		if (!isWarning && dismissDelayTime >= property.dismissDelay * dismissWarningTimeRatio) {
			isWarning = true;
			
			enemyAnimation.receiveEvent("warn");
		}
		
		if (dismissDelayTime >= property.dismissDelay) {
			dismiss();
		}
	}
	
	public override void reduceHPAt(object source, float damage, EventPoint eventPoint)
	{
		if (isDismissed) {
			return;
		}
		
		// The damage amount is ignored; the first hit collects the bonus.
		onDie();
	}
	
	protected override void onDie()
	{
		isDismissed = true;
		
		gainBonus();
		
		enemyAnimation.receiveEvent("die");
		
		// Dismissal waits for the length of the die animation, so the collect effect can finish
		// first.
		StartCoroutine(waitForDismiss(enemyAnimation.eventAnimationLength("die")));
	}
	
	protected void gainBonus()
	{
		switch (property.bonusType) {
		// A bonusType other than these two grants nothing.
		case BonusType_Money: stage.gainMoney(property.amount); break;
		case BonusType_HP: stage.gainHP(property.amount); break;
		}
	}
	
	public override void dismiss()
	{
		isDismissed = true;
		
		enemyAnimation.receiveEvent("dismiss");
		
		base.dismiss();
	}
	
	/// <summary>
	/// Empty overrides, because a bonus enemy has no attack cycle to stop or reset.
	/// </summary>
	public override void stopAttacking()
	{
	}
	
	public override void resetAttacking()
	{
	}
	
}
