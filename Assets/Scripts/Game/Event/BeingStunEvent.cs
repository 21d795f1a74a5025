/*
 * Stuns the player for duration seconds by disabling the stage's attacker system when it is
 * evaluated. It registers as a player status, and the system is enabled again in stop.
 */
using UnityEngine;

public class BeingStunEvent : BeingAttackedEvent, PlayerStatus
{	
	public float duration;
	
	public Stage stage;
	
	public Player player;
	
	protected float timePassed = 0;
	
	/// <summary>
	/// A stun carries no damage, so base evaluate logic is not used.
	/// </summary>
	public BeingStunEvent(object sender, float duration):base(sender, 0)
	{
		this.duration = duration;
	}
	
	public override void evaluate(Stage stage, Player player)
	{
		this.stage = stage;
		this.player = player;
		
		player.addStatus(this);
		
		stage.setAttackerSystemEnabled(false);
	}
	
	#region PlayerStatus
	public void onUpdate(float deltaTime)
	{
		timePassed += deltaTime;
		
		// Removal is expected to lead to stop, which re-enables attacking.
		if(timePassed > duration)
		{
			player.removeStatus(this);
		}
	}
	
	public void stop()
	{
		player = null;
		
		stage.setAttackerSystemEnabled(true);
	}
	#endregion
}
