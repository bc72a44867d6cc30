// Stand-in for UnityEngine's Material and Shader (not Unity): named shaders and material properties kept as state.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

        private Shader(string shaderName) { name = shaderName; }

        // There are no shader files; any name gives one shader object per name.
        public static Shader Find(string name)
        {
            if (name == null)
                return null;
            Shader s;
            // Here every name, unknown ones included, gives a shader. Unity's Shader.Find returns
            // null for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader(name);
                s_Shaders[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_PropertyIds.TryGetValue(name, out id))
            {
                // IDs here count up from 1 in the order names are first asked for. Unity hands out
                // its own numbers, so no particular ID value should be relied on.
                id = s_PropertyIds.Count + 1;
                s_PropertyIds[name] = id;
            }
            return id;
        }

        internal static string StandInPropertyName(int id)
        {
            foreach (KeyValuePair<string, int> p in s_PropertyIds)
                if (p.Value == id)
                    return p.Key;
            return "#" + id;
        }

        /// <summary>
        /// Every shader here reports itself supported, with queue 2000. In Unity, both values come
        /// from the shader's code; transparent shaders, for example, sit in queue 3000.
        /// </summary>
        public bool isSupported { get { return true; } }
        public int renderQueue { get { return 2000; } }
    }

    public class Material : Object
    {
        private Shader m_Shader;
        private int m_RenderQueue = -1;
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        // Instantiate gives the copy its own properties.
        internal override Object StandInClone()
        {
            return new Material(this);
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        // -1 means the shader's own queue.
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); }
            set { m_RenderQueue = value; }
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Shader = mat.m_Shader;
            m_RenderQueue = mat.m_RenderQueue;
            foreach (KeyValuePair<string, float> p in mat.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (KeyValuePair<string, Color> p in mat.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (KeyValuePair<string, Vector4> p in mat.m_Vectors) m_Vectors[p.Key] = p.Value;
            foreach (KeyValuePair<string, Texture> p in mat.m_Textures) m_Textures[p.Key] = p.Value;
            foreach (string k in mat.m_Keywords) m_Keywords.Add(k);
        }

        /// <summary>
        /// Only properties that were set on this material count here. Unity answers from the
        /// properties the shader declares, whether or not they were set.
        /// </summary>
        public bool HasProperty(string name)
        {
            return m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Vectors.ContainsKey(name) || m_Textures.ContainsKey(name);
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        /// <summary>
        /// An unset float reads as 0 here, while Unity returns the value the shader declares as the
        /// property's default.
        /// </summary>
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.StandInPropertyName(nameID), value); }
        public float GetFloat(int nameID) { return GetFloat(Shader.StandInPropertyName(nameID)); }

        public void SetInt(string name, int value) { m_Floats[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }

        // Unset colors read as white for _Color (Unity's default tint), clear otherwise.
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name)
        {
            Color c;
            if (m_Colors.TryGetValue(name, out c))
                return c;
            return name == "_Color" ? new Color(1f, 1f, 1f, 1f) : new Color(0f, 0f, 0f, 0f);
        }
        public void SetColor(int nameID, Color value) { SetColor(Shader.StandInPropertyName(nameID), value); }
        public Color GetColor(int nameID) { return GetColor(Shader.StandInPropertyName(nameID)); }

        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; return m_Vectors.TryGetValue(name, out v) ? v : default(Vector4); }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.StandInPropertyName(nameID), value); }
        public Texture GetTexture(int nameID) { return GetTexture(Shader.StandInPropertyName(nameID)); }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

        // Nothing is drawn; a pass is always there to set.
        public bool SetPass(int pass) { return true; }
        public int passCount { get { return 1; } }
    }
}
