/// <summary>
/// Bit flags for careers, so one value can combine several.
/// </summary>
[System.Flags]
public enum CareerIndex {
	None = 0,
	Hammer = 1,
	Magic = 2,
	Sword = 4
}
