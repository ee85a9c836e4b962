// Replaces SuperSplines' SplineNode: a control point of the parent Spline (its transform's position and up).
using UnityEngine;

public class SplineNode : MonoBehaviour
{
    public float customValue;
}
