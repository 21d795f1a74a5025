/*
 * Adds an aim marker sprite on each weak point of a blocking animation. Markers are created in
 * onInit, one per weak-point transform and in the same order, so marker i matches weakPoints[i] on
 * the enemy. On showUp they are moved to a fixed world depth and hidden. resetAimSprites shows all
 * of them and loops a pulse between full and half opacity, and each hit hides one marker.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MultiPointEnemyAnimation : BlockingEnemyAnimation
{
	public class MultiPointEnemyAnimationProperty : BlockingEnemyAnimationProperty
	{
		public string aimSpriteName;
	}
	
	/// <summary>
	/// Fixed world z given to every marker at showUp.
	/// </summary>
	public const float aimZPos = -0.06f;
	
	protected List<tk2dSprite> aimSprites = new List<tk2dSprite>();
	
	private MultiPointEnemyAnimationProperty property {
		get {
			return (MultiPointEnemyAnimationProperty)_property;
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(MultiPointEnemyAnimationProperty);
	}
	
	public override void onInit()
	{
		base.onInit();
		
		List<Transform> trans = getWeakPointTrans();
		foreach (Transform tran in trans) {
			tk2dSprite aimSprite = TK2DUtility.sharedInstance.createSprite(getSpriteCollectionName(), property.aimSpriteName);
			aimSprites.Add(aimSprite);
			// Parented at the weak point's origin so the marker follows it.
			aimSprite.transform.parent = tran;
			aimSprite.transform.localPosition = Vector3.zero;
		}
	}
	
	public override void receiveEvent(string eventName)
	{
		base.receiveEvent(eventName);
		
		if (eventName == "showUp") {
			foreach (tk2dSprite aimSprite in aimSprites) {
				Vector3 pos = aimSprite.transform.position;
				pos.z = aimZPos;
				aimSprite.transform.position = pos;
			}
			
			hideAimSprites();
		}
	}
	
	public void resetAimSprites()
	{
		// Keyframes at 0, 0.25 and 0.5 s fade from full opacity to half, hold at half, then loop.
		SpriteAnimationDef aimAnimationDef = new SpriteAnimationDef()
		{
			isLoop = true, frames = new List<SpriteAnimationFrame>()
			{
				new SpriteAnimationFrame() { color = new Color(1, 1, 1, 1) },
				new SpriteAnimationFrame() { time = 0.25f, color = new Color(1, 1, 1, 0.5f) },
				new SpriteAnimationFrame() { time = 0.5f, color = new Color(1, 1, 1, 0.5f) },
			}
		};
		
		foreach (tk2dSprite aimSprite in aimSprites) {
			aimSprite.gameObject.active = true;
			SpriteAnimationPlayer.create(aimSprite, aimAnimationDef);
		}
	}
	
	public void hitAimSprite(int aimIndex)
	{
		// aimIndex comes from weakPoints.IndexOf on the enemy, which relies on the matching
		// creation order.
		hideAimSprite(aimSprites[aimIndex]);
	}
	
	public void hideAimSprites()
	{
		foreach (tk2dSprite aimSprite in aimSprites) {
			hideAimSprite(aimSprite);
		}
	}
	
	protected void hideAimSprite(tk2dSprite aimSprite)
	{
		SpriteAnimationPlayer.stop(aimSprite);
		aimSprite.gameObject.active = false;
	}
}
