/*
 * Plays the boss's special animations. Slides tween the boss to slideLeftPos, to its mirror, or
 * back to the origin. The charge ball is a child sprite that grows and spins for chargeDuration,
 * shakes during chargeAttack and hides on charge_end. A death fade follows the base death
 * animation. eventAnimationLength returns the waits the boss coroutines rely on, and
 * shouldBackToNormal keeps slide and charge states from reverting to normal by themselves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MathiasEnemyAnimation : StandardEnemyAnimation
{
    /// <summary>
    /// Assigned as a world position, not a local one.
    /// </summary>
    public static Vector3 chargeBallPosition = new Vector3(0, 0, -0.1f);
	
	/// <summary>
	/// slide_right uses the negated value (2,0,0); both end slides return to the origin.
	/// </summary>
	public static Vector3 slideLeftPos = new Vector3(-2, 0, 0);
	public static Vector3 rotationalSpeed = new Vector3(0, 0, 180); // 角速度
	
	public const float slideTime = 0.6f;	// 移动一个屏幕的时间
	/// <summary>
	/// Default value; Mathias.chargeAttack overwrites it with the current HP stage's chargeDuration
	/// before each charge.
	/// </summary>
	public float chargeDuration = 5; // 充能的时间
	public const float chargeAttackDuration = 2;
	
	public const float dieFadeOutduration = 1;
	
	public new class MathiasEnemyAnimationProperty:StandardEnemyAnimationProperty
	{
		public string chargeBallSpriteName; // 手动填
	}

	private MathiasEnemyAnimationProperty property
	{
		get
		{
			return (MathiasEnemyAnimationProperty)_property;
		}
	}
	
	public override Type getPropertyType ()
	{
		return typeof(MathiasEnemyAnimationProperty);
	}
	
	protected tk2dSprite chargeBall;
	public Transform getChargeBallTrans()
	{
		return chargeBall.transform;
	}
	
	public override void onInit ()
	{
		base.onInit ();
		
		// The sprite is created once and parented to the boss, then hidden on showUp and shown on
		// charge.
		chargeBall = TK2DUtility.sharedInstance.createSprite(getSpriteCollectionName(), property.chargeBallSpriteName);
		chargeBall.transform.parent = this.transform;
	}
	
	// 从Mathias继承下来的低级状态不计算到这里
	public override bool shouldBackToNormal(string eventName)
	{
		// Returning false keeps these states active after their length passes instead of going
		// back to normal.
		switch(eventName)
		{
		case "slide_left":
		case "slide_right":
		case "charge":
		case "charge_end":
			return false;
		default:
			return base.shouldBackToNormal (eventName);
		}
	}
		
    public override float eventAnimationLength(string eventName)
    {
        switch (eventName)
        {
            case "slide_left":
                return slideTime;
            case "slide_right":
                return slideTime;
			case "slide_left_end":
				return slideTime;
			case "slide_right_end":
				return slideTime;
			case "charge":
				return chargeDuration;
			case "charge_end":
				return 0;
			case "chargeAttack":
				return chargeAttackDuration;
			case "die":
				// Adds the fade-out so callers waiting on "die" also wait through the fade.
				return base.eventAnimationLength(eventName) + dieFadeOutduration;
            default:
                return base.eventAnimationLength(eventName);
        }
    }
	
	// StandardEnemy继承来的动作属于基本状态下的动作，有可能receiveEvent之前处在某些状态下，而不是NormalSate。
	// 接下来覆写一些特殊的动作
	protected override void playAnimation (string eventName)
	{
        // Cases that return skip base.playAnimation; showUp and die break, so the base animation
        // plays as well.
        switch (eventName)
        {
			case "showUp":
				chargeBall.gameObject.active = false;
				break;
			case "slide_left":
				iTween.MoveTo(gameObject, iTween.Hash("position", slideLeftPos, "time", slideTime, "easetype", iTween.EaseType.linear));
                return;
			case "slide_right":
				iTween.MoveTo(gameObject, iTween.Hash("position", -slideLeftPos, "time", slideTime, "easetype", iTween.EaseType.linear));
                return;
			case "slide_left_end":
				iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero, "time", slideTime, "easetype", iTween.EaseType.linear));
				return;
			case "slide_right_end":
				iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero, "time", slideTime, "easetype", iTween.EaseType.linear));
				return;
			case "charge":
				chargeBall.gameObject.active = true;
				chargeBall.transform.position = chargeBallPosition;
				
				chargeBall.transform.localScale = new Vector3(0.1f, 0.1f, 1);
				// Scales from 0.1 to 2 over the charge. The rotation amount is speed × time, such
				// as 180 × 5 = 900 degrees, so the spin rate stays 180°/s for any duration.
				iTween.ScaleTo(chargeBall.gameObject, new Vector3(2, 2, 1), chargeDuration);
				iTween.RotateAdd(chargeBall.gameObject, iTween.Hash("amount", rotationalSpeed * chargeDuration,
					"time", chargeDuration, "easeType", iTween.EaseType.linear));
				
				return;
			case "charge_end":
				// Stopping the tweens first keeps them from running on the hidden sprite.
				iTween.Stop(chargeBall.gameObject);
				chargeBall.gameObject.active = false;
				return;
			case "chargeAttack":
				// shake
				iTween.Stop(chargeBall.gameObject);
				chargeBall.transform.localScale = new Vector3(2, 2, 1);
				iTween.ShakePosition(chargeBall.gameObject, new Vector3(0.1f, 0.1f, 0), chargeAttackDuration);
				
				return;
			case "die":
				StartCoroutine(dieAnimation());
				break;
        }
		
		base.playAnimation (eventName);
	}
	
	protected IEnumerator dieAnimation()
	{
		// StandardEnemyAnimation
		float animationLength = base.eventAnimationLength("die");
        // Waits only the base death length, then fades the first sprite to transparent over
        // dieFadeOutduration.
        yield return new WaitForSeconds(animationLength);
		
        // sprites has been set in StandardEnemyAnimation.playAnimation as the first element of sprites
		SpriteColorAnimationPlayer.create(sprites[0], dieFadeOutduration, new Color(1, 1, 1, 0));
		
		// StandardEnemy.die已经disable掉了所有的EventPoints，所以在时间点上不需要紧凑交错
	}
}
