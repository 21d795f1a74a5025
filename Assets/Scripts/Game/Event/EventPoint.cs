using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A hittable point with an owner. Among the points one shape hits, those with higher priority
/// resolve and report first.
/// </summary>
public class EventPoint
{
	public object owner;
	public Transform transform;
	public float priority;

	protected bool isTriggerred = false;

	public EventPoint(object owner, Transform transform, float priority)
	{
		this.owner = owner;
		this.transform = transform;
		this.priority = priority;
	}

	public bool getIsTriggerred()
	{
		return isTriggerred;
	}

	/// <summary>
	/// EventPointManager sets this during a trigger pass and clears it when the pass ends.
	/// </summary>
	internal void setTriggerred(bool value)
	{
		isTriggerred = value;
	}

	public void cancelTrigger()
	{
		isTriggerred = false;
	}

	// called after every point inside the shape is marked, in priority order; a hidden point is not hit
	public virtual void onResolved(List<EventPoint> prioritizedEventPoints)
	{
		if(!transform.gameObject.active)
		{
			cancelTrigger();
		}
	}
}
