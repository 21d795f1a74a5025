/*
 * Applies a player's incoming damage. Armor absorbs it first and HP takes the rest, after which
 * the static onBeingDamaged hook receives the amount that reached HP.
 */
using UnityEngine;

public class BeingAttackedEvent 
{
	public const float blockProbabilityMax = 0.4f;
	
	public const float defenseToReachHalfOfBPMax = 30;
	
	public static OnBeingDamaged onBeingDamaged;
	
	public static OnDamageBlocked onDamageBlocked;
	
	public object sender;
	
	public float damage;
	
	public BeingAttackedEvent(object sender, float damage)
	{
		this.sender = sender;
		this.damage = damage;
	}
	
	public virtual void evaluate(Stage stage, Player player)
	{
		float damage = this.damage;

		// Zero or negative damage changes nothing and fires no hook.
		if(damage > 0)	
		{
			//cost armor first
			if(player.getCurrentArmor() > 0)
			{
				// Example: 10 damage against 4 armor leaves 0 armor, takes 6 HP and reports 6. If
				// armor covers everything, the hook still fires with 0.
				float costArmor = Mathf.Min(player.getCurrentArmor(), damage);
				damage -= costArmor;
				player.setCurrentArmor(player.getCurrentArmor() - costArmor);
			}
			
			player.setCurrentHP(player.getCurrentHP() - damage);
			
			if(onBeingDamaged != null)
			{
				onBeingDamaged(this, damage);
			}	
		}
	}
	
	public delegate void OnBeingDamaged(BeingAttackedEvent sender, float netDamage);
	public delegate void OnDamageBlocked(BeingAttackedEvent sender);
}
