/*
 * Example enum telling a base class (0) from a subclass (1).
 */
namespace RenleRa.Json.Examples {
	public enum JNObjectType {
		BaseClass = 0,
		SubClass = 1,
	}
}
