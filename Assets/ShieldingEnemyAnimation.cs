/*
 * Exposes the shield-area transforms, resolved from shieldWeakPointPaths; ShieldingEnemy checks
 * each hit point against this list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShieldingEnemyAnimation : BlockingEnemyAnimation
{
	public class ShieldingEnemyAnimationProperty : BlockingEnemyAnimationProperty
	{
		public List<string> shieldWeakPointPaths;
	}
	
	protected List<Transform> shieldWeakPointTrans;
	
	private ShieldingEnemyAnimationProperty property {
		get {
			return (ShieldingEnemyAnimationProperty)_property;
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(ShieldingEnemyAnimationProperty);
	}
	
	public List<Transform> getShieldWeakPointTrans()
	{
		// Resolved on the first request and cached, so later calls return the same list.
		if (shieldWeakPointTrans == null) {
			shieldWeakPointTrans = getPointTrans(property.shieldWeakPointPaths);
		}
		
		return shieldWeakPointTrans;
	}
}
