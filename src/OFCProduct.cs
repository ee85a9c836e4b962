/// <summary>
/// Product codes grouped by hundreds: GM_ values from 1, R_ from 101, S_ from 201, and EXTRA_NOADS
/// at 301.
/// </summary>
public enum OFCProduct {
	GM_NIGHTMARE = 1,
	GM_DOOM = 2,
	GM_FEVERDREAM = 3,
	GM_BOULDERCADE = 4,
	GM_NOFLIP = 5,
	GM_LEAPOFFAITH = 6,
	GM_LABYRINTH = 7,
	GM_NOMISTAKES = 8,
	GM_MANYJUMPS = 9,
	GM_ONENODE = 10,
	R_ONE = 101,
	R_TWO = 102,
	R_THREE = 103,
	S_ONE = 201,
	S_TWO = 202,
	S_THREE = 203,
	EXTRA_NOADS = 301,
}
