/// <summary>
/// Friend record: numeric user id, Facebook id and name, picture URL, Model, Gear.
/// </summary>
public struct OFCFriend {
	public long UserId;
	public string FacebookId;
	public string UserName;
	public string FacebookName;
	public string PictureUrl;
	public int Model;
	public int Gear;
}
