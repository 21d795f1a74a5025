/*
 * Holds a pointer to the boss prototype and hands out uninitialised clones of it for the stage to
 * place and initialise. It never spawns waves: the generate step does nothing, the wave index is
 * 0, and it never reports finished.
 */
using UnityEngine;
using System;

public class MathiasEnemyGenerator : EnemyGenerator
{
	public new class MathiasEnemyGeneratorProperty
	{
		public PropertyComponentPointer mathias;
	}

	private MathiasEnemyGeneratorProperty property
	{
		get
		{
			return (MathiasEnemyGeneratorProperty)_property;
		}
	}
	
	public override Type getPropertyType ()
	{
		return typeof(MathiasEnemyGeneratorProperty);
	}
	
	public Mathias getMathias()
    {
        return (Mathias)getComponentBy(property.mathias).cloneWithoutOnInit();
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
