/*
 * Draws a bonus enemy as a single tk2d sprite instead of an animated model. Each event first stops
 * any running tween, sprite animation and showUp coroutine, then starts its own effect. showUp
 * plays a bounce, warn a looping blink, and die a fade-and-grow with an optional sound. Only die
 * reports a length, 0.2 seconds, which the owner waits on before dismissing. The sprite's
 * transform is the only weak point, and speed changes and transform lookups are ignored.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BonusEnemyAnimation : EnemyAnimation
{
	public class BonusEnemyAnimationProperty
	{
		public string spriteName;
		public string sfxName;
	}
	
	public const float dieAnimationDuration = 0.2f;
	
	/// <summary>
	/// Resting offset of the sprite above its parent, restored at every showUp.
	/// </summary>
	protected Vector3 spritePos = Vector3.up * 0.1f;
	
	protected tk2dSprite sprite;
	
	private BonusEnemyAnimationProperty property {
		get {
			return (BonusEnemyAnimationProperty)_property;
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(BonusEnemyAnimationProperty);
	}
	
	public override string getName()
	{
		return property.spriteName;
	}
	
	public override string getSpriteCollectionName()
	{
		return "StageSpriteCollection";
	}
	
	public override void onInit()
	{
		// The sprite is created here without calling the base. It is parented to this object so it
		// moves with the enemy.
		sprite = TK2DUtility.sharedInstance.createSprite(getSpriteCollectionName(), property.spriteName);
		sprite.transform.parent = transform;
	}
	
	public override void setAnimationSpeed(string eventName, float speed)
	{
		// do nothing
	}
	
	public override Transform findTransform(string path)
	{
		return null;
	}
	
	public override float eventAnimationLength(string eventName)
	{
		if (eventName == "die") {
			return dieAnimationDuration;
		}
		
		return 0;
	}

	public override void receiveEvent(string eventName)
	{
		// Stopping everything first keeps effects from stacking. Events with no case, such as
		// dismiss, just leave the sprite stopped.
		iTween.Stop(sprite.gameObject);
		SpriteAnimationPlayer.stop(sprite);
		// StopCoroutine by name only stops coroutines started by name, which is why showUp is
		// started with a string.
		StopCoroutine("showUpAnimation");
		
		switch (eventName) {
		case "showUp": StartCoroutine("showUpAnimation"); break;
		case "warn": warnAnimation(); break;
		case "die": dieAnimation(); break;
		}
	}
	
	protected IEnumerator showUpAnimation()
	{
		float halfTime = 0.3f;
		
		sprite.color = new Color(1, 1, 1, 1);
		sprite.transform.localPosition = spritePos;
		
		// The sprite rises 0.1 over 0.3 s easing out, then falls 0.1 over 0.3 s easing in, ending
		// back at spritePos.
		sprite.scale = new Vector3(1.6f, 1.6f, 1);
		iTween.MoveBy(sprite.gameObject, iTween.Hash("y", 0.1f, "easetype", iTween.EaseType.easeOutQuad, "time", halfTime));
		yield return new WaitForSeconds(halfTime);
		iTween.MoveBy(sprite.gameObject, iTween.Hash("y", -0.1f, "easetype", iTween.EaseType.easeInQuad, "time", halfTime));
	}
	
	public void warnAnimation()
	{
		// Keyframes at 0.2 s (clear) and 0.4 s (white) loop, so the sprite blinks until the next
		// event stops it.
		float frameTime = dieAnimationDuration;
		
		SpriteAnimationPlayer.create(sprite, new SpriteAnimationDef()
			{ isLoop = true, frames = new List<SpriteAnimationFrame>()
				{
					new SpriteAnimationFrame() { time = frameTime, color = Color.clear },
					new SpriteAnimationFrame() { time = frameTime * 2, color = Color.white },
				}
			});
	}
	
	public void dieAnimation()
	{
		if (property.sfxName != null) {
			Utility.playOneShot(property.sfxName);
		}
		
		// Fades to transparent and grows to 1.3 times its size over the same 0.2 seconds that
		// eventAnimationLength reports for die.
		SpriteColorAnimationPlayer.create(sprite, dieAnimationDuration, new Color(1, 1, 1, 0));
		
		SpriteScaleAnimationPlayer.create(sprite, dieAnimationDuration, sprite.scale * 1.3f);
	}
	
	public override List<Transform> getWeakPointTrans()
	{
		List<Transform> transList = new List<Transform>();
		transList.Add(sprite.transform);
		return transList;
	}
	
	public override void setSpeed(float speed)
	{
	}

}
