/// <summary>
/// Numbers the three attributes, HP, damage and defense, from zero.
/// </summary>
public enum AttributeIndex {
	HP = 0,
	Damage = 1,
	Defense = 2
}
