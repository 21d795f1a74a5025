/*
 * An event point that can be flagged harmful. After the stage prioritizes triggered points, a
 * harmful weak point cancels its own trigger if another triggered, non-harmful weak point belongs
 * to a different owner. Then it defers to the base resolution.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeakPoint : EventPoint
{
	public bool isHarmful = false;
		
	public WeakPoint(object owner, Transform transform, float priority):base(owner, transform, priority)
	{}
	
	public override void onResolved(List<EventPoint> prioritizedEventPoints)
	{
		bool allowWeakPointTriggered = true;
		
		foreach(EventPoint p in prioritizedEventPoints)
		{
			// Skips itself and any untriggered point.
			if(p == this || !p.getIsTriggerred())
			{
				continue;
			}
			
			if(typeof(WeakPoint).IsAssignableFrom(p.GetType()))
			{
				WeakPoint wp = (WeakPoint)p;
				
				// Example: a harmful point on enemy A cancels if a non-harmful point on enemy B
				// also triggered. A non-harmful point on A itself does not cancel it.
				if(isHarmful && !wp.isHarmful && owner != wp.owner)
				{
					allowWeakPointTriggered = false;
					break;
				}
			}
		}
		
		if(!allowWeakPointTriggered)
		{
			cancelTrigger();
		}
		
		base.onResolved(prioritizedEventPoints);
	}
}
