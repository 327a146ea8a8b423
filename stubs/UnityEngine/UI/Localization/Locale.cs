// Stand-in for Unity Localization's Locale (UnityEngine.Localization): one language the string tables are written in.
namespace UnityEngine.Localization
{
    public class Locale : ScriptableObject
    {
        internal LocaleIdentifier Identifier { get; private set; }

        internal static Locale CreateLocale(LocaleIdentifier identifier)
        {
            Locale locale = CreateInstance<Locale>();
            locale.Identifier = identifier;
            locale.name = identifier.Code;
            return locale;
        }
    }
}
