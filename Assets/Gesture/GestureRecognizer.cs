/*
 * Base class for per-finger gesture recognizers fed by the dispatcher. recognize passes touches on
 * only while enabled. onRecognize marks the finger as touched and calls touchIsRecognized once a
 * subclass has set isRecognized. On an ending touch it stops that finger, firing
 * onRecognizingStopped if the finger was recognized, then clears its state. The per-finger arrays
 * are indexed by fingerId, so ids must be below touchCountMax.
 */
using UnityEngine;

public abstract class GestureRecognizer
{
	public delegate void OnRecognizingStopped(GestureRecognizer sender, int fingerId);
	public delegate void OnRecognizingCancelled(GestureRecognizer sender, int fingerId);

	public string name;
	public OnRecognizingStopped onRecognizingStopped;
	public OnRecognizingCancelled onRecognizingCancelled;

	protected abstract void touchIsRecognized(TouchEvent touch);

	/// <summary>
	/// Read once when the class is initialized; the arrays below are sized from it.
	/// </summary>
	public static int touchCountMax = TouchEventDispacher.touchCountMax;
	protected bool _isEnabled = true;
	public virtual bool isEnabled
	{
		get
		{
			return _isEnabled;
		}
		set
		{		
			if(_isEnabled == value)
			{
				return;
			}
			_isEnabled = value;

			if(value == false)
			{
				stopRecognizing();
			}
		}
	}

	public GestureRecognizer ()
	{
		for(int i = 0; i < touchCountMax; i++)
		{
			isRecognized[i] = false;
			isDirty[i] = false;
		}
	}

	public virtual bool recognize(TouchEvent touch)
	{
		if(_isEnabled == false)
		{
			return false;
		}
		return onRecognize(touch);
	}
	public virtual bool onRecognize(TouchEvent touch)
	{
		isDirty[touch.fingerId] = true;
		bool _isRecognized = isRecognized[touch.fingerId];
		if(_isRecognized)
		{
			touchIsRecognized(touch);
		}
		if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
		{
			stopRecognizing(touch.fingerId);
		}
		// Returns the state from before the stop, so the ending touch of a recognized gesture
		// still reports true.
		return _isRecognized;
	}

	protected bool[] isRecognized = new bool[touchCountMax];
	protected bool[] isDirty = new bool[touchCountMax];

	protected virtual void stopRecognizing(int fingerId)
	{
		if(isRecognized[fingerId])
		{
			if(onRecognizingStopped != null)
			{
				onRecognizingStopped(this, fingerId);
			}
		}
		checkClearRecognition(fingerId);
	}

	public virtual void cancelRecognizing(int fingerId)
	{
		checkClearRecognition(fingerId);
		if(onRecognizingCancelled != null)
		{
			onRecognizingCancelled(this, fingerId);
		}
	}

	/// <summary>
	/// Clearing runs only for fingers that have reached the base onRecognize since the last clear.
	/// </summary>
	private void checkClearRecognition(int fingerId)
	{
		if(isDirty[fingerId])
		{
			isDirty[fingerId] = false;
			clearRecognition(fingerId);
		}
	}

	protected virtual void clearRecognition(int fingerId)
	{
		isRecognized[fingerId] = false;
	}

	public virtual void stopRecognizing()
	{
		for(int i = 0; i < touchCountMax; i++)
		{
			stopRecognizing(i);
		}
	}
}
