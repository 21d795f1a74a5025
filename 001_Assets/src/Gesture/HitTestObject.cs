using UnityEngine;

public abstract class HitTestObject
{
	public string name;

	public abstract bool hitTest(Vector2 screenPos);
}
