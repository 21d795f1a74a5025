/*
 * The world-space form of a drag step. The converting constructor maps both ends through
 * Utility.ScreenToWorldPoint and fixes toPos, so toPos no longer follows touch.
 */
using UnityEngine;

public class TouchMovementVector3D
{
	public TouchEvent touch;
	public Vector3 fromPos;
	public float fromTime;
	public float toTime;

	public TouchMovementVector3D()
	{
	}

	public TouchMovementVector3D(TouchMovementVector vector)
	{
		touch = vector.touch;
		fromTime = vector.fromTime;
		toTime = vector.toTime;

		fromPos = Utility.ScreenToWorldPoint(vector.fromPos);
		toPos = Utility.ScreenToWorldPoint(vector.toPos);
	}

	public float duration
	{
		get
		{
			return toTime - fromTime;
		}
	}
	
	Vector3? _toPos;
	public Vector3 toPos
	{
		get
		{
			if(_toPos.HasValue == true)
			{
				return _toPos.Value;
			}
			return Utility.ScreenToWorldPoint(touch.position);
		}
		set
		{
			_toPos = value;
		}
	}

	public Vector3 movement
	{
		get
		{
			return toPos - fromPos;
		}
	}

	public Vector3 velocity
	{
		get
		{
			// Example: a movement of (0.3, 0, 0) over a 0.02 s duration gives a velocity of (15,
			// 0, 0).
			return movement/duration;
		}
	}
}
