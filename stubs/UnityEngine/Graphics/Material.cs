// Stand-in for the Unity engine's Material (UnityEngine): a shader and the colour, float, vector and texture properties set
// on it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

        // A blank placeholder, as Resources gives for art.
        private Material() : this(Shader.Find("Standard"))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        // A copy of the source's shader and properties.
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
        }

        public Shader shader { get; set; }

        // The "_Color" property; white until set.
        public Color color
        {
            get { return m_Colors.TryGetValue("_Color", out Color value) ? value : Color.white; }
            set { m_Colors["_Color"] = value; }
        }

        public Texture mainTexture
        {
            get { return m_Textures.TryGetValue("_MainTex", out Texture texture) ? texture : null; }
            set { m_Textures["_MainTex"] = value; }
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        // Kept as a float, as Unity does.
        public void SetInt(string name, int value)
        {
            m_Floats[name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Vectors[name] = value;
        }

        // A vector, or a colour as a vector; zero where none is set.
        public Vector4 GetVector(string name)
        {
            if (m_Colors.TryGetValue(name, out Color c)) return new Vector4(c.r, c.g, c.b, c.a);
            return m_Vectors.TryGetValue(name, out Vector4 value) ? value : default(Vector4);
        }

        // The names of the properties of that type set on it; colours are vectors and ints are floats, as in Unity.
        public string[] GetPropertyNames(MaterialPropertyType type)
        {
            return type == MaterialPropertyType.Vector ? m_Colors.Keys.Concat(m_Vectors.Keys).ToArray() : m_Floats.Keys.ToArray();
        }

        // The shader's properties are unknown here, so a material has the properties set on it.
        public bool HasProperty(string name)
        {
            return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Textures.ContainsKey(name) || m_Vectors.ContainsKey(name);
        }
    }
}
