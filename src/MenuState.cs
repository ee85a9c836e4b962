/// <summary>
/// Six menu screens numbered 0 to 5, from Intro to Credits.
/// </summary>
public enum MenuState {
	Intro = 0,
	ModeSelect = 1,
	Settings = 2,
	Highscores = 3,
	Apparel = 4,
	Credits = 5,
}
