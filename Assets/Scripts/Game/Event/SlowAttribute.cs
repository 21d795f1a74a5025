/// <summary>
/// A slow effect's factor and how long it lasts.
/// </summary>
public struct SlowAttribute {
	public float factor;
	public float duration;
}
