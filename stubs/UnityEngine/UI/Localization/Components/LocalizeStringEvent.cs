// Stand-in for Unity Localization's LocalizeStringEvent (UnityEngine.Localization.Components): shows a string table entry in
// the Text or TMP_Text on its object (the binding a scene makes through its update event), again whenever the table,
// the entry or the selected locale changes or the string is refreshed.
using UnityEngine.UI;

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        [SerializeField] private LocalizedString m_StringReference = new LocalizedString();

        public LocalizedString StringReference
        {
            get { return m_StringReference; }
            set
            {
                m_StringReference.StringChanged -= Show;
                m_StringReference = value;
                if (enabled && gameObject.activeInHierarchy)
                {
                    m_StringReference.StringChanged += Show;
                    m_StringReference.RefreshString();
                }
            }
        }

        public void SetTable(string tableReference)
        {
            m_StringReference.m_TableReference = tableReference;
            Refresh();
        }

        public void SetEntry(string entryName)
        {
            m_StringReference.m_TableEntryReference = entryName;
            Refresh();
        }

        private void Refresh()
        {
            if (enabled && gameObject.activeInHierarchy)
            {
                m_StringReference.RefreshString();
            }
        }

        private void OnEnable()
        {
            m_StringReference.StringChanged += Show;
            Settings.LocalizationSettings.SelectedLocaleChanged += Refresh;
            Refresh();
        }

        private void OnDisable()
        {
            m_StringReference.StringChanged -= Show;
            Settings.LocalizationSettings.SelectedLocaleChanged -= Refresh;
        }

        // A missing entry leaves the text as it is.
        private void Show(string value)
        {
            if (value == null)
            {
                return;
            }
            Text text = GetComponent<Text>();
            if (text != null)
            {
                text.text = value;
            }
            TMPro.TMP_Text tmpText = GetComponent<TMPro.TMP_Text>();
            if (tmpText != null)
            {
                tmpText.text = value;
            }
        }
    }
}
