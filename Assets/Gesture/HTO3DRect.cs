/*
 * Rectangle hit area that follows a transform. Offsets from the transform's position are divided
 * by its lossy scale before the bounds check, so the rect scales with the transform.
 */
using UnityEngine;

public class HTO3DRect : HitTestObject3D
{
	Rect rect;	// in the transform's local units

	public HTO3DRect(Transform transform, Rect rect)
	{
		this.transform = transform;
		this.rect = rect;
	}

	public override bool hitTestWorldPoint(Vector3 worldPos)
	{
		Vector3 pos = origin;
		Vector3 scale = transform.lossyScale;
		float x = (worldPos.x - pos.x) / scale.x;
		float y = (worldPos.y - pos.y) / scale.y;
		return x >= rect.x && x <= rect.x + rect.width && y >= rect.y && y <= rect.y + rect.height;
	}
}
