// Stands in for Thinksquirrel's CameraShake (a renderer effect): each shake is logged instead of moving cameras.
using UnityEngine;

namespace Thinksquirrel.Utilities
{
    public static class CameraShake
    {
        public enum ShakeType { LocalPosition }

        public static void ShakeAll(ShakeType shakeType, int numberOfShakes, Vector3 shakeAmount, Vector3 rotationAmount, float distance, float speed, float decay, float uiShakeModifier, bool multiplyByTimeScale = true)
        {
            Debug.Log("CameraShake " + shakeType + " x" + numberOfShakes + " amount " + shakeAmount + " rotation " + rotationAmount + " distance " + distance + " speed " + speed + " decay " + decay);
        }
    }
}
