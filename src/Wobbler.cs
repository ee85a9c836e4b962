/*
 * Swings an object's local position between basePos plus and minus positionWobbleDirection. Its
 * local rotation swings between -rotationAmount and +rotationAmount degrees about
 * rotationWobbleAxis. wobbleCurve eases both.
 */
using UnityEngine;

public class Wobbler : MonoBehaviour {
	public Vector3 positionWobbleDirection = Vector3.up;
	public Vector3 rotationWobbleAxis = Vector3.forward;
	public float rotationAmount = 10f;
	public float positionSpeed = 0.2f;
	public float rotationSpeed = 0.3f;

	public AnimationCurve wobbleCurve;

	private float t = 0.5f;
	private float lerp1;
	private float lerp2;
	private Vector3 basePos;
	private Quaternion lowRot;
	private Quaternion highRot;

	private void Start () {
		t = 0.5f;
		basePos = transform.localPosition;
		lowRot = Quaternion.AngleAxis(-rotationAmount, rotationWobbleAxis);
		highRot = Quaternion.AngleAxis(rotationAmount, rotationWobbleAxis);				
	}

	// Update is called once per frame
	private void Update () {
		t += Time.deltaTime;
		// PingPong makes one round trip every 2 / speed seconds, for example 10 s at 0.2. Starting
		// t at 0.5 offsets the phase.
		lerp1 = wobbleCurve.Evaluate(Mathf.PingPong(t * positionSpeed, 1f));
		lerp2 = wobbleCurve.Evaluate(Mathf.PingPong(t * rotationSpeed, 1f));
		
		transform.localPosition = Vector3.Lerp(basePos + positionWobbleDirection, basePos - positionWobbleDirection, lerp1);
		// This replaces whatever local rotation the object started with.
		transform.localRotation = Quaternion.Lerp(lowRot, highRot, lerp2);
	}
}
