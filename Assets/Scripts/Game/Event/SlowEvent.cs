/*
 * Slows enemies inside an area. For each triggered event point owned by an Enemy, it hands the
 * enemy the slow attribute and that point. Points owned by anything else are ignored, and the
 * start and stop hooks do nothing.
 */
using System;
using UnityEngine;

public class SlowEvent : EventPointTriggerrer
{
	public object sender;
	
	public HitTestObject3D hto;
	
	public SlowAttribute slowAttribute;
		
	public SlowEvent (object sender, HitTestObject3D hto, SlowAttribute slowAttribute)
	{
		this.sender = sender;
		this.hto = hto;
		this.slowAttribute = slowAttribute;
	}
	
	#region EventPointTriggerrer Delegate	
	public HitTestObject3D getHTO()
	{
		return hto;	
	}
	
	public void onTriggerCheckStart()
	{
	}
	
	public void onTriggerCheckStop()
	{
	}
	
	public void didTriggerPoint(EventPoint eventPoint)
	{
		if(typeof(Enemy).IsAssignableFrom(eventPoint.owner.GetType()))
		{	
			Enemy enemy = (Enemy)eventPoint.owner;

			enemy.slowAt(slowAttribute, eventPoint);
		}
	}
	#endregion
}
