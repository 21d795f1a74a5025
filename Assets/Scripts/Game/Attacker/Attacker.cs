/*
 * Abstract base for a weapon whose gesture yields an attack area. attack first notifies
 * onAttackerAttack, then passes the area, the player's game attribute and the stage to
 * CombatLogic.AttackerAttack. The AttackEventDelegate methods forward each hit or miss report to
 * every StandardAttackerFX collected in init. A miss also fires onAttackDidntHitEnemy, after the
 * effects. A subclass must set gestureRecognizer before setIsEnabled is used.
 */
using UnityEngine;
using System.Collections.Generic;

// the player's weapon: its gesture makes attacking areas that go to the stage as attack events
public abstract class Attacker : StageComponent, AttackEventDelegate
{
	public delegate void OnAttackDidntHitEnemy();
	public delegate void OnAttackerAttack(Attacker sender);

	public OnAttackDidntHitEnemy onAttackDidntHitEnemy;
	public OnAttackerAttack onAttackerAttack;

	public GestureRecognizer gestureRecognizer;

	// the hit and miss effects loaded with the weapon
	protected List<StandardAttackerFX> attackerFXs = new List<StandardAttackerFX>();

	public Player player
	{
		get
		{
			return stage.player;
		}
	}

	public override void init(object owner, object prop, List<PropertyComponent> components)
	{
		base.init(owner, prop, components);
		// Only StandardAttackerFX components are kept, in the order given, which is the order they
		// later receive reports.
		foreach(PropertyComponent c in components)
		{
			if(c is StandardAttackerFX)
			{
				attackerFXs.Add((StandardAttackerFX)c);
			}
		}
	}

	public void setIsEnabled(bool isEnabled)
	{
		gestureRecognizer.isEnabled = isEnabled;
	}

	public void attack(HitTestObject3D hto)
	{
		if(onAttackerAttack != null)
		{
			onAttackerAttack(this);
		}
		CombatLogic.AttackerAttack(this, hto, player.getGameAttribute(), stage);
	}

	#region AttackEventDelegate
	public void attackHitEnemy(AttackHitEnemyArg arg)
	{
		foreach(StandardAttackerFX fx in attackerFXs)
		{
			fx.attackHitEnemy(arg);
		}
	}

	public void attackDidntHitEnemy()
	{
		foreach(StandardAttackerFX fx in attackerFXs)
		{
			fx.attackDidntHitEnemy();
		}
		if(onAttackDidntHitEnemy != null)
		{
			onAttackDidntHitEnemy();
		}
	}
	#endregion
}
