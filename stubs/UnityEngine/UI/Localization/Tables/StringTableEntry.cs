// Stand-in for Unity Localization's StringTableEntry (UnityEngine.Localization.Tables): one entry's text in one locale;
// "{0}"-style placeholders are filled from the arguments.
namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        private readonly string m_Value;

        internal StringTableEntry(string value)
        {
            m_Value = value;
        }

        public string GetLocalizedString(params object[] args)
        {
            return args != null && args.Length > 0 ? string.Format(m_Value, args) : m_Value;
        }
    }
}
