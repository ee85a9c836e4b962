using UnityEngine;

/// <summary>
/// A mode's backdrop (a prefab under Resources/backgrounds). Its Shading texture is copied into the
/// player's shared shading texture, which MenuStateMachine resets from its base copy.
/// </summary>
public class Background : MonoBehaviour
{
	public static Background Instance;

	public Texture2D Shading;
	public Color BGGradientColor;

	void Awake()
	{
		Instance = this;
		SetShading(Shading);
	}

	public static void SetShading(Texture2D shading)
	{
		Texture2D playerShading = Resources.Load<Texture2D>("skins/VariablePlayerShading");
		playerShading.SetPixels(shading.GetPixels());
		playerShading.Apply();
	}
}
