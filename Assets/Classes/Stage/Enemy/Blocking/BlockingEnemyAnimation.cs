/*
 * Animation side of a blocking enemy. It remembers whether the last state event was "block" or
 * "normal", and maps showUp, block and blockBeingHit to its own clip names. The showUp and block
 * clips play once and do not return to normal on their own. When the base returns to normal while
 * blocking, the block event is replayed instead, so hit reactions end in the defense pose.
 */
using UnityEngine;
using System;

public class BlockingEnemyAnimation : StandardEnemyAnimation
{
	public class BlockingEnemyAnimationProperty : StandardEnemyAnimationProperty
	{
	}
	
	/// <summary>
	/// Starts true, matching BlockingEnemy entering the blocking state on showUp.
	/// </summary>
	protected bool isBlocking = true;
	
	private BlockingEnemyAnimationProperty property {
		get {
			return (BlockingEnemyAnimationProperty)_property;
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(BlockingEnemyAnimationProperty);
	}
	
	public override void onInit()
	{
		base.onInit();
		
		AnimationState state = animationGO.animation[getAnimationName("showUp")];
		if (state != null) {
			state.wrapMode = WrapMode.Once;
		}
		
		state = animationGO.animation[getAnimationName("block")];
		if (state != null) {
			state.wrapMode = WrapMode.Once;
		}
	}
	
	public override void receiveEvent(string eventName)
	{
		// Only these two events change the remembered state. Others, such as blockBeingHit, leave
		// it as it is.
		if (eventName == "block") {
			isBlocking = true;
		} else if (eventName == "normal") {
			isBlocking = false;
		}
		
		base.receiveEvent(eventName);
	}
	
	public override string getAnimationName(string eventName)
	{
		switch (eventName) {
		case "showUp": return "comeout1";
		case "block": return "defense";
		case "blockBeingHit": return "wounded";
		default: return base.getAnimationName(eventName);
		}
	}
	
	public override bool shouldBackToNormal(string eventName)
	{
		if (eventName == "showUp" || eventName == "block") {
			return false;
		}
		
		return base.shouldBackToNormal(eventName);
	}
	
	protected override void backToNormal()
	{
		if (isBlocking) {
			receiveEvent("block");
		} else {
			base.backToNormal();
		}
	}
}
