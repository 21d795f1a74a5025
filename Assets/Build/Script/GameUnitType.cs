/// <summary>
/// Game unit kinds numbered 0 to 3, None being 3.
/// </summary>
public enum GameUnitType {
	Weapon = 0,
	Armor = 1,
	Item = 2,
	None = 3
}
