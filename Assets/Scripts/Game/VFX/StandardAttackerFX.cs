/*
 * Plays the sound, camera shake and particle feedback for an attacker's results. onInit loads the
 * optional clips and the hit prefab when their names are set. attackHitEnemy reacts to each hit,
 * with sound and shake limited to once per frame. attackDidntHitEnemy plays the miss sound.
 */
using UnityEngine;
using System;

public class StandardAttackerFX : StageComponent {

	/// <summary>
	/// Depth given to hit effects so they sit in front of the event point.
	/// </summary>
	public const float attackerFxZ = -0.1f;
	
	protected AudioClip successAudioClip;
	protected AudioClip blockedAudioClip;
	protected AudioClip failAudioClip;
	
	public Transform successVFXPrefab;
	
	/// <summary>
	/// Reset at each Update, so an attack hitting several enemies in one frame plays one sound and
	/// one shake.
	/// </summary>
	protected bool sfxPlayed;
	
	public StandardAttackerFX()
	{
	}
	
	private StandardAttackerFXProperty property
	{
		get
		{
			return (StandardAttackerFXProperty)_property;	
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(StandardAttackerFXProperty);	
	}
	
	#region Object Life Circle
	public override void onInit ()
	{
		base.onInit ();
		
		if(property.successSFXName != null)
		{
			successAudioClip = (AudioClip)LocalResources.sharedInstance.load(property.successSFXName);
		}
		
		if(property.blockedSFXName != null)
		{
			blockedAudioClip = (AudioClip)LocalResources.sharedInstance.load(property.blockedSFXName);
		}
		
		if(property.failSFXName != null)
		{
			failAudioClip = (AudioClip)LocalResources.sharedInstance.load(property.failSFXName);
		}
		
		if(property.successVFXPrefabName != null)
		{
			successVFXPrefab = ((GameObject)UnityEngine.Object.Instantiate(LocalResources.sharedInstance.load(property.successVFXPrefabName))).transform;
			// Emitters stay off so the prefab only bursts on a hit.
			foreach(Transform child in successVFXPrefab)
			{
				if(child.particleEmitter != null)
				{
					child.particleEmitter.emit = false;
				}
			}
		}
	}
	
	protected override void Update()
	{
		base.Update();
		
		sfxPlayed = false;
	}
	
	public override void release()
	{
		if(successVFXPrefab != null)
		{
			UnityEngine.Object.Destroy(successVFXPrefab.gameObject);
		}
	}
	#endregion
	
	#region Event When An Attack Hits
	public void attackHitEnemy(AttackHitEnemyArg arg)
	{
		bool blocked = false;
		
		// A hit counts as blocked only when the enemy is a BlockingEnemy that is blocking at that
		// moment.
		if(typeof(BlockingEnemy).IsAssignableFrom(arg.enemy.GetType()))
		{
			BlockingEnemy enemy = (BlockingEnemy)arg.enemy;
			if(enemy.getIsBlocking())
			{
				blocked = true;
			}
		}
		
		if(!sfxPlayed)
		{
			sfxPlayed = true;
			
			if(blocked)
			{
				Utility.playOneShot(blockedAudioClip);
			}
			else
			{
				// Random.value lies in 0…1, so the pitch varies between 0.9 and 1.1.
				float pitch = UnityEngine.Random.value * 0.2f + 0.9f;
				Utility.playOneShotWithPitch(successAudioClip, pitch);
			}
		
			float shake = property.successShake;
			if(blocked)
			{
				// Blocked hits shake five times harder, but only when successShake is positive;
				// for example 0.02 becomes 0.1.
				shake *= 5;
			}
			if(property.successShake > 0)
			{
				
				stage.shakeCamera(true, new Vector3(shake, shake, 0), 0.2f);
			}
		}
		
		// Blocked hits get no particles. Otherwise the prefab moves to the struck point and every
		// child bursts, and each child also receives an "Emit" message carrying the hit data.
		if(!blocked && successVFXPrefab != null)
		{
			Vector3 pos = arg.eventPoint.transform.position;
			pos.z = attackerFxZ;
			
			successVFXPrefab.transform.position = pos;
					
			foreach(Transform child in successVFXPrefab)
			{
				if(child.particleEmitter != null)
				{
					child.particleEmitter.Emit();
				}
				child.SendMessage("Emit", arg, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void attackDidntHitEnemy()
	{
		Utility.playOneShot(failAudioClip);
	}
	#endregion
	
	#region StandardAttackerFXProperty
	public class StandardAttackerFXProperty{
	
		public float successShake;
		public string successSFXName;
		public string blockedSFXName;
		public string failSFXName;
		public string successVFXPrefabName;
		
	}
	#endregion
}
