// Stand-in for UnityEngine's renderers, Material, Shader, TextMesh and LineRenderer: they keep their state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Material;
        [NonSerialized] bool m_OwnsMaterial;
        Bounds m_LocalBounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// This stub treats a renderer as visible whenever it is enabled and its GameObject is
        /// active. Unity's isVisible is true only while some camera actually renders it.
        /// </summary>
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; }
        public int sortingLayerID { get; set; }
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }

        // Unity gives each renderer its own copy of the shared material on first use of .material.
        public Material material
        {
            get
            {
                if (m_Material == null) { m_Material = new Material((Shader)null); m_OwnsMaterial = true; }
                else if (!m_OwnsMaterial) { m_Material = new Material(m_Material); m_Material.name = m_Material.name + " (Instance)"; m_OwnsMaterial = true; }
                return m_Material;
            }
            set { m_Material = value; m_OwnsMaterial = true; }
        }

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_OwnsMaterial = false; } }

        /// <summary>
        /// This stub keeps only one material slot: the getter wraps material in a one-element
        /// array, and the setter keeps just the first element. Unity keeps one material per
        /// submesh.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } set { material = value != null && value.Length > 0 ? value[0] : null; } }
        public Material[] sharedMaterials { get { return m_Material != null ? new[] { m_Material } : new Material[0]; } set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; } }

        // The mesh's box in local space (a unit quad unless set); bounds is its world axis-aligned box.
        public Bounds localBounds { get { return m_LocalBounds; } set { m_LocalBounds = value; } }
        public Bounds bounds { get { return Collider.WorldBounds(transform, m_LocalBounds.center, m_LocalBounds.size); } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        // Every shader name is known here (nothing is drawn).
        public static Shader Find(string name)
        {
            // Unlike Unity, which returns null for a shader name it cannot find, this stub creates
            // a shader for any non-null name.
            if (name == null) return null;
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s) || !s) { s = new Shader(); s.name = name; s_Shaders[name] = s; }
            return s;
        }

        /// <summary>
        /// Because the ID comes from string.GetHashCode, two different names can share an ID. Unity
        /// gives each property name its own ID.
        /// </summary>
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
            m_Colors["_Color"] = Color.white;
            name = shader != null ? shader.name : "Default-Material";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        // The stand-in shader has every property.
        public bool HasProperty(string propertyName) { return propertyName != null; }

        public void SetColor(string n, Color c) { m_Colors[n] = c; }
        public Color GetColor(string n) { Color c; return m_Colors.TryGetValue(n, out c) ? c : new Color(0f, 0f, 0f, 0f); }
        public void SetFloat(string n, float v) { m_Floats[n] = v; }
        public float GetFloat(string n) { float v; return m_Floats.TryGetValue(n, out v) ? v : 0f; }
        public void SetInt(string n, int v) { m_Floats[n] = v; }
        public int GetInt(string n) { return (int)GetFloat(n); }
        public void SetVector(string n, Vector4 v) { m_Vectors[n] = v; }
        public Vector4 GetVector(string n) { Vector4 v; return m_Vectors.TryGetValue(n, out v) ? v : new Vector4(); }
        public void SetTexture(string n, Texture t) { m_Textures[n] = t; }
        public Texture GetTexture(string n) { Texture t; return m_Textures.TryGetValue(n, out t) ? t : null; }
        public void SetTextureScale(string n, Vector2 s) { m_Scales[n] = s; }
        public Vector2 GetTextureScale(string n) { Vector2 v; return m_Scales.TryGetValue(n, out v) ? v : Vector2.one; }
        public void SetTextureOffset(string n, Vector2 o) { m_Offsets[n] = o; }
        public Vector2 GetTextureOffset(string n) { Vector2 v; return m_Offsets.TryGetValue(n, out v) ? v : Vector2.zero; }

        public void CopyPropertiesFromMaterial(Material m)
        {
            m_Colors = new Dictionary<string, Color>(m.m_Colors);
            m_Floats = new Dictionary<string, float>(m.m_Floats);
            m_Vectors = new Dictionary<string, Vector4>(m.m_Vectors);
            m_Textures = new Dictionary<string, Texture>(m.m_Textures);
            m_Scales = new Dictionary<string, Vector2>(m.m_Scales);
            m_Offsets = new Dictionary<string, Vector2>(m.m_Offsets);
        }

        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy.CopyPropertiesFromMaterial(this);
            return copy;
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; }
        public Color color { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public float lineSpacing { get; set; }
        public float offsetZ { get; set; }
        public FontStyle fontStyle { get; set; }

        public TextMesh()
        {
            text = "";
            color = Color.white;
            characterSize = 1f;
            lineSpacing = 1f;
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];

        public bool useWorldSpace = true;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public float startWidth = 1f;
        public float endWidth = 1f;

        public int positionCount { get { return m_Positions.Length; } set { Array.Resize(ref m_Positions, Math.Max(0, value)); } }
        public int numPositions { get { return positionCount; } set { positionCount = value; } }

        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
        public void SetPositions(Vector3[] positions) { m_Positions = (Vector3[])positions.Clone(); }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }
}
