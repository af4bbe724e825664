// Stand-in for UnityEngine's rendering objects (Shader, Material, MaterialPropertyBlock, Mesh, the renderers,
// Graphics): nothing is drawn; each keeps what is set on it and answers from it, and a renderer's bounds come from
// its mesh and transform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Shader keeps two static name tables, giving each property name a sequential integer ID from
    /// 1 that Material and MaterialPropertyBlock turn back into names, so both overloads share one
    /// dictionary key; renderers find local bounds from their mesh, sprite or line points and turn
    /// them into world bounds.
    /// </summary>
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name yields a shader, created on first request and reused afterwards; Unity's Find
        /// gives null for a shader it does not know.
        /// </summary>
        public static Shader Find(string name) { lock (s_Shaders) return s_Shaders.TryGetValue(name, out var s) ? s : s_Shaders[name] = new Shader { name = name }; }
        public static int PropertyToID(string name) { lock (s_Ids) return s_Ids.TryGetValue(name, out var id) ? id : s_Ids[name] = s_Ids.Count + 1; }
        internal static string NameOf(int id) { lock (s_Ids) return s_Ids.FirstOrDefault(p => p.Value == id).Key ?? id.ToString(); }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        private readonly Dictionary<string, string> m_Tags = new Dictionary<string, string>();
        private readonly HashSet<string> m_DisabledPasses = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var p in source.m_Properties) m_Properties[p.Key] = p.Value;
            m_Keywords.UnionWith(source.m_Keywords);
            foreach (var t in source.m_Tags) m_Tags[t.Key] = t.Value;
            m_DisabledPasses.UnionWith(source.m_DisabledPasses);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        private T Get<T>(string key, T fallback) => m_Properties.TryGetValue(key, out var v) && v is T t ? t : fallback;
        /// <summary>
        /// True only once a value was set on this material, whereas Unity answers from the shader's
        /// declared properties.
        /// </summary>
        public bool HasProperty(string name) => m_Properties.ContainsKey(name);
        public bool HasProperty(int id) => HasProperty(Shader.NameOf(id));
        public void SetColor(string name, Color value) => m_Properties[name] = value;
        public void SetColor(int id, Color value) => SetColor(Shader.NameOf(id), value);
        /// <summary>
        /// Unset properties read fixed fallbacks here (white, zero, scale one), not the shader's
        /// default values as in Unity.
        /// </summary>
        public Color GetColor(string name) => Get(name, Color.white);
        public Color GetColor(int id) => GetColor(Shader.NameOf(id));
        public void SetFloat(string name, float value) => m_Properties[name] = value;
        public void SetFloat(int id, float value) => SetFloat(Shader.NameOf(id), value);
        public float GetFloat(string name) => Get(name, 0f);
        public float GetFloat(int id) => GetFloat(Shader.NameOf(id));
        public void SetInt(string name, int value) => m_Properties[name] = (float)value;
        public void SetInt(int id, int value) => SetInt(Shader.NameOf(id), value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int id) => GetInt(Shader.NameOf(id));
        public void SetVector(string name, Vector4 value) => m_Properties[name] = value;
        public void SetVector(int id, Vector4 value) => SetVector(Shader.NameOf(id), value);
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public Vector4 GetVector(int id) => GetVector(Shader.NameOf(id));
        public void SetTexture(string name, Texture value) => m_Properties[name] = value;
        public void SetTexture(int id, Texture value) => SetTexture(Shader.NameOf(id), value);
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public Texture GetTexture(int id) => GetTexture(Shader.NameOf(id));
        public void SetTextureOffset(string name, Vector2 value) => m_Properties[name + "_ST.offset"] = value;
        public Vector2 GetTextureOffset(string name) => Get(name + "_ST.offset", Vector2.zero);
        public void SetTextureScale(string name, Vector2 value) => m_Properties[name + "_ST.scale"] = value;
        public Vector2 GetTextureScale(string name) => Get(name + "_ST.scale", Vector2.one);
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
        public void SetOverrideTag(string tag, string value) => m_Tags[tag] = value;
        public string GetTag(string tag, bool searchFallbacks) => GetTag(tag, searchFallbacks, "");
        /// <summary>
        /// Only override tags are read and searchFallbacks is ignored; Unity also reads the tags
        /// the shader itself declares.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue) => m_Tags.TryGetValue(tag, out var v) ? v : defaultValue;
        public void SetShaderPassEnabled(string passName, bool enabled) { if (enabled) m_DisabledPasses.Remove(passName); else m_DisabledPasses.Add(passName); }
        public bool GetShaderPassEnabled(string passName) => !m_DisabledPasses.Contains(passName);
        public string[] GetTexturePropertyNames() => m_Properties.Where(p => p.Value is Texture).Select(p => p.Key).ToArray();
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetColor(int id, Color value) => SetColor(Shader.NameOf(id), value);
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetFloat(int id, float value) => SetFloat(Shader.NameOf(id), value);
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = Array.Empty<Vector3>();
        private readonly List<(int[] indices, MeshTopology topology)> m_SubMeshes = new List<(int[], MeshTopology)> { (Array.Empty<int>(), MeshTopology.Triangles) };

        /// <summary>
        /// Each vertex assignment recalculates bounds here and SetIndices never does, whereas
        /// Unity's SetIndices recalculates them by default.
        /// </summary>
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get; set; } = Array.Empty<Vector3>();
        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set { while (m_SubMeshes.Count < value) m_SubMeshes.Add((Array.Empty<int>(), MeshTopology.Triangles)); if (m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value); }
        }
        public Bounds bounds { get; set; }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { if (submesh >= subMeshCount) subMeshCount = submesh + 1; m_SubMeshes[submesh] = ((int[])indices.Clone(), topology); }
        public void SetIndices(List<int> indices, MeshTopology topology, int submesh) => SetIndices(indices.ToArray(), topology, submesh);
        /// <summary>
        /// Returns the stored array itself, so changing it changes the mesh here, whereas Unity
        /// returns a copy.
        /// </summary>
        public int[] GetIndices(int submesh) => m_SubMeshes[submesh].indices;
        public MeshTopology GetTopology(int submesh) => m_SubMeshes[submesh].topology;
        public void Clear() { m_Vertices = Array.Empty<Vector3>(); subMeshCount = 1; m_SubMeshes[0] = (Array.Empty<int>(), MeshTopology.Triangles); bounds = default; }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>
        /// Fills zero vectors here; Unity computes normals from the triangles.
        /// </summary>
        public void RecalculateNormals() => normals = new Vector3[m_Vertices.Length];

        // The unit shapes of GameObject.CreatePrimitive, as their bounding corners.
        internal static Mesh Primitive(PrimitiveType type)
        {
            var size = type switch { PrimitiveType.Plane => new Vector3(10f, 0f, 10f), PrimitiveType.Quad => new Vector3(1f, 1f, 0f), PrimitiveType.Capsule => new Vector3(1f, 2f, 1f), PrimitiveType.Cylinder => new Vector3(1f, 2f, 1f), _ => Vector3.one };
            var h = size / 2f;
            return new Mesh { name = type.ToString(), vertices = new[] { -h, h } };
        }
    }

    public class Renderer : Component
    {
        private Material[] m_Materials = Array.Empty<Material>();
        public bool enabled { get; set; } = true;
        /// <summary>
        /// True whenever the renderer is enabled and its object active, whereas in Unity it means
        /// some camera sees the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }

        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set => m_Materials = value != null ? new[] { value } : Array.Empty<Material>(); }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }
        // Like Unity, the first use of material/materials gives this renderer its own copies.
        [NonSerialized] private bool m_Instanced;
        public Material material { get => materials.FirstOrDefault(); set => sharedMaterial = value; }
        public Material[] materials
        {
            get
            {
                if (!m_Instanced) { m_Materials = Array.ConvertAll(m_Materials, m => m != null ? new Material(m) { name = m.name + " (Instance)" } : null); m_Instanced = true; }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); m_Instanced = true; }
        }

        protected virtual Bounds LocalBounds => GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? default;

        // World-space bounds: the local bounds' corners through the transform.
        public Bounds bounds
        {
            get
            {
                var local = LocalBounds;
                var t = transform;
                var b = new Bounds(t.TransformPoint(local.center), Vector3.zero);
                for (var i = 0; i < 8; i++)
                {
                    var corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    b.Encapsulate(t.TransformPoint(corner));
                }
                return b;
            }
        }
    }

    public class MeshFilter : Component
    {
        [NonSerialized] private Mesh m_Instance;
        public Mesh sharedMesh { get; set; }
        public Mesh mesh
        {
            get { if (m_Instance == null && sharedMesh != null) { m_Instance = Instantiate(sharedMesh); sharedMesh = m_Instance; } return sharedMesh; }
            set { sharedMesh = value; m_Instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public bool updateWhenOffscreen { get; set; }
        protected override Bounds LocalBounds => sharedMesh?.bounds ?? default;
        public void BakeMesh(Mesh mesh) => BakeMesh(mesh, false);
        // The mesh as it stands (no bones move here), scaled by the renderer's world scale when asked.
        public void BakeMesh(Mesh mesh, bool useScale)
        {
            mesh.Clear();
            if (sharedMesh == null) return;
            var scale = useScale ? transform.lossyScale : Vector3.one;
            mesh.vertices = Array.ConvertAll(sharedMesh.vertices, v => Vector3.Scale(v, scale));
            mesh.subMeshCount = sharedMesh.subMeshCount;
            for (var i = 0; i < sharedMesh.subMeshCount; i++) mesh.SetIndices(sharedMesh.GetIndices(i), sharedMesh.GetTopology(i), i);
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        protected override Bounds LocalBounds => sprite != null ? sprite.bounds : default;
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = Array.Empty<Vector3>();
        public bool useWorldSpace { get; set; } = true;
        public Gradient colorGradient { get; set; } = new Gradient();
        public void SetPositions(Vector3[] positions) { m_Positions = (Vector3[])positions.Clone(); }
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        protected override Bounds LocalBounds
        {
            get
            {
                if (m_Positions.Length == 0) return default;
                var b = new Bounds(m_Positions[0], Vector3.zero);
                foreach (var p in m_Positions) b.Encapsulate(useWorldSpace ? transform.InverseTransformPoint(p) : p);
                return b;
            }
        }
    }

    public static class Graphics
    {
        // Copies what a render target holds; here, a texture's clear colour from one RenderTexture to another.
        public static void Blit(Texture source, RenderTexture dest) { if (dest != null && source is RenderTexture rt) dest.clearColor = rt.clearColor; }
        /// <summary>
        /// The material is ignored here; Unity draws the source through the material's shader.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest);
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
    public enum CullMode { Off, Front, Back }
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }
    // A light probe's lighting: 9 coefficients for each of red, green and blue.
    public unsafe struct SphericalHarmonicsL2
    {
        private fixed float m_Coefficients[27];

        public float this[int rgb, int coefficient]
        {
            get => m_Coefficients[rgb * 9 + coefficient];
            set => m_Coefficients[rgb * 9 + coefficient] = value;
        }
    }
}
