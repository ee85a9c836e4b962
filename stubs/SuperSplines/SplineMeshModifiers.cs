// Replaces SuperSplines' SplineSineScaleModifier and SplineTwistModifier: cross-section changes for SplineMesh.
using UnityEngine;

public class SplineSineScaleModifier : SplineMeshModifier
{
    public float offset;
    public float sinMultiplicator = 1f;

    // Scales the cross-section by a sine wave once along the spline, shifted by offset.
    public override Vector3 ModifyVertex(Vector3 vertex, float splineParam)
    {
        return vertex * (1f + 0.5f * sinMultiplicator * Mathf.Sin(splineParam * 2f * Mathf.PI + offset));
    }
}

public class SplineTwistModifier : SplineMeshModifier
{
    public float twistOffset;

    // Turns the cross-section about the spline by one full turn along it, plus twistOffset turns.
    public override Vector3 ModifyVertex(Vector3 vertex, float splineParam)
    {
        return Quaternion.AngleAxis((splineParam + twistOffset) * 360f, Vector3.forward) * vertex;
    }
}
