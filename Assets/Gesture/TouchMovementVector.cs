/*
 * One screen-space drag step: a start position and time, an end time, and an end position that
 * falls back to the touch's position.
 */
using UnityEngine;

public class TouchMovementVector
{
	public TouchEvent touch;
	public Vector2 fromPos;
	public float fromTime;
	public float toTime;

	public float duration
	{
		get
		{
			return toTime - fromTime;
		}
	}
	
	Vector2? _toPos;
	public Vector2 toPos
	{
		get
		{
			if(_toPos.HasValue == true)
			{
				return _toPos.Value;
			}
			return touch.position;
		}
		set
		{
			_toPos = value;
		}
	}
}
