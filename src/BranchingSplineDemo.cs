using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Example script to show how you can move on a BranchingSpline
/// </summary>
[AddComponentMenu("")]
public class BranchingSplineDemo : MonoBehaviour
{
    public BranchingSpline bSpline;

    public BranchingSplineParameter bParam = new BranchingSplineParameter();

    private void Update()
    {
        // Check for key pressing
        if (Input.GetKey(KeyCode.UpArrow))
        {
            // Advances 10 units per second. Holding both keys cancels out.
            bSpline.Advance(bParam, Time.deltaTime * 10.0f, JunctionController);
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            bSpline.Advance(bParam, -Time.deltaTime * 10.0f, JunctionController);
        }

        // Update the objects position
        transform.position = bSpline.GetPosition(bParam);
    }

    /// <summary>
    /// Called at each junction to choose the next path; here any path is picked at random.
    /// </summary>
    private BranchingSplinePath JunctionController(BranchingSplineParameter currentParameter, List<BranchingSplinePath> possiblePaths)
    {
        // Select one of the possible paths at random
        int pathIndex = Random.Range(0, possiblePaths.Count);
        return possiblePaths[pathIndex];
    }
}
