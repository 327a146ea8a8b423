// Stand-in for Unity Localization's LocalizedString (UnityEngine.Localization): a reference to one entry of a string table,
// with the arguments its text is formatted with. RefreshString tells whoever shows it to show it again.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        [SerializeField] internal string m_TableReference;
        [SerializeField] internal string m_TableEntryReference;

        public IList<object> Arguments { get; set; }

        internal event Action<string> StringChanged;

        // The entry's text in the selected locale, formatted with the arguments; null when the table has no such entry.
        internal string GetLocalizedString()
        {
            StringTableEntry entry = LocalizationSettings.StringDatabase.GetTableEntry(m_TableReference, m_TableEntryReference).Entry;
            if (entry == null)
            {
                return null;
            }
            return Arguments != null ? entry.GetLocalizedString(new List<object>(Arguments).ToArray()) : entry.GetLocalizedString();
        }

        public void RefreshString()
        {
            StringChanged?.Invoke(GetLocalizedString());
        }
    }
}
