/*
 * Detects taps on hit-test objects: a touch must begin on one and end within the threshold
 * distance of where it began. A Began touch picks the target through hitTest and raises
 * onTouchPressing, which repeats while the touch stays within range. The ending touch sets
 * isRecognized, so the base class calls touchIsRecognized, which raises onTouchTapped and
 * onHTOTapped; the base class then stops and clears the finger. targetHTO is a single field shared
 * by all fingers and is set by the latest Began.
 */
using UnityEngine;
using System.Collections.Generic;

public class TappingGestureRecognizer : GestureRecognizer
{
	public const int suggestedThreshold = 40;

	public OnTouchPressing onTouchPressing;
	public OnTouchTapped onTouchTapped;
	public OnHTOTapped onHTOTapped;


	float threshold;

	HitTestObject targetHTO;
	List<Vector2?> startPositions = new List<Vector2?>(touchCountMax);

	List<HitTestObject> _hitTestObjects = new List<HitTestObject>();
	public List<HitTestObject> hitTestObjects
	{
		get
		{
			return _hitTestObjects;
		}
	}

	public TappingGestureRecognizer (int threshold)
	{
		this.threshold = threshold;
		for(int i = 0; i < touchCountMax; i++)
		{
			startPositions.Add(null);
		}
	}

	/// <summary>
	/// New objects go to the front, so the most recently added one wins hitTest where objects
	/// overlap. Duplicates are ignored.
	/// </summary>
	public void addHitTestObject(HitTestObject hitTestObject)
	{
		if(hitTestObjects.Contains(hitTestObject) == false)
		{
			hitTestObjects.Insert(0,hitTestObject);
		}
	}

	public void removeHitTestObject(HitTestObject hitTestObject)
	{
		hitTestObjects.Remove(hitTestObject);
	}
	public override bool onRecognize (TouchEvent touch)
	{
		
		int fingerId = touch.fingerId;
		if(touch.phase == TouchPhase.Began)
		{
			targetHTO = hitTest(touch.position);
			if(targetHTO != null)
			{
				startPositions[fingerId] = touch.position;
				if(onTouchPressing!=null)
				{
					onTouchPressing(targetHTO,touch,startPositions[touch.fingerId].Value);	
				}

			}
			else
			{
				startPositions[fingerId] = null;
			}

			// Began always returns false, so this recognizer never claims the finger on that
			// frame.
			return false;
		}
		// A touch whose Began missed every object, or whose start was already cleared, is ignored.
		if(startPositions[fingerId].HasValue == false)
		{
			return false;
		}
		if(touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
		{
			if(Vector2.Distance(touch.position, startPositions[fingerId].Value) <= threshold)
			{
				if(targetHTO != null)
				{
					if(onTouchPressing != null)
					{
						onTouchPressing(targetHTO,touch,startPositions[touch.fingerId].Value);	
					}
				}
			}
		}




		if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
		{
			// Example: with threshold 40 and a start of (100,100), an end at (120,130) is about
			// 36.1 away and counts as a tap. An end at (150,100) is 50 away and does not.
			if(Vector2.Distance(touch.position, startPositions[fingerId].Value) <= threshold)
			{
				if(targetHTO != null)
				{
					isRecognized[touch.fingerId] = true;
				}
			}
		}
		return base.onRecognize (touch);
		
	}
	public HitTestObject hitTest(Vector2 position)
	{
		foreach(HitTestObject hto in hitTestObjects)
		{			
			if(hto.hitTest(position))
			{
				return hto;
			}
		}
		return null;
	}

	protected override void touchIsRecognized(TouchEvent touch)
	{
		if(onTouchTapped != null)
		{
			onTouchTapped(this,targetHTO,touch,startPositions[touch.fingerId].Value);
		}
		if(onHTOTapped != null)
		{
			onHTOTapped(targetHTO);
		}
	}


	protected override void clearRecognition(int fingerId)
	{
		startPositions[fingerId] = null;
		base.clearRecognition (fingerId);
	}

	public delegate void OnTouchPressing(HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos);
	public delegate void OnTouchTapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos);
	public delegate void OnHTOTapped(HitTestObject targetHTO);
}
