// Replaces SuperSplines' SplineMesh: segmentCount copies of a base mesh bent along a Spline into this object's MeshFilter.
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class SplineMesh : MonoBehaviour
{
    public Spline spline;
    public Mesh baseMesh;
    public int segmentCount = 50;

    private Mesh bentMesh;

    // Rebuilt every frame, so moved nodes, a new segmentCount and animated modifiers show at once.
    private void Update()
    {
        if (spline == null || baseMesh == null)
            return;
        if (bentMesh == null)
            GetComponent<MeshFilter>().mesh = bentMesh = new Mesh();
        Vector3[] source = baseMesh.vertices;
        float minZ = float.MaxValue, maxZ = float.MinValue;
        foreach (Vector3 v in source)
        {
            minZ = Mathf.Min(minZ, v.z);
            maxZ = Mathf.Max(maxZ, v.z);
        }
        SplineMeshModifier[] modifiers = GetComponents<SplineMeshModifier>();
        Vector3[] result = new Vector3[source.Length * Mathf.Max(0, segmentCount)];
        for (int i = 0; i < result.Length; i++)
        {
            Vector3 v = source[i % source.Length];
            // The base mesh's z range spans one segment of the spline.
            float param = (i / source.Length + (maxZ > minZ ? (v.z - minZ) / (maxZ - minZ) : 0f)) / segmentCount;
            Vector3 local = new Vector3(v.x, v.y, 0f);
            foreach (SplineMeshModifier m in modifiers)
                local = m.ModifyVertex(local, param);
            result[i] = transform.InverseTransformPoint(spline.GetPositionOnSpline(param) + spline.GetOrientationOnSpline(param) * local);
        }
        int[] tris = baseMesh.triangles, bentTris = new int[tris.Length * Mathf.Max(0, segmentCount)];
        for (int j = 0; j < bentTris.Length; j++)
            bentTris[j] = tris[j % tris.Length] + j / tris.Length * source.Length;
        bentMesh.vertices = result;
        bentMesh.triangles = bentTris;
    }
}

// A change to the cross-section of a SplineMesh at a spline parameter.
public abstract class SplineMeshModifier : MonoBehaviour
{
    public abstract Vector3 ModifyVertex(Vector3 vertex, float splineParam);
}
