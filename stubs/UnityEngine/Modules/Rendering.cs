// Stand-in for Unity's renderers, materials, shaders, text meshes, lightmaps and quality settings: they keep what is set and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Material properties live in a name-keyed table, and reading a missing or differently typed
    /// property gives the type's default, so only _Color starts set.
    /// </summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// <summary>
        /// Unity returns null for a shader it cannot find; here any name gives a Shader, made on
        /// first request and reused after.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!found.TryGetValue(name, out s) || s == null) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

        public Shader shader;

        public Material(Shader shader) { this.shader = shader; m_Props["_Color"] = Color.white; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
        }

        T Get<T>(string name) { object v; return m_Props.TryGetValue(name, out v) && v is T ? (T)v : default(T); }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetColor(string propertyName, Color color) { m_Props[propertyName] = color; }
        public Color GetColor(string propertyName) { return Get<Color>(propertyName); }
        public void SetFloat(string propertyName, float value) { m_Props[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get<float>(propertyName); }
        public void SetTexture(string propertyName, Texture texture) { m_Props[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Props[propertyName + "_Offset"] = offset; }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        int m_InstancedBy;

        public bool enabled = true;
        public int lightmapIndex = -1;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; m_InstancedBy = 0; }
        }

        // Like Unity, the first use of material/materials gives this renderer its own copies (a clone of it makes its own).
        public Material[] materials
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new[] { new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" } };
                if (m_InstancedBy != GetInstanceID())
                    for (int i = 0; i < m_Materials.Length; i++)
                        if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                m_InstancedBy = GetInstanceID();
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); m_InstancedBy = GetInstanceID(); }
        }

        public Material material { get { return materials[0]; } set { m_Materials = new[] { value }; m_InstancedBy = GetInstanceID(); } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class LightmapData
    {
        public Texture2D lightmapFar;
    }

    public class LightProbes : Object
    {
        float[] m_Coefficients = new float[0];
        Vector3[] m_Positions = new Vector3[0];

        // Unity hands out copies of the arrays.
        public float[] coefficients { get { return (float[])m_Coefficients.Clone(); } set { m_Coefficients = (float[])value.Clone(); } }
        public Vector3[] positions { get { return (Vector3[])m_Positions.Clone(); } }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
        public static LightProbes lightProbes;
    }

    public static class QualitySettings
    {
        static int level = 3;

        public static int vSyncCount = 1, antiAliasing, shadowCascades = 1;
        public static float shadowDistance = 150f;

        /// <summary>
        /// Always 3 here, with no way to change it; Unity reports the level in use.
        /// </summary>
        public static int GetQualityLevel() { return level; }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
