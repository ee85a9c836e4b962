using UnityEngine;

/// <summary>
/// Old code. Guaranteed that no logic is present here that is not present in the new LocalPlayer
/// </summary>
public class PlayerOLD : MonoBehaviour
{
}
