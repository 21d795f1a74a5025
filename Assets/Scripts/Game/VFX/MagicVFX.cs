/*
 * Drives the audio and visuals of the magic weapon by listening to the dragging recognizer
 * registered under the same gesture name. That recognizer must already exist when onInit runs.
 * While finger 0 drags, a looping sound plays, particles follow the finger and path sprites are
 * drawn along each segment. A stop event from any finger silences and hides everything.
 */
using System;
using UnityEngine;

public class MagicVFX : DraggingVFX 
{
	AudioSource audioSource;
	
	Transform particleWrapper;
	
	DraggingGestureRecognizer gr;
	
	/// <summary>
	/// Index into spriteNames chosen for the current drag; -1 means no drag is active.
	/// </summary>
	int spriteNameIndex = -1;
	
	public MagicVFX ()
	{
	}
	

	#region Object Life Circle
		
		private MagicVFXProperty property
		{
			get
			{
				return (MagicVFXProperty)_property;	
			}
		}
		
		public override Type getPropertyType()
		{
			return typeof(MagicVFXProperty);	
		}
	
		public override void onInit()
		{
			string audioClipName = property.audioClipName;
			string gestureName = property.gestureName;
			
			audioClip = (AudioClip)LocalResources.sharedInstance.load(audioClipName);
	
			// The looping source is parented to the main camera at its origin so it follows the
			// view; release destroys it.
			GameObject go = new GameObject("Magic Audio Source");
			go.transform.parent = GameObject.Find("Main Camera").transform;
			go.transform.localPosition = Vector3.zero;
	
			audioSource = go.AddComponent<AudioSource>();
			audioSource.clip = audioClip;
			audioSource.loop = true;
			audioSource.playOnAwake = false;
						
			gr = (DraggingGestureRecognizer)TouchEventDispacher.sharedInstance.getGestureRecognizer(gestureName);
			
			gr.onTouchDragged += onBladeGestureMoved;
			gr.onRecognizingStopped += onBladeGestureStopped;
			
			particleWrapper = ((GameObject)UnityEngine.Object.Instantiate(LocalResources.sharedInstance.load("VFX_Weapon_Magic"))).transform;
			
			// Emitters start off and run only while a drag is active.
			foreach(Transform child in particleWrapper)
			{
				if(child.particleEmitter != null)
				{
					child.particleEmitter.emit = false;
				}
			}
			
			
			base.onInit();
		}
		
		public override void release()
		{
			gr.onTouchDragged -= onBladeGestureMoved;
			gr.onRecognizingStopped -= onBladeGestureStopped;
			UnityEngine.Object.Destroy(audioSource.gameObject);
			
			base.release();
		}
	#endregion
		
	#region BladeGesture Method
		private void onBladeGestureMoved(GestureRecognizer sender, TouchMovementVector touchVector)
		{
			TouchEvent touch = touchVector.touch;
			
			// Assigning to Vector2 drops the z of the world points.
			Vector2 from2DPos = Utility.ScreenToWorldPoint(touchVector.fromPos);
			Vector2 to2DPos= Utility.ScreenToWorldPoint(touchVector.toPos);
				
			if(touch.fingerId == 0)
			{
				// The first segment of a drag starts the loop and picks one sprite for the whole
				// drag. Random.Range with ints excludes the upper bound, so the index falls in
				// 0…Count-1.
				if(spriteNameIndex == -1)
				{
					audioSource.Play();
					
					spriteNameIndex = UnityEngine.Random.Range(0, property.spriteNames.Count);
					
					foreach(Transform child in particleWrapper)
					{
						if(child.particleEmitter != null)
						{
							child.particleEmitter.emit = true;
						}
					}
				}
				createPath(from2DPos, to2DPos);
				particleWrapper.position = to2DPos;
			}
		}
		
		/// <summary>
		/// Does not check fingerId, so any finger's stop ends the effect.
		/// </summary>
		private void onBladeGestureStopped(GestureRecognizer sender, int fingerId)
		{
			audioSource.Stop();
			
			spriteNameIndex = -1;
			
			foreach(Transform child in particleWrapper)
			{
				if(child.particleEmitter != null)
				{
					child.particleEmitter.emit = false;
				}
			}
		}
		
		/// <summary>
		/// Every path part of a drag uses the sprite chosen when it began.
		/// </summary>
		protected override void createPart(Vector3 from3DPos, Vector3 to3DPos, float progress)
		{
			base.createPart(from3DPos, to3DPos, progress, spriteNameIndex);
		}
	#endregion
	
	#region MagicVFXProperty
	
	public class MagicVFXProperty : DraggingVFXProperty{};
	#endregion
}
