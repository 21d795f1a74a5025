/*
 * Provides the single Xangor dragon and otherwise generates nothing. The dragon is cloned without
 * onInit so the stage can place it first. updateGenerateEnemy is empty, the wave index is always 0
 * and isFinished always returns false.
 */
using UnityEngine;
using System;

public class XangorDragonEnemyGenerator : EnemyGenerator {
	public class XangorDragonEnemyGeneratorProperty{
		public PropertyComponentPointer xangorDragon;
	}
	
	XangorDragonEnemyGeneratorProperty property{
		get{ return (XangorDragonEnemyGeneratorProperty)_property; }
	}
	
	public override Type getPropertyType(){
		return typeof(XangorDragonEnemyGeneratorProperty);
	}
	
	public XangorDragon getXangorDragon(){
		return (XangorDragon)getComponentBy(property.xangorDragon).cloneWithoutOnInit();
	}
	
	protected override void updateGenerateEnemy(float deltaTime){
		
	}
	
	public override int getCurrentWaveIndex(){
		return 0;
	}

	public override bool isFinished(){
		return false;
	}
}
