// Stand-in for uGUI's RawImage (UnityEngine.UI): a graphic showing a texture, through a UV rectangle.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                if (m_Texture != value)
                {
                    m_Texture = value;
                    SetAllDirty();
                }
            }
        }

        public Rect uvRect
        {
            get { return m_UVRect; }
            set
            {
                // uGUI ignores an unchanged rectangle; this stub dirties on every set.
                m_UVRect = value;
                SetAllDirty();
            }
        }
    }
}
