/// <summary>
/// Node kinds, with NONE at 0 and nine named shapes numbered 1 to 9.
/// </summary>
public enum UniqueNodeID {
	NONE = 0,
	Sidehouse = 1,
	Thouse = 2,
	RockWithTelephonePole = 3,
	Stairs = 4,
	RectRock = 5,
	HalfPyramid = 6,
	CircleRock = 7,
	SideHouse2 = 8,
	SRock = 9,
}
