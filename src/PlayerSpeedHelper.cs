using UnityEngine;

/// <summary>
/// This helper class calculates average player speed.
/// </summary>
public class PlayerSpeedHelper : MonoBehaviour
{
    /// <summary>
    /// Local player reference
    /// </summary>
    public LocalPlayer player;

    /// <summary>
    /// The average speed in units per second
    /// </summary>
    public float unitsPerSecond;

    /// <summary>
    /// Previous player position
    /// </summary>
    private Vector3 prevPos;

    public float softnessFactor = 5f;

    void Start()
    {
        prevPos = transform.position;
    }

    void FixedUpdate()
    {
        // Only run when !player.surfaced
        if (player.isSurfaced)
            return;

        // Airborne speed is sampled per fixed step; surfaced speed is sampled per frame in Update.
        float speed = (prevPos - transform.position).magnitude / Time.fixedDeltaTime;

        // Time.deltaTime read inside FixedUpdate equals the fixed step.
        UpdateAvarageSpeed(speed, Time.deltaTime);

        prevPos = transform.position;
    }
    

    void Update()
    {
        // Only run when player.surfaced
        if (!player.isSurfaced)
            return;

        float speed = (prevPos - transform.position).magnitude / Time.deltaTime;

        UpdateAvarageSpeed(speed, Time.deltaTime);

        prevPos = transform.position;
    }

    /// <summary>
    /// Lerps unitsPerSecond with a speed input
    /// </summary>
    /// <param name="speed"></param>
    /// <param name="deltaTime"></param>
    private void UpdateAvarageSpeed(float speed, float deltaTime)
    {
        // Exponential smoothing: with softness 5 and a 0.02 s step, each sample moves the average
        // 10% of the way.
        unitsPerSecond = Mathf.Lerp(unitsPerSecond, speed, softnessFactor * deltaTime);
    }

}
