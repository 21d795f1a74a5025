using UnityEngine;

public abstract class HitTestObject3D : HitTestObject
{
	protected Transform transform;	// followed transform, or null for a fixed shape
	protected Vector3 offset;

	protected Vector3 origin
	{
		get
		{
			return (object)transform != null ? transform.position + offset : offset;
		}
	}

	public override bool hitTest(Vector2 screenPos)
	{
		// The object cast tells a destroyed followed transform from none; a destroyed one never
		// hits.
		if((object)transform != null && transform == null)
		{
			return false;
		}
		Camera cam = Camera.main;
		// Depth from the camera to origin puts the point on the shape's plane.
		Vector3 worldPos = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, origin.z - cam.transform.position.z));
		return hitTestWorldPoint(worldPos);
	}

	// x and y of a world point against the shape
	public abstract bool hitTestWorldPoint(Vector3 worldPos);
}
