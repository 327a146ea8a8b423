// Stand-in for uGUI's Text (UnityEngine.UI): a text label holding its string, font, size, style, alignment and line spacing.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private float m_LineSpacing = 1f;

        public Text()
        {
            color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        }

        // Never null: setting null or "" gives "".
        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text != newText)
                {
                    m_Text = newText;
                    // Unity returns early when a font or font size equal to the current one is
                    // set; here font, fontSize and the other setters below always mark the graphic
                    // dirty.
                    SetAllDirty();
                }
            }
        }

        public Font font
        {
            get { return m_Font; }
            set
            {
                m_Font = value;
                SetAllDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set
            {
                m_FontSize = value;
                SetAllDirty();
            }
        }

        public FontStyle fontStyle
        {
            get { return m_FontStyle; }
            set
            {
                m_FontStyle = value;
                SetAllDirty();
            }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set
            {
                m_Alignment = value;
                SetAllDirty();
            }
        }

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set
            {
                m_LineSpacing = value;
                SetAllDirty();
            }
        }

        // The size the text needs: its longest line's width, and its height when wrapped at the current width.
        internal Vector2 preferredSize
        {
            get { return TextGenerator.PreferredSize(m_Text, m_FontSize, m_LineSpacing, rectTransform.rect.width); }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            Canvas c = canvas;
            // Unlike Unity, these settings omit alignment, color, pivot and the other layout
            // fields that Unity's GetGenerationSettings fills in.
            return new TextGenerationSettings
            {
                font = m_Font,
                fontSize = m_FontSize,
                fontStyle = m_FontStyle,
                lineSpacing = m_LineSpacing,
                scaleFactor = c != null ? c.scaleFactor : 1f,
                generationExtents = extents
            };
        }
    }
}
