using UnityEngine;

// covers the whole screen: modal blockers
public class HTOAll : HitTestObject
{
	/// <summary>
	/// Every screen position hits, so it accepts any touch offered.
	/// </summary>
	public override bool hitTest(Vector2 screenPos)
	{
		return true;
	}
}
