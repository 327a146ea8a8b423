// Stand-in for the Unity engine's Renderer (UnityEngine): whether an object is drawn and with which materials. As in Unity,
// material and materials give this renderer its own copies of the shared materials on first use.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials;
        private bool m_Instanced;

        [field: SerializeField]
        public bool enabled { get; set; } = true;

        private Material[] shared
        {
            get
            {
                if (m_Materials == null || m_Materials.Length == 0)
                {
                    m_Materials = new[] { new Material(Shader.Find("Standard")) };
                }
                return m_Materials;
            }
        }

        public Material sharedMaterial
        {
            get { return shared[0]; }
            set
            {
                m_Materials = new[] { value };
                m_Instanced = false;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    Material[] copies = new Material[shared.Length];
                    for (int i = 0; i < copies.Length; i++)
                    {
                        copies[i] = shared[i] != null ? new Material(shared[i]) : null;
                    }
                    m_Materials = copies;
                    m_Instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = (Material[])value.Clone();
                m_Instanced = true;
            }
        }

        public Material material
        {
            get { return materials[0]; }
            set { materials = new[] { value }; }
        }
    }
}
