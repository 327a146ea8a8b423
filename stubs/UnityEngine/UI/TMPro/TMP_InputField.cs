// Stand-in for TextMeshPro's TMP_InputField (TMPro): editable text shown through its text component, with a placeholder
// graphic shown while it is empty.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = string.Empty;

        public TMP_Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; }
        }

        public Graphic placeholder
        {
            get { return m_Placeholder; }
            set { m_Placeholder = value; }
        }

        // Setting the text shows it in the text component, and shows the placeholder only while the text is empty.
        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? string.Empty;
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = m_Text;
                }
                if (m_Placeholder != null)
                {
                    m_Placeholder.enabled = m_Text.Length == 0;
                }
            }
        }

        // Typing from the host.
        internal void Type(string input)
        {
            text = input;
        }
    }
}
