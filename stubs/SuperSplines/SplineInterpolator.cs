// Replaces SuperSplines' SplineInterpolator and HermiteInterpolator: a Catmull-Rom Hermite curve through a point array.
using UnityEngine;

public abstract class SplineInterpolator
{
    // Segment index..index+1 at t in 0..1; derivationOrder 0 gives the point, 1 the first derivative.
    public abstract Vector3 InterpolateVector(double t, int index, bool autoClose, Vector3[] nodes, int derivationOrder);
}

public class HermiteInterpolator : SplineInterpolator
{
    public override Vector3 InterpolateVector(double t, int index, bool autoClose, Vector3[] nodes, int derivationOrder)
    {
        Vector3 p0 = At(nodes, index - 1, autoClose), p1 = At(nodes, index, autoClose);
        Vector3 p2 = At(nodes, index + 1, autoClose), p3 = At(nodes, index + 2, autoClose);
        Vector3 m1 = (p2 - p0) * 0.5f, m2 = (p3 - p1) * 0.5f;
        float s = (float)t, s2 = s * s, s3 = s2 * s;
        if (derivationOrder == 0)
            return (2 * s3 - 3 * s2 + 1) * p1 + (s3 - 2 * s2 + s) * m1 + (3 * s2 - 2 * s3) * p2 + (s3 - s2) * m2;
        return (6 * s2 - 6 * s) * p1 + (3 * s2 - 4 * s + 1) * m1 + (6 * s - 6 * s2) * p2 + (3 * s2 - 2 * s) * m2;
    }

    private static Vector3 At(Vector3[] nodes, int i, bool autoClose)
    {
        int n = nodes.Length;
        return nodes[autoClose ? (i % n + n) % n : Mathf.Clamp(i, 0, n - 1)];
    }
}
