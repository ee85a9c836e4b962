using UnityEngine;

/// <summary>
/// Example class showing how you can create and remove Spline nodes during runtime
/// and how to update the spline mesh accordingly
/// </summary>
[AddComponentMenu("")]
public class NodeCreator : MonoBehaviour {

    public Spline spline;
    public SplineMesh splineMesh;
	
	void Update ()
    {
        Move();

        // Because we want to create and destroy nodes, we need to update the spline mesh when we are done
        // There is no "RebuildSplineMesh" function because this would slow down the system by updating the mesh
        // each frame, just because you want to create a node. By changing the segmentCount, we update the mesh
        // only when we want to
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // The new node is placed at this object's current position.
            GameObject go = spline.AddSplineNode();
            go.transform.position = transform.position;

            // Three mesh segments are added per node and removed per node below, so the count
            // stays in step.
            splineMesh.segmentCount += 3;
        }

        if (Input.GetKeyDown(KeyCode.X))
        {
            SplineNode[] nodes = spline.SplineNodes;
            // With no nodes, nothing is removed and the segment count stays unchanged.
            if (nodes.Length < 1)
                return;

            SplineNode first = nodes[0];
            spline.RemoveSplineNode(first);

            splineMesh.segmentCount -= 3;
        }
	}

    void Move()
    {
        // Bad input system for demonstration purpose. 

        if (Input.GetKey(KeyCode.W))
        {
            // Moves 4 units per second along world axes, ignoring this object's rotation.
            transform.position += Vector3.forward * Time.deltaTime * 4.0f;
        }

        if (Input.GetKey(KeyCode.S))
        {
            transform.position += Vector3.back * Time.deltaTime * 4.0f;
        }

        if (Input.GetKey(KeyCode.A))
        {
            transform.position += Vector3.left * Time.deltaTime * 4.0f;
        }

        if (Input.GetKey(KeyCode.D))
        {
            transform.position += Vector3.right * Time.deltaTime * 4.0f;
        }
    }
}
