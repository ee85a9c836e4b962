using UnityEngine;

/// <summary>
/// A friend's profile picture on a highscore row.
/// </summary>
public class FacebookImage : MonoBehaviour
{
}
