/*
 * Holds the event points that attacks can hit. trigger brackets one pass with onTriggerCheckStart
 * and onTriggerCheckStop. It marks every point with a transform whose position lies inside the
 * shape, and lets each marked point resolve in descending priority. It then reports the ones still
 * marked to the triggerer and clears all marks.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class EventPointManager
{
	List<EventPoint> eventPoints = new List<EventPoint>();

	public void addEventPoint(EventPoint eventPoint)
	{
		// Duplicates are ignored, so a point is tested once per pass.
		if(!eventPoints.Contains(eventPoint))
		{
			eventPoints.Add(eventPoint);
		}
	}

	public void removeEventPoint(EventPoint eventPoint)
	{
		eventPoints.Remove(eventPoint);
	}

	public void trigger(EventPointTriggerrer triggerrer, HitTestObject3D hto)
	{
		triggerrer.onTriggerCheckStart();

		List<EventPoint> hits = new List<EventPoint>();
		foreach(EventPoint ep in eventPoints)
		{
			if(ep.transform != null && hto.hitTestWorldPoint(ep.transform.position))
			{
				ep.setTriggerred(true);
				hits.Add(ep);
			}
		}
		hits = hits.OrderByDescending(ep => ep.priority).ToList();

		foreach(EventPoint ep in hits)
		{
			ep.onResolved(hits);
		}
		foreach(EventPoint ep in hits)
		{
			// a point removed by an earlier report is no longer there to hit
			if(ep.getIsTriggerred() && eventPoints.Contains(ep))
			{
				triggerrer.didTriggerPoint(ep);
			}
		}
		foreach(EventPoint ep in hits)
		{
			ep.setTriggerred(false);
		}

		triggerrer.onTriggerCheckStop();
	}
}
