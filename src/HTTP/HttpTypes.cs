/*
 * Declares a parameterless change callback and a three-step request state: Waiting, Reading, Done.
 */
namespace HTTP {
	public delegate void ContentsChangedDelegate();

	public enum RequestState {
		Waiting = 0,
		Reading = 1,
		Done = 2,
	}
}
