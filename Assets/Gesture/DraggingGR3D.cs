/*
 * A dragging recognizer with a fixed 40-pixel threshold. After the base class raises its 2D drag
 * event, it raises the same step again with both ends converted to world coordinates.
 */
using UnityEngine;

public class DraggingGR3D : DraggingGestureRecognizer
{

	public OnTouchDragged3D onTouchDragged3D;

	public DraggingGR3D () : base(40)
	{

	}

	protected override void callOnTouchDragged (TouchMovementVector vector)
	{
		base.callOnTouchDragged (vector);


		TouchMovementVector3D vector3D = new TouchMovementVector3D(vector);

		if(onTouchDragged3D!= null)
		{
			onTouchDragged3D(this, vector3D);
		}
	}

	public delegate void OnTouchDragged3D(GestureRecognizer sender, TouchMovementVector3D vector);
}
