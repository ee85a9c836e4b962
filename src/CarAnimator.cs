using UnityEngine;

/// <summary>
/// Example script to show how you can use SplineProperties to move an objects in a Spline path
/// </summary>
[AddComponentMenu("")]
public class CarAnimator : MonoBehaviour
{
    public Spline spline;

    public float passedTime = 0.0f;

    public float rotationOffset = 0.0f;
    public WrapMode wrapMode = WrapMode.Once;

    public float speed = 1.0f;

    private void Update()
    {

        passedTime += Time.deltaTime * speed;
        float w = WrapValue(passedTime, 0, 1, wrapMode);
        // Orientation is sampled at passedTime plus rotationOffset, so the car can face a point
        // ahead of or behind its position.
        transform.rotation = spline.GetOrientationOnSpline(WrapValue(passedTime + rotationOffset, 0, 1, wrapMode));
        // Uses the rotation set just above. It shifts left of the spline by half the custom value,
        // e.g. 2 gives 1 unit.
        transform.position = spline.GetPositionOnSpline(w) - transform.right * spline.GetCustomValueOnSpline(w) * 0.5f;

    }

    /// <summary>
    /// Function that mimics the unity WrapModes
    /// </summary>
    /// <param name="v">V.</param>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    /// <param name="wMode">W mode.</param>
    private float WrapValue(float v, float start, float end, WrapMode wMode)
    {
        // Once and ClampForever stop the car at the path end.
        switch (wMode)
        {
            case WrapMode.ClampForever:
            case WrapMode.Once:
                return Mathf.Clamp(v, start, end);
            case WrapMode.Default:
            case WrapMode.Loop:
                return Mathf.Repeat(v, end - start) + start;
            case WrapMode.PingPong:
                return Mathf.PingPong(v, end - start) + start;
        }
        return v;
    }
}
