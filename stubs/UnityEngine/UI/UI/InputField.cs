// Stand-in for uGUI's InputField (UnityEngine.UI): editable text. A change of text fires onValueChanged, the end of an edit
// fires onEndEdit; the text is kept within characterLimit and, for the number and e-mail content types, to their characters.
// A left click, or ActivateInputField, focuses it (at the end of the frame, as Unity does).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType
        {
            Standard = 0,
            IntegerNumber = 2,
            EmailAddress = 6
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        private bool m_ShouldActivateNextUpdate;

        public bool isFocused { get; private set; }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                m_ContentType = value;
                SetText(m_Text, true);
            }
        }

        // 0 means no limit.
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                SetText(m_Text, true);
            }
        }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public void SetTextWithoutNotify(string input)
        {
            SetText(input, false);
        }

        private void SetText(string value, bool sendCallback)
        {
            value = value ?? string.Empty;
            string newText;
            if (m_ContentType == ContentType.Standard)
            {
                newText = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
            }
            else
            {
                newText = string.Empty;
                int count = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
                for (int i = 0; i < count; i++)
                {
                    if (IsValidChar(newText, value[i]))
                    {
                        newText += value[i];
                    }
                }
            }
            if (m_Text == newText)
            {
                return;
            }
            m_Text = newText;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        // Whether ch may follow text: digits (and a leading minus) for a number; letters, digits and the address symbols,
        // one '@' and no two dots in a row for an e-mail address.
        private bool IsValidChar(string text, char ch)
        {
            if (m_ContentType == ContentType.IntegerNumber)
            {
                return (ch >= '0' && ch <= '9') || (ch == '-' && text.Length == 0);
            }
            if (char.IsLetterOrDigit(ch) && ch < 128)
            {
                return true;
            }
            if (ch == '@')
            {
                return text.IndexOf('@') == -1;
            }
            if (ch == '.')
            {
                return text.Length > 0 && text[text.Length - 1] != '.';
            }
            return "!#$%&'*+-/=?^_`{|}~".IndexOf(ch) != -1;
        }

        public void ActivateInputField()
        {
            m_ShouldActivateNextUpdate = true;
        }

        protected virtual void LateUpdate()
        {
            if (m_ShouldActivateNextUpdate)
            {
                m_ShouldActivateNextUpdate = false;
                if (IsActive() && IsInteractable())
                {
                    isFocused = true;
                }
            }
        }

        // Typing from the host: focus, the new text, then the end of the edit.
        internal void Type(string input)
        {
            isFocused = true;
            text = input;
            isFocused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                ActivateInputField();
            }
        }
    }
}
