// Stand-in for TextMeshPro's TMP_Text (TMPro): the base of the TextMeshPro labels; holds its text, font size and line spacing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_lineSpacing;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                if (m_text != value)
                {
                    m_text = value;
                    SetAllDirty();
                }
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set
            {
                m_fontSize = value;
                SetAllDirty();
            }
        }

        // Extra space between lines, in em units / 100; 0 keeps the font's own.
        public float lineSpacing
        {
            get { return m_lineSpacing; }
            set
            {
                m_lineSpacing = value;
                SetAllDirty();
            }
        }
    }
}
