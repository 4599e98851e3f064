// Stand-in for UnityEngine.Renderer, MeshRenderer, LineRenderer, TrailRenderer, Material, MaterialPropertyBlock and Shader (Unity 4).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true, castShadows = true, receiveShadows = true, useLightProbes;
        public int lightmapIndex = -1;
        public Vector4 lightmapTilingOffset;
        Material[] m_materials = new Material[0];

        public bool isPartOfStaticBatch => false;
        /// <summary>
        /// Only the enabled flag and the hierarchy state are checked here; in Unity isVisible is
        /// true only while some camera renders the object.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;

        public Material sharedMaterial { get => m_materials.Length > 0 ? m_materials[0] : null; set => m_materials = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])m_materials.Clone(); set => m_materials = (Material[])value.Clone(); }

        // Like Unity, reading material gives this renderer its own copy of the shared material (once).
        public Material material { get => materials.Length > 0 ? m_materials[0] : null; set => sharedMaterial = value; }
        public Material[] materials
        {
            get
            {
                var a = (Material[])m_materials.Clone();
                for (int i = 0; i < a.Length; i++)
                    if (a[i] != null && !ReferenceEquals(a[i].m_owner, this)) a[i] = new Material(a[i]) { m_owner = this, name = a[i].name + " (Instance)" };
                return (Material[])(m_materials = a).Clone();
            }
            set => sharedMaterials = value;
        }

        /// <summary>
        /// The block is ignored here; in Unity it overrides material values for this renderer
        /// alone.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) { }

        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = mf.sharedMesh.bounds;
                var corners = new Vector3[8];
                for (int i = 0; i < 8; i++)
                    corners[i] = transform.TransformPoint(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
                return Mesh.boundsOf(corners);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public bool autodestruct;
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        internal Vector3[] m_positions = new Vector3[0];
        internal Color m_startColor = Color.white, m_endColor = Color.white;
        internal float m_startWidth = 1, m_endWidth = 1;

        public void SetVertexCount(int count) { var a = m_positions; System.Array.Resize(ref a, count); m_positions = a; }
        // copy on write: Instantiate copies fields, so clones must not share the array
        public void SetPosition(int index, Vector3 position) { var a = (Vector3[])m_positions.Clone(); a[index] = position; m_positions = a; }
        public void SetColors(Color start, Color end) { m_startColor = start; m_endColor = end; }
        public void SetWidth(float start, float end) { m_startWidth = start; m_endWidth = end; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, a new object on each call; Unity's Shader.Find returns
        /// null for a name it doesn't know.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class MaterialPropertyBlock { }

    public class Material : Object
    {
        public Shader shader;
        internal Renderer m_owner;
        Dictionary<string, object> m_props = new Dictionary<string, object>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        internal Material(Material source) { name = source.name; shader = source.shader; m_props = new Dictionary<string, object>(source.m_props); }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        T get<T>(string name) => m_props.TryGetValue(name, out object v) && v is T t ? t : default;
        public void SetFloat(string name, float value) => m_props[name] = value;
        public float GetFloat(string name) => get<float>(name);
        public void SetColor(string name, Color color) => m_props[name] = color;
        public Color GetColor(string name) => get<Color>(name);
        public void SetTexture(string name, Texture texture) => m_props[name] = texture;
        internal Texture GetTexture(string name) => get<Texture>(name);
    }
}
