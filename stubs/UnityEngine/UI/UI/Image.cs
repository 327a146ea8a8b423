// Stand-in for uGUI's Image (UnityEngine.UI): a graphic showing a sprite, with a fill amount.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite != value)
                {
                    m_Sprite = value;
                    SetAllDirty();
                }
            }
        }

        // Kept between 0 and 1.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                m_FillAmount = Mathf.Clamp01(value);
                SetAllDirty();
            }
        }

        // Sizes the rectangle to the sprite's size in pixels.
        public void SetNativeSize()
        {
            if (m_Sprite != null)
            {
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = m_Sprite.rect.size;
                SetAllDirty();
            }
        }
    }
}
