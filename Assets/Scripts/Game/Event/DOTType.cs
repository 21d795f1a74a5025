/// <summary>
/// Kinds of damage over time: flame and poison.
/// </summary>
public enum DOTType {
	Flame,
	Poison
}
