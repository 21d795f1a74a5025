/*
 * A plain copy of one Unity touch's finger id, screen position and phase.
 */
using UnityEngine;

public class TouchEvent
{
	public int fingerId;
	public Vector2 position;
	public TouchPhase phase;

	public TouchEvent (int fingerId, Vector2 position, TouchPhase phase)
	{
		this.fingerId = fingerId;
		this.position = position;
		this.phase = phase;

	}

}
