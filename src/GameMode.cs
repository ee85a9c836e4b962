/// <summary>
/// Game modes with None at -1; secret modes start at 100, and Tutorial is 1000.
/// </summary>
public enum GameMode {
	None = -1,
	Easy = 0,
	Medium = 1,
	Hard = 2,
	Nightmare = 3,
	FeverDream = 4,
	BoulderCade = 5,
	NoFlip = 6,
	LeapOfFaith = 7,
	Labyrinth = 8,
	NoMistakes = 9,
	ManyJumps = 10,
	DontTouchGround = 11,
	Doom = 12,
	OneNode = 13,
	SecretA = 100,
	SecretB = 101,
	SecretC = 102,
	Tutorial = 1000,
}
