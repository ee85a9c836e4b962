using UnityEngine;



/// <summary>
/// Example script to show how you can use SplineProperties to animate gameobjects
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("")]
public class SplineAnimatorCustomValue : MonoBehaviour {
	
    public Spline spline;

	public float offSet = 0.0f;
	public float passedTime = 0.0f;
	
	public WrapMode wrapMode = WrapMode.Once;
	
	public float speed = 1.0f;
	
	private void Update () {
	
        passedTime += Time.deltaTime * speed;
        float w = WrapValue(passedTime + offSet, 0, 1, wrapMode);
        float b = spline.GetCustomValueOnSpline(w);
        transform.position = spline.GetPositionOnSpline(w);
        transform.rotation = spline.GetOrientationOnSpline(w);
        // b = 0 gives red and b = 1 blue. Values outside 0..1 extrapolate. Reading
        // renderer.material creates a per-object material copy.
        renderer.material.color = Color.red * (1 - b) + Color.blue * b;
        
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
