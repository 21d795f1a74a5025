/*
 * An enemy generator that also provides the shadow boss by cloning the component named by its
 * shadowBoss pointer.
 */
using UnityEngine;
using System;

public class ShadowBossEnemyGenerator : SimpleEnemyGenerator {
	public class ShadowBossEnemyGeneratorProperty : SimpleEnemyGeneratorProperty{
		public PropertyComponentPointer shadowBoss;
	}
	
	ShadowBossEnemyGeneratorProperty property{
		get{ return (ShadowBossEnemyGeneratorProperty)_property; }
	}
	
	public override Type getPropertyType(){
		return typeof(ShadowBossEnemyGeneratorProperty);
	}
	
	public ShadowBoss getShadowBoss(){
		return (ShadowBoss)getComponentBy(property.shadowBoss).clone();
	}
}
