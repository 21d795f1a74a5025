/*
 * Fixed capsule-shaped hit area; offset is set to from, so screen points are projected at its
 * depth.
 */
using UnityEngine;

public class HTO3DLine : HitTestObject3D
{
	Vector2 from;
	Vector2 to;
	float radius;

	public HTO3DLine(Vector3 from, Vector3 to, float radius)
	{
		this.offset = from;
		this.from = from;
		this.to = to;
		this.radius = radius;
	}

	// within radius of the segment from-to
	public override bool hitTestWorldPoint(Vector3 worldPos)
	{
		Vector2 p = new Vector2(worldPos.x, worldPos.y);
		Vector2 line = to - from;
		// t clamps to the segment's ends; a zero-length segment reduces to a circle around from.
		float t = line.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(p - from, line) / line.sqrMagnitude) : 0;
		return (p - (from + line * t)).sqrMagnitude <= radius * radius;
	}
}
