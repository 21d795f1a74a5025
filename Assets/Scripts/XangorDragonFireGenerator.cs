/*
 * Serves as the base for dragon fire patterns. attack clears isStopped and runs the subclass's
 * processAttack coroutine, and stop sets the flag, which subclasses check before each fire.
 * createFire builds a fire using the enemy's sprite collection.
 */
using UnityEngine;
using System.Collections;
using System;

public abstract class XangorDragonFireGenerator: PropertyComponent {
	public class XangorDragonFireGeneratorProperty{
	}
	
	XangorDragonFireGeneratorProperty property{
		get{ return (XangorDragonFireGeneratorProperty)_property; }
	}
	
	public override Type getPropertyType(){
		return typeof(XangorDragonFireGeneratorProperty);
	}
	
	/// <summary>
	/// Starts true; only attack clears it.
	/// </summary>
	public bool isStopped = true;
	
	public static XangorFire createFire(XDFireDef def, Enemy enemy){
		string scName = enemy.getEnemyAnimation().getSpriteCollectionName();
		return XangorFire.create(def, scName);
	}
	
	public void stop(){
		isStopped = true;
	}
	
	public virtual void attack(Enemy enemy, Vector3 offset){
		isStopped= false;
		StartCoroutine(processAttack(enemy, offset));
	}
	
	protected abstract IEnumerator processAttack(Enemy enemy, Vector3 offset);
}
