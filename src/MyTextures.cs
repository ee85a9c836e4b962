/// <summary>
/// Texture keys play, t_share, f_share and b_share, numbered 0 to 3.
/// </summary>
public enum MyTextures {
	play = 0,
	t_share = 1,
	f_share = 2,
	b_share = 3,
}
