/*
 * A tap weapon. onInit creates a tapping recognizer with the suggested threshold that hit-tests
 * everything, registers it with the shared touch dispatcher under property.gestureName and
 * subscribes onHammerTapped. Each tap converts its screen position to a world point and attacks a
 * circle of property.attackingAreaRadius around it.
 */
using UnityEngine;
using System;

// the tap weapon: a tap hits a circle around the tapped point
public class HammerAttacker : Attacker
{
	public HammerAttacker()
	{
	}

	#region Object Life Circle
	private HammerAttackerProperty property
	{
		get
		{
			// Valid once the loaded property is a HammerAttackerProperty, the type getPropertyType
			// names.
			return (HammerAttackerProperty)_property;
		}
	}

	public override Type getPropertyType()
	{
		return typeof(HammerAttackerProperty);
	}

	public override void onInit()
	{
		TappingGestureRecognizer gr = new TappingGestureRecognizer(TappingGestureRecognizer.suggestedThreshold);
		gr.addHitTestObject(new HTOAll());
		TouchEventDispacher.sharedInstance.addGestureRecognizer(property.gestureName, gr);
		gr.onTouchTapped += onHammerTapped;
		gestureRecognizer = gr;
	}
	#endregion

	#region HammerGesture Methods
	private void onHammerTapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
	{
		attack(new HTO3DCircle(Utility.ScreenToWorldPoint(fromPos), property.attackingAreaRadius));
	}
	#endregion

	#region HammerAttackerProperty
	public class HammerAttackerProperty
	{
		public string gestureName;
		public float attackingAreaRadius;
	}
	#endregion
}
