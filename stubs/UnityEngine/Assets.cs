// Plain stand-in for the Unity engine: asset classes (Mesh, Material, Shader, Texture2D, AudioClip, TextAsset) as data.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        internal MeshFilter owner;

        public void MarkDynamic() { }

        // The per-filter copy that MeshFilter.mesh hands out, as Unity does.
        internal Mesh CopyFor(MeshFilter f) => new Mesh
        {
            name = name + " Instance", owner = f, vertices = (Vector3[])vertices.Clone(), triangles = (int[])triangles.Clone()
        };
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name gives a shader, made once and then reused; Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal Renderer owner;

        public Material() { }
        public Material(Material source)
        {
            name = source.name; shader = source.shader; colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string prop, Color c) { colors[prop] = c; }
        public Color GetColor(string prop) => colors.TryGetValue(prop, out Color c) ? c : Color.white;
    }

    public class Texture2D : Object
    {
        Color[] pixels = new Color[0];

        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        // Uploads to the graphics card in Unity; the pixels here are already the texture.
        public void Apply() { }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Clips last one second unless set; in Unity, length is read-only and comes from the audio
        /// data.
        /// </summary>
        public float length { get; set; } = 1f;
    }

    public class TextAsset : Object
    {
        public string text { get; set; } = "";
    }
}
