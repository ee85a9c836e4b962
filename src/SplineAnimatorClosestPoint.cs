using UnityEngine;

/// <summary>
/// Example script to show how you can use SplineProperties to make an object follow a target
/// </summary>
[AddComponentMenu("SuperSplines/Animation/Closest Point Animator")]
public class SplineAnimatorClosestPoint : MonoBehaviour {
	
    public Spline spline;

	public Transform target;

	public float offset = 0.0f;
	
	public WrapMode wMode = WrapMode.Once;
	
    public int iterations = 5;
    public float diff = 0.5f;
	
	private void Update () {
	
		if (target == null || spline == null)
			return;

        // Takes the spline parameter nearest the target (searched over 0..1). offset then moves
        // ahead of or behind that point.
        float w = WrapValue(spline.GetClosestPointParam(target.position, iterations, 0.0f, 1.0f, 0.01f) + offset, 0, 1, wMode);

        transform.position = spline.GetPositionOnSpline(w);
        transform.rotation = spline.GetOrientationOnSpline(w);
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
		// For v = 1.2, Loop gives 0.2, PingPong 0.8 and Once 1.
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
