// Stand-in for Unity Localization's LocalesProvider (UnityEngine.Localization.Settings): the project's locales. The stand-in
// project has every locale: one is made the first time its code is asked for, and the same one is given after that.
using System.Collections.Generic;

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        private readonly List<Locale> m_Locales = new List<Locale>();

        public Locale GetLocale(LocaleIdentifier id)
        {
            Locale locale = m_Locales.Find(l => l.Identifier.Code == id.Code);
            if (locale == null)
            {
                locale = Locale.CreateLocale(id);
                m_Locales.Add(locale);
            }
            return locale;
        }
    }
}
