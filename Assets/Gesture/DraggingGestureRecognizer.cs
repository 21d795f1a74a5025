/*
 * Recognizes a drag for each finger once the finger moves farther than the threshold from where it
 * was first seen, then reports every later movement. onRecognize records the start point and flags
 * recognition, then lets the base class call touchIsRecognized. That call fills the finger's
 * reused TouchMovementVector with the new position and time and raises onTouchDragged. After the
 * base call, the vector's from position and time move to the current touch, so each event covers
 * one step. On an ending touch, the base class clears the start position through clearRecognition.
 */
using UnityEngine;
using System.Collections.Generic;


public class DraggingGestureRecognizer : GestureRecognizer
{

	public OnTouchDragged onTouchDragged;

	float threshold;

	List<Vector2?> startPositions = new List<Vector2?>(touchCountMax);
	List<TouchMovementVector> vectors = new List<TouchMovementVector>(touchCountMax);

	/// <summary>
	/// When true, a start point is taken only from a Began touch. When false, any live touch seen
	/// while idle becomes the start point.
	/// </summary>
	public bool checkFromTouchBegin = false;	

	public HitTestObject startRecognitionHTO;		// 限制Dragging起始點在特定HTO範圍

	public DraggingGestureRecognizer (int threshold)
	{
		this.threshold = threshold;
		for(int i = 0; i < touchCountMax; i++)
		{
			startPositions.Add(null);
			vectors.Add(new TouchMovementVector());
		}
	}

	public override bool onRecognize (TouchEvent touch)
	{
		int fingerId = touch.fingerId;

		if(isRecognized[fingerId] == false)
		{

			if(startPositions[fingerId].HasValue == false)
			{
				bool isCheck = false;

				if(checkFromTouchBegin == true)
				{
					if(touch.phase == TouchPhase.Began)
					{
						isCheck = true;
					}
				}
				else
				{
					if(touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
					{
						isCheck = true;
					}


				}
				if(isCheck == true && checkStartCondition(touch) == true)
				{
					startPositions[fingerId] = touch.position;
				}
			}
			else if(Vector2.Distance(touch.position, startPositions[fingerId].Value) > threshold)
			{
				// Example: with threshold 40 and a start of (100,100), a touch at (130,130) is
				// about 42.4 away, so it is recognized here. Because the base call comes next,
				// this same frame is already delivered as a drag.
				isRecognized[touch.fingerId] = true;
			}

		}

		bool result = base.onRecognize (touch);

		TouchMovementVector vector = vectors[fingerId];

		// Skipped after an ending touch, because the base call has already cleared the start
		// position.
		if(startPositions[fingerId].HasValue == true
		&& vector.fromPos != touch.position)
		{
			vector.fromPos = touch.position;
			vector.fromTime = Time.realtimeSinceStartup;
		}
		return result;
	}

	protected bool checkStartCondition(TouchEvent touch)
	{
		if(startRecognitionHTO == null)
		{
			return true;
		}

		return startRecognitionHTO.hitTest(touch.position);
	}

	protected override void touchIsRecognized (TouchEvent touch)
	{
		TouchMovementVector vector = vectors[touch.fingerId];
		if(touch.position != vector.fromPos)
		{
			vector.touch = touch;
			vector.toTime = Time.realtimeSinceStartup;

			if(vector.duration <= 0)
			{
				throw new System.Exception("Invalid dragging duration");
			}
			callOnTouchDragged(vector);
		}

	}

	protected virtual void callOnTouchDragged(TouchMovementVector vector)
	{
		if(onTouchDragged != null)
		{
			onTouchDragged(this, vector);
		}
	}

	protected override void clearRecognition (int fingerId)
	{
		startPositions[fingerId] = null;
		base.clearRecognition (fingerId);
	}

	public delegate void OnTouchDragged(GestureRecognizer sender, TouchMovementVector vector);
}
