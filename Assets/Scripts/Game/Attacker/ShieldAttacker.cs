/*
 * Behaves as a HammerAttacker in every way and only swaps in its own property type, which adds
 * nothing to the hammer's fields.
 */
using System;
using UnityEngine;

public class ShieldAttacker : HammerAttacker {

	public ShieldAttacker ()
	{
	}
	
	#region Object Life Circle
	private ShieldAttackerProperty property
	{
		get
		{
			return (ShieldAttackerProperty)_property;	
		}
	}
	
	public override Type getPropertyType()
	{
		return typeof(ShieldAttackerProperty);	
	}
	#endregion

	#region ShieldAttackerProperty
	public class ShieldAttackerProperty : HammerAttacker.HammerAttackerProperty{};
	#endregion
}
