// Plain stand-in for the Unity engine: AnimationCurve (cubic Hermite between keys, clamped outside them), Keyframe, WrapMode.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public class AnimationCurve
    {
        List<Keyframe> k = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return k.ToArray(); }
            set { k = new List<Keyframe>(value); k.Sort((a, b) => a.time.CompareTo(b.time)); }
        }

        public float Evaluate(float t)
        {
            if (k.Count == 0) return 0f;
            Keyframe first = k[0], last = k[k.Count - 1];
            if (k.Count == 1) return first.value;
            // Values before the first key or after the last always hold that key's value here,
            // unlike Unity, which follows the curve's preWrapMode and postWrapMode and can loop or
            // ping-pong the curve there.
            t = Mathf.Clamp(t, first.time, last.time);
            int i = 1;
            while (i < k.Count - 1 && k[i].time < t) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }
}
