/*
 * Holds a pointer to the dragon prototype and hands out uninitialised clones of it for the stage
 * to place and set up. It spawns no waves: the generate step does nothing, the wave index stays 0,
 * and it never reports finished.
 */
using UnityEngine;
using System;

public class SilverDragonEnemyGenerator : EnemyGenerator
{
	public new class SilverDragonEnemyGeneratorProperty
	{
		public PropertyComponentPointer silverDragon;
	}

	private SilverDragonEnemyGeneratorProperty property
	{
		get
		{
			return (SilverDragonEnemyGeneratorProperty)_property;
		}
	}
	
	public override Type getPropertyType ()
	{
		return typeof(SilverDragonEnemyGeneratorProperty);
	}
	
	public SilverDragon getSilverDragon()
    {
        return (SilverDragon)getComponentBy(property.silverDragon).cloneWithoutOnInit();
    }
		
	protected override void updateGenerateEnemy (float deltaTime)
	{
	}
	
	public override int getCurrentWaveIndex ()
	{
		return 0;
	}
	
	public override bool isFinished ()
	{
		return false;
	}
}
