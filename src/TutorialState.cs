/// <summary>
/// Six tutorial steps in order, from Start (0) to End (5).
/// </summary>
public enum TutorialState {
	Start = 0,
	JumpLong = 1,
	JumpSeveralTimes = 2,
	Flip = 3,
	FlipAirborn = 4,
	End = 5,
}
