using System;
using UnityEngine;

/// <summary>
/// Carries one attack through a trigger pass: it collects hits on enemy points and reports them to
/// the sender.
/// </summary>
public class AttackEvent : EventPointTriggerrer
{
	public object sender;
	
	public HitTestObject3D hto;
	
	public float damage;
	
	protected bool hitEnemy = false;
		
	public AttackEvent (Behaviour sender, HitTestObject3D hto, float damage)
	{
		this.sender = sender;
		this.hto = hto;
		this.damage = damage;
	}
	
	#region EventPointTriggerrer Delegate	
	public HitTestObject3D getHTO()
	{
		return hto;	
	}
	
	public void onTriggerCheckStart()
	{
		hitEnemy = false;
	}
	
	/// <summary>
	/// A miss is reported only when no enemy point was reached. An invulnerable enemy still counts
	/// as a hit, so it gives no miss.
	/// </summary>
	public void onTriggerCheckStop()
	{
		//if I'm an attack event sender, tell the sender that attack didn't hit any enemies
		if(!hitEnemy && typeof(AttackEventDelegate).IsAssignableFrom(sender.GetType()))
		{
			((AttackEventDelegate)sender).attackDidntHitEnemy();
		}
	}
	
	public void didTriggerPoint(EventPoint eventPoint)
	{
		if(typeof(Enemy).IsAssignableFrom(eventPoint.owner.GetType()))
		{
			hitEnemy = true;
			
			Enemy enemy = (Enemy)eventPoint.owner;
			
			if(!enemy.invulnerable)
			{
				// Defense is subtracted as is: damage 25 against defense 10 gives a net 15.
				float netDamage = damage - enemy.enemyProperty.attribute.defense;
				enemy.reduceHPAt(this, netDamage, eventPoint);
				
				//if I'm an attack event sender, tell the sender that attack hit an enemy
				if(typeof(AttackEventDelegate).IsAssignableFrom(sender.GetType()))
				{
					((AttackEventDelegate)sender).attackHitEnemy(new AttackHitEnemyArg(){attackEventSender = sender, enemy = enemy, eventPoint = eventPoint, netDamage = netDamage});
				}
			}
			else
			{
				// An invulnerable enemy still gets a zero-damage call for the point, and the
				// sender gets no hit report.
				enemy.reduceHPAt(this, 0, eventPoint);	
			}
		}
	}
	#endregion
}
