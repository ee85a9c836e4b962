using UnityEngine;

/// <summary>
/// Example script to show how you can use SplineProperties to animate gameobjects
/// </summary>
[AddComponentMenu("SuperSplines/Animation/Regular Animator")]
public class SplineAnimator : MonoBehaviour {
	
    public Spline spline;

	public float offSet = 0.0f;
	public float passedTime = 0.0f;
	
	public WrapMode wrapMode = WrapMode.Once;
	
	public float speed = 1.0f;
	
	private void Update () {
	
        // passedTime grows without bound. With speed 1 one full pass over 0..1 takes a second.
        passedTime += Time.deltaTime * speed;
        // offSet shifts the phase, e.g. 0.25 starts a quarter along.
        float w = WrapValue(passedTime + offSet, 0, 1, wrapMode);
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
		// Once and ClampForever stop at the ends. Modes not listed return v unwrapped.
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
