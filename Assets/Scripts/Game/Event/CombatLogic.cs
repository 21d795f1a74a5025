/*
 * Static entry points that turn attributes into stage events. An attacker's hit becomes an
 * AttackEvent. Attacks from an enemy, and hits on an enemy, become damage, damage-over-time and
 * stun events aimed at the player.
 */
using UnityEngine;

public class CombatLogic
{
	public CombatLogic ()
	{
	}
	
	#region Attacker
	public static void AttackerAttack(Attacker attacker, HitTestObject3D attackingArea, GameAttribute attribute, Stage stage)
	{
		// Damage comes from the attribute entry list, not from the damage field; the two can
		// differ once the list is cached or altered.
		AttackEvent ev = new AttackEvent(attacker, attackingArea, attribute.getAttributeEntry(AttributeIndex.Damage));	
		stage.receiveEvent(ev);
	}
	#endregion
	
	#region Enemy
	public static void EnemyReceiveDamage(Enemy enemy, GameAttribute attribute, object sender, float damage)
	{
		Stage stage = enemy.stage;
		
		// The enemy's beingHit values fire back at the player whenever the enemy is struck, with
		// the enemy as sender.
		if(attribute.beingHitDOT > 0)
		{
			stage.receiveBeingAttackedEvent(new BeingDOTEvent(enemy, attribute.beingHitDOT, attribute.beingHitDOTDuration, attribute.beingHitDOTType));
		}
		
		if(attribute.beingHitStunDuration > 0)
		{
			stage.receiveBeingAttackedEvent(new BeingStunEvent(enemy, attribute.beingHitStunDuration));
		}
	}
	
	public static void EnemyAttack(Enemy enemy, GameAttribute attribute, Stage stage)
	{
		// The direct hit is always queued, even with 0 damage, in which case its evaluate does
		// nothing. DOT and stun are queued only when positive.
		stage.receiveBeingAttackedEvent(new BeingAttackedEvent(enemy, attribute.damage));
		
		if(attribute.attackDOT > 0)
		{
			stage.receiveBeingAttackedEvent(new BeingDOTEvent(enemy, attribute.attackDOT, attribute.attackDOTDuration, attribute.attackDOTType));
		}
		
		if(attribute.attackStunDuration > 0)
		{
			stage.receiveBeingAttackedEvent(new BeingStunEvent(enemy, attribute.attackStunDuration));
		}
	}
	#endregion
}
