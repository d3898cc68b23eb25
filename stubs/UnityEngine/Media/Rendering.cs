// Stand-in for Unity's rendering classes (Renderer, Material, Shader, Texture, Sprite, Mesh, Light, Graphics...): they keep their state; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9 }
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> _byName = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        static readonly List<string> _names = new List<string>();
        // Property names the shader declares (a JSON asset may list them); HasProperty also sees values set on a material.
        [SerializeField] List<string> m_Properties = new List<string>();

        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Any name gives a shader, created and cached on first request. Unity's Shader.Find
            // returns null for a shader it cannot find.
            if (!_byName.TryGetValue(name, out var s) || s == null) { s = new Shader(); s.name = name; _byName[name] = s; }
            return s;
        }

        public static int PropertyToID(string name)
        {
            name ??= "";
            lock (_ids)
            {
                if (!_ids.TryGetValue(name, out int id)) { id = _names.Count; _ids[name] = id; _names.Add(name); }
                return id;
            }
        }

        internal static string IDToName(int id) { lock (_ids) return id >= 0 && id < _names.Count ? _names[id] : null; }
        internal bool Declares(string prop) => m_Properties != null && m_Properties.Contains(prop);
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        public int renderQueue = -1;
        [NonSerialized] Dictionary<int, object> _values;
        [NonSerialized] HashSet<string> _keywords;
        Dictionary<int, object> Values => _values ??= new Dictionary<int, object>();
        HashSet<string> Keywords => _keywords ??= new HashSet<string>();

        Material() { }
        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            CopyPropertiesFromMaterial(source);
            m_Shader = source.m_Shader;
            renderQueue = source.renderQueue;
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            _values = new Dictionary<int, object>(mat.Values);
            _keywords = new HashSet<string>(mat.Keywords);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => Values.ContainsKey(nameID) || (m_Shader != null && m_Shader.Declares(Shader.IDToName(nameID)));

        T Get<T>(int id, T def) => Values.TryGetValue(id, out var v) && v is T t ? t : def;

        public void SetFloat(string name, float value) => Values[Shader.PropertyToID(name)] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Values.TryGetValue(nameID, out var v) ? v is float f ? f : v is int i ? i : 0f : 0f;
        public void SetColor(string name, Color value) => Values[Shader.PropertyToID(name)] = value;
        public Color GetColor(string name) => Get(Shader.PropertyToID(name), Color.white);
        public void SetVector(string name, Vector4 value) => Values[Shader.PropertyToID(name)] = value;
        public void SetTexture(string name, Texture value) => Values[Shader.PropertyToID(name)] = value;
        public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name), null);
    }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width = 1;
        [SerializeField] protected int m_Height = 1;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public class Texture2D : Texture
    {
        [NonSerialized] Color[] _pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        Texture2D() { }
        /// <summary>
        /// The mipChain argument is ignored, and no mip levels are kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = Math.Max(1, width); m_Height = Math.Max(1, height); format = textureFormat;
        }

        Color[] Pixels
        {
            get
            {
                int n = Math.Max(1, m_Width) * Math.Max(1, m_Height);
                if (_pixels == null || _pixels.Length != n) _pixels = new Color[n];
                return _pixels;
            }
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = color; }
        public void Apply() { }

        // Nothing is drawn, so what is read from the screen is black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
        }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTextureFormat format;
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format;
        }
    }

    public sealed class Sprite : Object
    {
        // Public fields so a JSON asset {"fields": {...}} fills them.
        public Rect rect;
        public Texture2D texture;
        public float pixelsPerUnit = 100f;
        // In pixels from the rect's bottom-left corner, as Unity's Sprite.pivot.
        public Vector2 pivot;

        public Bounds bounds
        {
            get
            {
                float ppu = pixelsPerUnit == 0f ? 100f : pixelsPerUnit;
                var size = new Vector3(rect.width / ppu, rect.height / ppu, 0f);
                var center = new Vector3((rect.width / 2f - pivot.x) / ppu, (rect.height / 2f - pivot.y) / ppu, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            var s = new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
            s.name = texture != null ? texture.name : "";
            return s;
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        int[] _triangles = new int[0];
        Color[] _colors = new Color[0];
        Vector2[] _uv = new Vector2[0];

        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public int[] triangles { get => (int[])_triangles.Clone(); set => _triangles = (int[])(value ?? new int[0]).Clone(); }
        public Color[] colors { get => (Color[])_colors.Clone(); set => _colors = (Color[])(value ?? new Color[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = (Vector2[])(value ?? new Vector2[0]).Clone(); }

        // No normals are kept: nothing is drawn.
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        /// <summary>
        /// The mesh is returned as stored and is created empty when none is set. Unity's
        /// MeshFilter.mesh instead gives the filter its own copy of the shared mesh on first
        /// access.
        /// </summary>
        public Mesh mesh { get => m_Mesh ??= new Mesh(); set => m_Mesh = value; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] List<Material> m_Materials = new List<Material>();
        [NonSerialized] bool[] _instanced;
        public string sortingLayerName = "Default";

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials != null && m_Materials.Count > 0 ? m_Materials[0] : null;
            set { m_Materials ??= new List<Material>(); if (m_Materials.Count == 0) m_Materials.Add(value); else m_Materials[0] = value; _instanced = null; }
        }

        public Material[] sharedMaterials
        {
            get => (m_Materials ?? new List<Material>()).ToArray();
            set { m_Materials = new List<Material>(value ?? new Material[0]); _instanced = null; }
        }

        // As Unity: the first access gives this renderer its own copy of the shared material.
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                m_Materials ??= new List<Material>();
                if (_instanced == null || _instanced.Length != m_Materials.Count) _instanced = new bool[m_Materials.Count];
                for (int i = 0; i < m_Materials.Count; i++)
                {
                    if (_instanced[i] || m_Materials[i] == null) continue;
                    var copy = new Material(m_Materials[i]);
                    copy.name = m_Materials[i].name + " (Instance)";
                    m_Materials[i] = copy;
                    _instanced[i] = true;
                }
                return m_Materials.ToArray();
            }
            set { sharedMaterials = value; _instanced = new bool[m_Materials.Count]; for (int i = 0; i < _instanced.Length; i++) _instanced[i] = true; }
        }

        public virtual Bounds bounds
        {
            get
            {
                // The bounds are a box at the transform's position with the size of its lossy
                // scale, ignoring any mesh. Unity's Renderer.bounds encloses the rendered geometry
                // in world space.
                var s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        // Seen by a camera when enabled, active and its centre is inside an enabled camera's view.
        public bool isVisible
        {
            get
            {
                // Only the bounds centre is tested against each live camera's viewport, in front
                // of the camera. Unity instead reports whether the renderer was drawn by any
                // camera in the last frame.
                if (!enabled || !gameObject.activeInHierarchy) return false;
                foreach (var cam in Camera.allCameras)
                {
                    var v = cam.WorldToViewportPoint(bounds.center);
                    if (v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                var b = sprite.bounds;
                var s = transform.lossyScale;
                // The size is only scaled on x and y, never rotated, so a rotated sprite keeps its
                // unrotated extents. Unity's bounds enclose the rotated sprite.
                return new Bounds(transform.TransformPoint(b.center), new Vector3(Mathf.Abs(b.size.x * s.x), Mathf.Abs(b.size.y * s.y), 0f));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3>();
        public bool useWorldSpace = true;
        public float startWidth = 1f;
        public float endWidth = 1f;

        List<Vector3> Positions => m_Positions ??= new List<Vector3>();

        public int positionCount
        {
            get => Positions.Count;
            set
            {
                value = Math.Max(0, value);
                while (Positions.Count > value) Positions.RemoveAt(Positions.Count - 1);
                while (Positions.Count < value) Positions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= Positions.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            Positions[index] = position;
        }

        public Vector3 GetPosition(int index) => index >= 0 && index < Positions.Count ? Positions[index] : Vector3.zero;
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public int cullingMask = -1;
    }

    public static class Graphics
    {
        /// <summary>
        /// Both overloads leave dest unchanged. Unity's Blit copies source into dest, through the
        /// material if one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }
}
