// Plain stand-in for the Unity engine: renderers and MeshFilter as data holders (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] shared = new Material[0];

        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { shared = new[] { value }; } }
        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); } }

        // Like Unity, reading material(s) gives this renderer its own copies of the shared materials.
        public Material material { get { return shared.Length > 0 ? Own(0) : null; } set { sharedMaterial = value; } }
        public Material[] materials
        {
            get { for (int i = 0; i < shared.Length; i++) Own(i); return (Material[])shared.Clone(); }
            set { sharedMaterials = value; }
        }

        Material Own(int i)
        {
            Material m = shared[i];
            if (m == null || m.owner == this) return m;
            Material[] copy = (Material[])shared.Clone();
            copy[i] = new Material(m) { name = m.name + " (Instance)", owner = this };
            shared = copy;
            return copy[i];
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public float startWidth = 1f, endWidth = 1f;

        public void SetPosition(int index, Vector3 position)
        {
            Vector3[] p = (Vector3[])positions.Clone();
            p[index] = position;
            positions = p;
        }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        // Like Unity, reading mesh gives this filter its own copy of a shared mesh (an empty one if none).
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh { owner = this };
                else if (sharedMesh.owner != this) sharedMesh = sharedMesh.CopyFor(this);
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }
}
