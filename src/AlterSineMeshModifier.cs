using UnityEngine;

/// <summary>
/// Example script to show how you can modify SplineSineScaleModifier at runtime
/// </summary>
[AddComponentMenu("")]
public class AlterSineMeshModifier : MonoBehaviour
{
    public SplineSineScaleModifier meshModifier;

    private void Update()
    {
        meshModifier.offset += 2.0f * Time.deltaTime;
        meshModifier.sinMultiplicator = Mathf.Sin(Time.time) * 0.75f;
        // Squaring keeps the multiplicator between 0.5 and 1.0625.
        meshModifier.sinMultiplicator = meshModifier.sinMultiplicator * meshModifier.sinMultiplicator + 0.5f;
    }
}
