/*
 * Recognizes fast, fairly straight swipes as sword swings. Every touch is forwarded to an inner
 * dragging recognizer. Each drag segment from finger 0 is converted to world space and measured
 * for speed. A segment at or above speedThreshole opens a swing record. Later segments keep it
 * open while they stay fast and within angleThreshole degrees of the recorded direction. A slow or
 * turning segment, or the end of the touch, fires onSwordSwung with the record and stops
 * recognizing that finger, which clears the record.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SwordGestureRecognizer : GestureRecognizer
{	
	
	public OnSwordSwung onSwordSwung;
	
	private float speedThreshole;
	
	private float angleThreshole;
	
	DraggingGestureRecognizer draggingGR = new DraggingGestureRecognizer(40);
	
	/// <summary>
	/// Swing records indexed by fingerId, with one null slot per possible finger; null means no
	/// swing in progress.
	/// </summary>
	List<TouchMovementVector3D> vectors = new List<TouchMovementVector3D>();
	
	public SwordGestureRecognizer(float speedThreshole, float angleThreshole)
	{
		this.speedThreshole = speedThreshole;
		this.angleThreshole = angleThreshole;
		
		
		//init vectors
		for (int i = 0; i < GestureRecognizer.touchCountMax; i++) 
		{
			vectors.Add(null);	
		}
		
		draggingGR.onTouchDragged += onTouchDragged;
	}
	
	#region Check From Touch Begin
	public bool checkFromTouchBegin
	{
		set
		{
			draggingGR.checkFromTouchBegin = value;
		}
		get
		{
			return draggingGR.checkFromTouchBegin;	
		}
	}
	#endregion
	
	
	#region Attack
	/// <summary>
	/// The finger counts as recognized once a swing record exists, so an ordinary drag that never
	/// reaches swing speed stays unrecognized.
	/// </summary>
	public override bool onRecognize(TouchEvent touch)
	{
		draggingGR.recognize(touch);
		
		if(vectors[touch.fingerId] != null)
		{
			isRecognized[touch.fingerId] = true;
		}
		
		return base.onRecognize(touch);
	}
	
	
	private void onTouchDragged(GestureRecognizer sender, TouchMovementVector touchVector)
	{
		TouchEvent touch = touchVector.touch;
		Vector2 fromPos = touchVector.fromPos;
		float duration = touchVector.duration;
		
		if(touch.fingerId != 0)
		{
			return;
		}
		
		Vector3 from3DPos = Utility.ScreenToWorldPoint(fromPos);
		Vector3 to3DPos = Utility.ScreenToWorldPoint(touch.position);
		
		Vector3 vector = (to3DPos - from3DPos);
		
		// World units per the segment's own duration; for example 2 units over 0.1 s gives 20,
		// compared against speedThreshole.
		float speed = vector.magnitude / duration;
		Debug.Log("speed " + speed);
		
		if(vectors[touch.fingerId] == null)
		{
			if(speed >= speedThreshole)
			{
				vectors[touch.fingerId] = new TouchMovementVector3D();
				vectors[touch.fingerId].touch = touch;
				vectors[touch.fingerId].fromPos = from3DPos;
				vectors[touch.fingerId].fromTime = Time.time;	
			}
		}
		else
		{
			Vector3 previousVector = vectors[touch.fingerId].toPos - vectors[touch.fingerId].fromPos;
			
			bool toUpdateVector = false;
			
			Debug.Log("angle " + Vector3.Angle(vector, previousVector));
			// Both conditions must hold; if a fast segment turns past the angle limit, the swing
			// so far is confirmed instead.
			if(speed >= speedThreshole && Vector3.Angle(vector, previousVector) <= this.angleThreshole)
			{
				toUpdateVector = true;
				
				vectors[touch.fingerId].touch = touch;
				vectors[touch.fingerId].toTime = Time.time;
			}
			
			// Ending the touch confirms even a segment that just updated the record.
			if(!toUpdateVector || touch.phase == TouchPhase.Ended)
			{
				confirmRecognition(touch);
			}
		}
	}
	
	private void confirmRecognition(TouchEvent touch)
	{
		TouchMovementVector3D vector = vectors[touch.fingerId];
		
		if(onSwordSwung != null)
		{
			onSwordSwung(this, vector);	
		}
		
		stopRecognizing(touch.fingerId);
	}
	
	/// <summary>
	/// Left empty, so the base handling does not run for this recognizer.
	/// </summary>
	protected override void touchIsRecognized(TouchEvent touch)
	{
		
	}
	
	/// <summary>
	/// Resets the inner dragger and the record, so the next fast segment starts a fresh swing.
	/// </summary>
	protected override void clearRecognition(int fingerId)
	{
		draggingGR.cancelRecognizing(fingerId);
		
		vectors[fingerId] = null;
		
		base.clearRecognition(fingerId);
	}
	
	public override void stopRecognizing()
	{
		draggingGR.stopRecognizing();
		
		base.stopRecognizing();
	}
	#endregion
	
	#region Delegate
	public delegate void OnSwordSwung(GestureRecognizer sender, TouchMovementVector3D vector);
	#endregion
}
