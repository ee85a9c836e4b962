using UnityEngine;

/// <summary>
/// Example script to show how you can modify SplineTwistModifier at runtime
/// </summary>
[AddComponentMenu("")]
public class AlterTwistMeshModifier : MonoBehaviour
{
    public SplineTwistModifier meshModifier;

    private void Update()
    {
        // twistOffset rises by 0.1 per second without bound.
        meshModifier.twistOffset += 0.1f * Time.deltaTime;
    }
}
