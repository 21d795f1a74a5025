/*
 * Circular hit area in world x and y, centered on a followed transform plus offset, or on a fixed
 * point.
 */
using UnityEngine;

public class HTO3DCircle : HitTestObject3D
{
	float radius;

	public HTO3DCircle(Transform transform, Vector3 offset, float radius)
	{
		this.transform = transform;
		this.offset = offset;
		this.radius = radius;
	}

	public HTO3DCircle(Vector3 center, float radius)
	{
		this.offset = center;
		this.radius = radius;
	}

	public override bool hitTestWorldPoint(Vector3 worldPos)
	{
		Vector3 center = origin;
		Vector2 d = new Vector2(worldPos.x - center.x, worldPos.y - center.y);
		// Comparing squared lengths avoids a square root.
		return d.sqrMagnitude <= radius * radius;
	}
}
