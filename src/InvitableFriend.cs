/// <summary>
/// Holds an invitable friend's id, display name and picture URL as strings.
/// </summary>
public struct InvitableFriend {
	public string Id;
	public string Name;
	public string PictureUrl;
}
