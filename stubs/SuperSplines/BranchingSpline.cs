// Replaces SuperSplines' BranchingSpline: splines joined where their nodes meet; a walker picks its path at each junction.
using System.Collections.Generic;
using UnityEngine;

public delegate BranchingSplinePath BranchingController(BranchingSplineParameter currentParameter, List<BranchingSplinePath> possiblePaths);

public class BranchingSplineParameter
{
    public Spline spline;
    public float parameter;
    public bool forward = true;
}

public class BranchingSplinePath
{
    public Spline spline;
    public bool forward;
    internal float start;

    public BranchingSplinePath(Spline spline, bool forward)
    {
        this.spline = spline;
        this.forward = forward;
    }
}

public class BranchingSpline : MonoBehaviour
{
    public List<Spline> splines = new List<Spline>();

    public Vector3 GetPosition(BranchingSplineParameter param)
    {
        if (param.spline == null)
            param.spline = splines[0];
        return param.spline.GetPositionOnSpline(param.parameter);
    }

    // Moves distance world units along the walker's direction (backwards when negative).
    public void Advance(BranchingSplineParameter param, float distance, BranchingController controller)
    {
        if (param.spline == null)
            param.spline = splines[0];
        bool back = distance < 0f;
        distance = Mathf.Abs(distance);
        while (distance > 0f)
        {
            bool up = param.forward != back;
            Spline s = param.spline;
            float[] knots = s.NodeParams();
            if (s.autoClose && up && param.parameter >= 1f)
                param.parameter = 0f;
            if (s.autoClose && !up && param.parameter <= 0f)
                param.parameter = 1f;
            int next = -1;
            for (int i = 0; i < knots.Length + (s.autoClose ? 1 : 0); i++)
            {
                float k = i < knots.Length ? knots[i] : 1f; // a closed spline ends at its first node
                if (up ? k > param.parameter + 1e-6f : k < param.parameter - 1e-6f)
                {
                    next = i;
                    if (up)
                        break;
                }
            }
            if (next < 0 || s.Length <= 0f)
                return; // the end of an open spline
            float knot = next < knots.Length ? knots[next] : 1f;
            float gap = Mathf.Abs(knot - param.parameter) * s.Length;
            // Stopping closer to the node than the search's tolerance above would leave the walker stuck short of it.
            if (distance < gap - 2e-6f * s.Length)
            {
                param.parameter += (up ? distance : -distance) / s.Length;
                return;
            }
            distance -= gap;
            param.parameter = knot;
            List<BranchingSplinePath> paths = PathsAt(s.NodePositions()[next % knots.Length], s, up);
            if (paths.Count == 0)
                return;
            BranchingSplinePath path = paths.Count == 1 ? paths[0] : controller(param, paths);
            param.spline = path.spline;
            param.parameter = path.start;
            param.forward = path.forward != back;
        }
    }

    // Every way on from the node at pos except turning back along the spline the walker came on.
    private List<BranchingSplinePath> PathsAt(Vector3 pos, Spline from, bool up)
    {
        List<BranchingSplinePath> paths = new List<BranchingSplinePath>();
        foreach (Spline s in splines)
        {
            Vector3[] pts = s.NodePositions();
            float[] knots = s.NodeParams();
            for (int i = 0; i < pts.Length; i++)
            {
                if ((pts[i] - pos).sqrMagnitude > 1e-4f)
                    continue;
                if ((s.autoClose || i < pts.Length - 1) && !(s == from && !up))
                    paths.Add(new BranchingSplinePath(s, true) { start = knots[i] });
                if ((s.autoClose || i > 0) && !(s == from && up))
                    paths.Add(new BranchingSplinePath(s, false) { start = i == 0 ? 1f : knots[i] });
            }
        }
        return paths;
    }
}
