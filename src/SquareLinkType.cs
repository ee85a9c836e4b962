/// <summary>
/// Link direction, with None at 0 and four directions numbered 1 to 4.
/// </summary>
public enum SquareLinkType {
	None = 0,
	Left = 1,
	Right = 2,
	Up = 3,
	Down = 4,
}
