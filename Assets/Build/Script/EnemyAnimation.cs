/*
 * Abstract contract for an enemy's animation: subclasses supply names, speed control, event
 * handling, transform lookup and the transforms that Enemy turns into weak points.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class EnemyAnimation : PropertyComponent {
	protected EnemyAnimation ()
	{
	}
	
	public abstract string getName();
	
	public abstract string getSpriteCollectionName();
	
	public abstract void setAnimationSpeed(string eventName, float speed);
	
	public abstract Transform findTransform(string path);
	
	public abstract float eventAnimationLength(string eventName);
	
	public abstract void receiveEvent(string eventName);
	
	public abstract List<Transform> getWeakPointTrans();
	
	public abstract void setSpeed(float speed);
}
