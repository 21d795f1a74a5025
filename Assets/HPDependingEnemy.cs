/*
 * Switches an enemy's look through HP stages. Each state has an hpLevel threshold. After damage,
 * the index moves past every state whose level is above the remaining HP, and the animation is
 * told the new index. showUp starts again at state 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HPDependingEnemy : StandardEnemy
{
	public class HPState
	{
		public float hpLevel;
	}
	
	public class HPDependingEnemyProperty : StandardEnemyProperty
	{
		public List<HPState> hpStates;
	}
	
	public int currentHPStateIndex;
	
	private HPDependingEnemyProperty property {
		get {
			return (HPDependingEnemyProperty)_property;
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(HPDependingEnemyProperty);
	}
	
	public override void showUp()
	{
		base.showUp();
		
		currentHPStateIndex = 0;
		updateAnimationHPState();
	}
	
	public HPState getCurrentHPState()
	{
		return property.hpStates[currentHPStateIndex];
	}
	
	public override void onReduceHPAt(object source, float damage, EventPoint eventPoint)
	{
		base.onReduceHPAt(source, damage, eventPoint);
		
		bool stateChanged = false;
		// One hit can cross several thresholds. Example: levels 80, 50 and 20 with HP dropping to
		// 40 move the index from 0 to 2. The list needs a last level the HP cannot drop below, or
		// the index runs past the end.
		while (hp < getCurrentHPState().hpLevel) {
			++currentHPStateIndex;
			stateChanged = true;
		}
		
		if (stateChanged) {
			updateAnimationHPState();
		}
	}
	
	protected void updateAnimationHPState()
	{
		HPDependingEnemyAnimation hpAnimation = (HPDependingEnemyAnimation)enemyAnimation;
		hpAnimation.setHPState(currentHPStateIndex);
	}
}
