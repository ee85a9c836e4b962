using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class PlayerAngleHandler : MonoBehaviour
{
    /// <summary>
    /// Reference to the player calling this
    /// </summary>
    public BasePlayer player;

    /// <summary>
    /// Line showing the jump direction
    /// </summary>
    public LineRenderer lineRenderer;

    /// <summary>
    /// The angle in which the player will jump
    /// </summary>
    private Vector3 jumpAngle;

    /// <summary>
    /// Start point of the jump direction line
    /// </summary>
    public Transform JumpDirStart;
    private bool jumpDir;

    private void Start()
    {
        // The aim line is always shown until the tutorial is done, whatever the setting.
        if (Settings.JumpDirEnabled || PlayerPrefs.GetInt("tutorialDone", 0) < 1)
            jumpDir = true;
    }

    /// <summary>
    /// Keeps the angle updated every frame
    /// </summary>
    public void DoUpdate(Vector2 up)
    {
        if (player.isSurfaced)
        {
            // While surfaced the aim turns towards the surface normal at a rate scaled by game
            // speed.
            jumpAngle = Vector3.RotateTowards(jumpAngle, up, Time.deltaTime * jumpAngleRotationSpeed * Game.gameSpeed, 0.1f);
        }
        else
        {
        if (player.jumping == false)
        {
            float angleDir = 0.55f;
            if (player.flipped) angleDir = -angleDir;

            // In the air and not jumping it aims up and forward, mirrored when flipped.
            jumpAngle = Vector3.RotateTowards(jumpAngle, new Vector3(angleDir, 1, 0).normalized, 1f, 0.1f);
        }
        }

        if (lineRenderer)
        {
            if (!jumpDir || player.jumping)
            {
                lineRenderer.enabled = false;
            }
            else
            {
                lineRenderer.enabled = true;
                lineRenderer.SetPosition(0, JumpDirStart.position);
                // The aim line is drawn 40 units long.
                lineRenderer.SetPosition(1, JumpDirStart.position + jumpAngle * 40);
            }
        }
    }

    /// <summary>
    /// Returns the angle
    /// </summary>
    /// <returns>The angle normalized</returns>
    public Vector3 GetJumpAngle()
    {
        Vector2 ang = jumpAngle.normalized;
        return ang;
    }

    public void SetDirectly(Vector3 newAngle)
    {
        jumpAngle = newAngle;
    }

    /// <summary>
    /// The speed at which the player will change direction, little or no direct effect
    /// </summary>
    public float jumpAngleRotationSpeed = 1f;
}
