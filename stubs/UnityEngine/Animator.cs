// Plain stand-in for the Unity engine: Animator as a data holder (parameters, speed, the state last played).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;
        // Made on first use, so copies of an unused prefab do not share them.
        Dictionary<string, float> floats;
        Dictionary<string, bool> bools;
        string state = "";

        public void SetFloat(string name, float value) { (floats ??= new Dictionary<string, float>())[name] = value; }
        public float GetFloat(string name) => floats != null && floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetBool(string name, bool value) { (bools ??= new Dictionary<string, bool>())[name] = value; }
        // No state machine runs here, so a trigger stays set until it is reset.
        public void SetTrigger(string name) { SetBool(name, true); }
        public void ResetTrigger(string name) { SetBool(name, false); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { state = stateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);

        // Inverse kinematics only bends the drawn pose; nothing is drawn here.
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight) { }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;
        internal AnimatorStateInfo(string name) { this.name = name; }
        public bool IsName(string name) => name == this.name || name.EndsWith("." + this.name);
    }
}
