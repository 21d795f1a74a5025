/*
 * A scroll bar driven by a DraggingGR3D. A drag must begin with a Began touch that hits an
 * HTO3DRect built from the bar's transform and frame. Each world-space step scrolls the bar, and
 * lifting the finger ends scrolling with the last recorded velocity.
 */
using UnityEngine;

public class GRScrollBar : ScrollBar
{
	public string addGestureRecognizerName;

	protected DraggingGR3D gr;

	Vector3 lastVelocity;
	int lastDragFrame;

	public GRScrollBar ()
	{
	}

	protected override void Awake ()
	{
		base.Awake ();
		// Only a non-empty name registers a recognizer. Without one, gr stays null until
		// addGestureRecognizer is called.
		if(addGestureRecognizerName != string.Empty)
		{
			addGestureRecognizer(addGestureRecognizerName);
		}
	}
		
	public void addGestureRecognizer(string name)
	{
		gr = new DraggingGR3D();
		gr.startRecognitionHTO = new HTO3DRect(transform,frame);
		gr.checkFromTouchBegin = true;
		gr.onTouchDragged3D += onTouchDragged3D;
		gr.onRecognizingStopped += onTouchDraggingStopped;
		TouchEventDispacher.sharedInstance.addGestureRecognizer(name,gr);
	}

	void onTouchDragged3D(GestureRecognizer sender, TouchMovementVector3D vector)
	{
		if(gameObject.active == false)
		{
			return;
		}

		scroll(vector.movement);
		lastVelocity = vector.velocity;
		lastDragFrame = Time.frameCount;

		if(didScrollBarMove != null)
		{
			if(vector.movement.magnitude > 0)
			{
				didScrollBarMove(this);	
			}
		}
	}

	void onTouchDraggingStopped(GestureRecognizer sender, int fingerId)
	{
		if(gameObject.active == false)
		{
			return;
		}


		// Zero means no velocity was recorded since the previous stop, so there is nothing to end.
		// It is reset after each stop.
		if(lastVelocity.magnitude == 0)
		{
			return;
		}
		// a finger held still before it lifts ends the drag with no speed
		endScrolling(Time.frameCount - lastDragFrame > 1 ? Vector3.zero : lastVelocity);
		lastVelocity = Vector3.zero;
	}

	public void setInputEnabled(bool isEnabled)
	{
		// Needs gr to exist. Disabling stops the recognizer, which may call
		// onTouchDraggingStopped.
		gr.isEnabled = isEnabled;
	}
}
