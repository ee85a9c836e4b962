// Replaces SuperSplines' Spline: a Hermite (Catmull-Rom) curve through the child SplineNodes, parameter 0..1 by length.
using System.Collections.Generic;
using UnityEngine;

public class Spline : MonoBehaviour
{
    public bool autoClose;

    private SplineInterpolator interpolator = new HermiteInterpolator();
    private SplineNode[] nodes;
    private Vector3[] points = new Vector3[0];
    private float[] arc = new float[0]; // length from the start to each of Samples points per segment
    private float length;
    private const int Samples = 16;
    private bool closedCache;

    public SplineNode[] SplineNodes
    {
        get
        {
            List<SplineNode> list = new List<SplineNode>();
            for (int i = 0; i < transform.childCount; i++)
            {
                SplineNode n = transform.GetChild(i).GetComponent<SplineNode>();
                if (n != null)
                    list.Add(n);
            }
            return list.ToArray();
        }
    }

    public float Length { get { Refresh(); return length; } }

    public GameObject AddSplineNode()
    {
        SplineNode[] current = SplineNodes;
        GameObject go = new GameObject("SplineNode");
        go.transform.parent = transform;
        go.transform.position = current.Length > 0 ? current[current.Length - 1].transform.position : transform.position;
        go.AddComponent<SplineNode>();
        return go;
    }

    public void RemoveSplineNode(SplineNode node)
    {
        node.transform.parent = null;
        Destroy(node.gameObject);
    }

    public Vector3 GetPositionOnSpline(float param)
    {
        Refresh();
        return Evaluate(param);
    }

    public Quaternion GetOrientationOnSpline(float param)
    {
        Refresh();
        if (points.Length < 2)
            return points.Length == 1 ? nodes[0].transform.rotation : transform.rotation;
        int seg;
        float t;
        Locate(param, out seg, out t);
        Vector3 up = Vector3.Lerp(nodes[seg].transform.up, nodes[(seg + 1) % nodes.Length].transform.up, t);
        return Quaternion.LookRotation(interpolator.InterpolateVector(t, seg, autoClose, points, 1), up);
    }

    public float GetCustomValueOnSpline(float param)
    {
        Refresh();
        if (points.Length < 2)
            return points.Length == 1 ? nodes[0].customValue : 0f;
        Vector3[] values = new Vector3[nodes.Length];
        for (int i = 0; i < nodes.Length; i++)
            values[i] = new Vector3(nodes[i].customValue, 0f, 0f);
        int seg;
        float t;
        Locate(param, out seg, out t);
        return interpolator.InterpolateVector(t, seg, autoClose, values, 0).x;
    }

    // A scan of [start, end] by step, then `iterations` rounds each scanning around the best with a quarter step.
    public float GetClosestPointParam(Vector3 point, int iterations, float start, float end, float step)
    {
        Refresh();
        float best = start, bestDist = float.MaxValue, lo = start, hi = end;
        for (int r = 0; r <= iterations; r++)
        {
            int count = Mathf.CeilToInt((hi - lo) / step);
            for (int i = 0; i <= count; i++)
            {
                float p = Mathf.Min(lo + i * step, hi);
                float d = (Evaluate(p) - point).sqrMagnitude;
                if (d < bestDist)
                {
                    bestDist = d;
                    best = p;
                }
            }
            // A closed spline's refinement may cross its seam at 0/1.
            lo = autoClose ? best - step : Mathf.Max(start, best - step);
            hi = autoClose ? best + step : Mathf.Min(end, best + step);
            step *= 0.25f;
        }
        return autoClose ? Mathf.Repeat(best, 1f) : best;
    }

    // Parameters of the nodes along the spline (for BranchingSpline).
    internal float[] NodeParams()
    {
        Refresh();
        float[] result = new float[points.Length];
        for (int i = 1; i < result.Length; i++)
            result[i] = length > 0f ? arc[i * Samples] / length : 0f;
        return result;
    }

    internal Vector3[] NodePositions()
    {
        Refresh();
        return points;
    }

    private Vector3 Evaluate(float param)
    {
        if (points.Length < 2)
            return points.Length == 1 ? points[0] : transform.position;
        int seg;
        float t;
        Locate(param, out seg, out t);
        return interpolator.InterpolateVector(t, seg, autoClose, points, 0);
    }

    // Finds segment and local t for the point at param * Length along the curve.
    private void Locate(float param, out int seg, out float t)
    {
        float d = (autoClose ? Mathf.Repeat(param, 1f) : Mathf.Clamp01(param)) * length;
        int j = 0;
        while (j < arc.Length - 2 && d > arc[j + 1])
            j++;
        float span = arc[j + 1] - arc[j];
        seg = j / Samples;
        t = (j % Samples + (span > 0f ? Mathf.Clamp01((d - arc[j]) / span) : 0f)) / Samples;
    }

    // Reads the node positions; the segment lengths are measured again only when a node moved.
    private void Refresh()
    {
        nodes = SplineNodes;
        Vector3[] pts = new Vector3[nodes.Length];
        bool same = pts.Length == points.Length && closedCache == autoClose;
        for (int i = 0; i < pts.Length; i++)
        {
            pts[i] = nodes[i].transform.position;
            same = same && pts[i] == points[i];
        }
        if (same)
            return;
        points = pts;
        closedCache = autoClose;
        int segs = pts.Length < 2 ? 0 : autoClose ? pts.Length : pts.Length - 1;
        arc = new float[segs * Samples + 1];
        for (int j = 1; j < arc.Length; j++)
        {
            int seg = (j - 1) / Samples;
            Vector3 a = interpolator.InterpolateVector((double)((j - 1) % Samples) / Samples, seg, autoClose, pts, 0);
            Vector3 b = interpolator.InterpolateVector((double)((j - 1) % Samples + 1) / Samples, seg, autoClose, pts, 0);
            arc[j] = arc[j - 1] + (b - a).magnitude;
        }
        length = arc[arc.Length - 1];
    }
}
