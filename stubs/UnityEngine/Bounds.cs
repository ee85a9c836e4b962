// Plain stand-in for the Unity engine: Bounds (an axis-aligned box).
namespace UnityEngine
{
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }

        public override string ToString() => string.Format("Center: {0}, Extents: {1}", center, extents);
    }
}
