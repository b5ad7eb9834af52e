/// <summary>
/// Player identifiers; NONE is the default, with AI and COOP beyond FOUR.
/// </summary>
public enum PlayerID {
	NONE,
	ONE,
	TWO,
	THREE,
	FOUR,
	AI,
	COOP
}
