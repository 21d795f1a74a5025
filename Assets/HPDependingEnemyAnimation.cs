/*
 * Gives an enemy animation one set of sprites per HP state by adding a suffix to sprite names.
 * State 0 uses the plain names; state n uses "_hp" plus n. Event animations are built per state on
 * demand. List 0 is the property's own eventAnimations. When a higher state is first looked up,
 * updateEventAnimationList copies the base list for each missing state and adds the suffix to
 * every frame's sprite name. setHPState stores the index and suffix, then resets the sprites.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HPDependingEnemyAnimation : StandardEnemyAnimation
{
	public class HPDependingEnemyAnimationProperty : StandardEnemyAnimationProperty
	{
		/// <summary>
		/// Outer index is the HP state; inner lists are filled in on demand from eventAnimations.
		/// </summary>
		protected List<List<EventAnimation>> eventAnimationList;
		
		public List<List<EventAnimation>> getEventAnimationList()
		{
			return eventAnimationList;
		}
		
		public void setEventAnimationList(List<List<EventAnimation>> list)
		{
			eventAnimationList = list;
		}
	}
	
	protected int hpStateIndex;
	protected string spriteNameSuffix;
	
	private HPDependingEnemyAnimationProperty property {
		get {
			return (HPDependingEnemyAnimationProperty)_property;
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(HPDependingEnemyAnimationProperty);
	}
	
	public static string spriteNameSuffixAt(int stateIndex)
	{
		// Example: state 2 gives "_hp2", so a sprite named "body" becomes "body_hp2".
		return stateIndex == 0 ? string.Empty : "_hp" + stateIndex;
	}
	
	public override void onInit()
	{
		base.onInit();
		
		// Seeds state 0 with the unmodified list so later states can be derived from it.
		if (property.getEventAnimationList() == null) {
			List<List<EventAnimation>> animations = new List<List<EventAnimation>>();
			animations.Add(property.eventAnimations);
			property.setEventAnimationList(animations);
		}
		setHPState(0);
	}

	public override string getSpriteName(int index)
	{
		return base.getSpriteName(index) + spriteNameSuffix;
	}
	
	protected override EventAnimation getEventAnimation(string eventName)
	{
		// Fills in every state up to hpStateIndex first, so the index below is in range.
		updateEventAnimationList();
		
		List<List<EventAnimation>> eventAnimationList = property.getEventAnimationList();
		foreach (EventAnimation eventAnimation in eventAnimationList[hpStateIndex]) {
			if (eventAnimation.eventName == eventName) {
				return eventAnimation;
			}
		}
		
		// Returns null when the event has no animation in the current state.
		return null;
	}
	
	protected void updateEventAnimationList()
	{
		List<List<EventAnimation>> animations = property.getEventAnimationList();
		
		// Starts at the first missing state. Example: with 1 list and index 3 it builds states 1,
		// 2 and 3.
		for (int i = animations.Count; i <= hpStateIndex; i++) {
			string spriteNameSuffix = spriteNameSuffixAt(i);
			
			List<EventAnimation> curAnimations = new List<EventAnimation>();
			
			List<EventAnimation> eventAnimations = property.eventAnimations;
			foreach (EventAnimation eventAnimation in eventAnimations) {
				EventAnimation newEventAnimation = new EventAnimation();
				newEventAnimation.eventName = eventAnimation.eventName;
				newEventAnimation.sfxName = eventAnimation.sfxName;
				newEventAnimation.spriteAnimations = new List<SpriteAnimation>();

				foreach (SpriteAnimation spriteAnimation in eventAnimation.spriteAnimations) {
					SpriteAnimation newSpriteAnimation = new SpriteAnimation();
					newSpriteAnimation.spriteIndex = spriteAnimation.spriteIndex;
					// The definition is cloned before its frame names are changed.
					newSpriteAnimation.def = spriteAnimation.def.clone();
					
					foreach (SpriteAnimationFrame frame in newSpriteAnimation.def.frames) {
						// Frames without a sprite name stay null rather than becoming just the
						// suffix.
						frame.spriteName = (frame.spriteName == null) ? null : frame.spriteName + spriteNameSuffix;
					}
					
					newEventAnimation.spriteAnimations.Add(newSpriteAnimation);
				}
				
				curAnimations.Add(newEventAnimation);
			}
			
			animations.Add(curAnimations);
		}
	}
	
	public void setHPState(int stateIndex)
	{
		hpStateIndex = stateIndex;
		spriteNameSuffix = spriteNameSuffixAt(stateIndex);
		// The suffix is set before resetSprites, so any name lookups it makes see the new state.
		resetSprites();
	}

}
