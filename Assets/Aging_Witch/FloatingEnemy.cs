/*
 * Gives this enemy its own property type: getPropertyType reports it, and the private accessor
 * casts the inherited _property to it.
 */
using System;
using UnityEngine;

public class FloatingEnemy : StandardEnemy {
	
	private FloatingEnemyProperty property{
		get{
			return (FloatingEnemyProperty)_property;
		}
	}
	
	public override Type getPropertyType(){
		return typeof(FloatingEnemyProperty);
	}
	
	public class FloatingEnemyProperty : StandardEnemyProperty {
		
		public FloatingEnemyProperty():base(){
			
		}
	}
 }
