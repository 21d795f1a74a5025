/*
 * Damage over time that runs as a player status instead of hitting at once. evaluate attaches it
 * to the player, and each onUpdate deals damage once per whole second accumulated, until duration
 * runs out.
 */
using UnityEngine;


public class BeingDOTEvent : BeingAttackedEvent, PlayerStatus
{
	public OnDamage onDamage;
	
	public float duration;
	
	public DOTType dotType;
	
	public Player player;
	
	protected float remainTime;
	
	public BeingDOTEvent(object sender, float damage, float duration, DOTType dotType):base(sender, damage)
	{
		this.duration = duration;
		this.dotType = dotType;
	}
	
	public override void evaluate(Stage stage, Player player)
	{
		this.player = player;
		player.addStatus(this);
	}
	
	#region PlayerStatus
	public void onUpdate(float deltaTime)
	{
		if(player == null)
		{
			return;
		}
		
		// Example: a carry of 0.7 plus a delta of 0.5 gives 1.2, so one tick fires and 0.2 carries
		// over. Ticks never exceed the seconds left.
		float accumulatedTime = deltaTime + remainTime;
		int times = (int)accumulatedTime;
		remainTime = accumulatedTime - times;
		times = (int)Mathf.Min(times, duration);
		
		if(times > 0)
		{
			for(int i = 0; i < times; i++)
			{
				player.setCurrentHP(player.getCurrentHP() - damage);
				if(onDamage != null)
				{
					onDamage(this, damage);
				}
			}
		}
		
		duration -= times;
		// A leftover below one second can never produce a tick, so the status is removed.
		if(duration < 1)
		{
			player.removeStatus(this);	
		}
	}
	
	public void stop()
	{
		// Clearing player makes any later onUpdate return early.
		player = null;
	}
	#endregion
	
	public delegate void OnDamage(BeingDOTEvent sender, float damage);
}
