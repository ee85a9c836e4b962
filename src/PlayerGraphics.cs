using UnityEngine;

/// <summary>
/// Takes player position and applies it with a lerp to the Transform component of this GameObject.
/// Settings can be exposed to the user to provide MotionBlur for the Player.
/// </summary>
public class PlayerGraphics : MonoBehaviour
{
    public static float lerpSpeed = 0.5f;

    void Start()
    {

    }

    void LateUpdate()
    {
        // Moves half of the remaining distance each frame, so the smoothing depends on frame rate.
        transform.position = Vector3.Lerp(transform.position, Game.player.transform.position, lerpSpeed);
    }
}
