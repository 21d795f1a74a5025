/*
 * Renders a completed sword swing. It subscribes to the sword recognizer registered under the
 * property's gesture name, which must exist before onInit. Each swing from finger 0 plays a
 * one-shot sound on the main camera's audio source, draws a path from the swing's start to its
 * end, and bursts particles at the end point.
 */
using System;
using UnityEngine;

public class SwordVFX : DraggingVFX
{	
	Transform particleWrapper;
	
	public SwordVFX ()
	{
	}

	#region Object Life Circle
		private SwordVFXProperty property
		{
			get
			{
				return (SwordVFXProperty)_property;	
			}
		}
		
		public override Type getPropertyType()
		{
			return typeof(SwordVFXProperty);	
		}
		
		public override void onInit()
		{
			string audioClipName = property.audioClipName;
			string gestureName = property.gestureName;
			
			audioClip = (AudioClip)LocalResources.sharedInstance.load(audioClipName);
			
			SwordGestureRecognizer gr = (SwordGestureRecognizer)TouchEventDispacher.sharedInstance.getGestureRecognizer(gestureName);
			
			gr.onSwordSwung += onSwordSwung;
			
			particleWrapper = ((GameObject)UnityEngine.Object.Instantiate((LocalResources.sharedInstance.load("VFX_Weapon_Sword")))).transform;
			
			foreach(Transform child in particleWrapper)
			{
				if(child.particleEmitter != null)
				{
					// Continuous emission is turned off so particles appear only in per-swing
					// bursts.
					child.particleEmitter.emit = false;
				}
			}
			
			base.onInit();
		}
	#endregion
	
	#region SwordGesture Methods
		private void onSwordSwung(GestureRecognizer sender, TouchMovementVector3D vector)
		{
			if(vector.touch.fingerId == 0)
			{
				// The main camera must carry an AudioSource, or there is nothing to play the clip.
				AudioSource gameAudioSource = GameObject.Find("Main Camera").audio;
				gameAudioSource.PlayOneShot(audioClip);
				
				createPath(vector.fromPos, vector.toPos);
				
				// Particles sit at the swing's end point before the burst.
				particleWrapper.position = vector.toPos;
				foreach(Transform child in particleWrapper)
				{
					if(child.particleEmitter != null)
					{
						child.particleEmitter.Emit();
					}
				}
			}
		}
	#endregion
	
	#region SwordVFXProperty
		
	public class SwordVFXProperty : DraggingVFX.DraggingVFXProperty{}
	#endregion
}
