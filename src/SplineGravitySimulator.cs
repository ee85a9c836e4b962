using UnityEngine;

/// <summary>
/// Example script to show how you can use SplineProperties as a gravity source
/// </summary>
[AddComponentMenu("SuperSplines/Animation/Gravity Animator")]
public class SplineGravitySimulator : MonoBehaviour {
	
    public Spline spline;

	public float gravityConstant = 9.81f;
	
    public int iterations = 5;

	// Use this for initialization
	void Start () {

		// Built-in gravity is off, so the only pull comes from the spline.
		rigidbody.useGravity = false;
	}
	
	void FixedUpdate () {

        if (rigidbody == null || spline == null)
            return;

        Vector3 tar = spline.GetPositionOnSpline(spline.GetClosestPointParam(rigidbody.position, iterations, 0.0f, 1.0f, 0.01f));
        Vector3 diff = tar - rigidbody.position;
        // diff·|d|⁻³ gives inverse-square strength, e.g. d = 2 gives 9.81·mass/4. Scaling by mass
        // makes the acceleration mass-independent.
        Vector3 force = diff * Mathf.Pow(diff.magnitude, -3) * gravityConstant * rigidbody.mass;
        rigidbody.AddForce(force);
	}
}
