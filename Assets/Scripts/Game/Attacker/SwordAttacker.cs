/*
 * Builds a sword recognizer from the speed and angle thresholds and registers it under the
 * property's gesture name. Each completed swing from finger 0 becomes one line-shaped attack from
 * the start to the end of the swing, widened by attackingAreaRadius.
 */
using UnityEngine;
using System;

public class SwordAttacker : Attacker 
{
	public SwordAttacker()
	{
	}
	
	#region Object Life Circle
	private SwordAttackerProperty property
	{
		get
		{
			return (SwordAttackerProperty)_property;	
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(SwordAttackerProperty);	
	}
	
	public override void onInit()
	{	
		SwordGestureRecognizer gr = new SwordGestureRecognizer(property.speedThreshole, property.angleThreshole);
		TouchEventDispacher.sharedInstance.addGestureRecognizer(property.gestureName, gr);
		
		// The swing recognizer passes this flag on to the dragging recognizer it wraps.
		gr.checkFromTouchBegin = property.checkFromTouchBegin;
		gr.onSwordSwung += onSwordSwung;
		gestureRecognizer = gr;
	}
	#endregion
	
	#region SwordGesture Methods
		private void onSwordSwung(GestureRecognizer sender, TouchMovementVector3D vector)
		{
			if(vector.touch.fingerId == 0)
			{
				HitTestObject3D hto = new HTO3DLine(vector.fromPos, vector.toPos, property.attackingAreaRadius);
				attack(hto);
			}
		}
	#endregion	
	
	#region SwordAttackerProperty
	public class SwordAttackerProperty{
		public string gestureName;
		public float attackingAreaRadius;
		public float speedThreshole;
		public float angleThreshole;
		public bool checkFromTouchBegin;
	}
	#endregion
}
