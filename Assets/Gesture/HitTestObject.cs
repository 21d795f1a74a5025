using UnityEngine;

public abstract class HitTestObject
{
	public string name = string.Empty;	// the screens switch on it and read it as text

	/// <summary>
	/// screenPos is in pixels, as Input touch positions are.
	/// </summary>
	public abstract bool hitTest(Vector2 screenPos);
}
