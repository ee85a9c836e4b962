/*
 * Moves animatedObject back and forth along a Hermite curve through vectorData, driven by a
 * ping-pong parameter over real time, and draws the curve as gizmo lines in the editor.
 */
using UnityEngine;

/// <summary>
/// Example class showing how you can use interpolations for vectors
/// </summary>
[AddComponentMenu("")]
public class VectorArrayInterpolation : MonoBehaviour
{
    public Vector3[] vectorData;
    public float lineResolution;
    public Transform animatedObject;
    private float parameter;

    private void Update()
    {
        parameter = Mathf.PingPong(Time.realtimeSinceStartup, 1.0f);
        // Maps the 0 to 1 parameter to a segment: with 5 points and parameter 0.6, startIndex is
        // floor(4 * 0.6) = 2.
        int startIndex = Mathf.FloorToInt((vectorData.Length - 1) * parameter);

        float segmentParam = 1.0f / (vectorData.Length - 1);

        // Local parameter inside that segment: (0.6 - 2 * 0.25) / 0.25 = 0.4.
        float w = (parameter - startIndex * segmentParam) / segmentParam;

        SplineInterpolator interpol = new HermiteInterpolator();
        Vector3 worldPos = interpol.InterpolateVector(w, startIndex, false, vectorData, 0);

        animatedObject.transform.position = worldPos;
    }

    void OnDrawGizmos()
    {
        SplineInterpolator interpol = new HermiteInterpolator();
        // Step size per segment; lineResolution 10 gives steps of 0.1.
        float valueDifference = 1.0f / lineResolution;

        for (int i = 0; i < vectorData.Length; i++)
        {
            for (float j = 0.0f; j <= 1.0f - valueDifference; j += valueDifference)
            {
                Vector3 firstPos = interpol.InterpolateVector(j, i, false, vectorData, 0);
                Vector3 secondPos = interpol.InterpolateVector(j + valueDifference, i, false, vectorData, 0);
                Gizmos.DrawLine(firstPos, secondPos);
            }
        }
    }
}
