/// <summary>
/// Pairs a type index with a float value.
/// </summary>
public class GameAttributeTypeEntry {
	public int typeIndex;
	public float entry;
}
