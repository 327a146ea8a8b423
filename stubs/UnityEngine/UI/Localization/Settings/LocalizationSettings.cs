// Stand-in for Unity Localization's LocalizationSettings (UnityEngine.Localization.Settings): the selected locale, the
// available locales and the string database. A change of the selected locale tells every LocalizeStringEvent.
using System;

namespace UnityEngine.Localization.Settings
{
    public class LocalizationSettings
    {
        private static Locale s_SelectedLocale;

        internal static event Action SelectedLocaleChanged;

        public static LocalesProvider AvailableLocales { get; } = new LocalesProvider();

        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();

        public static Locale SelectedLocale
        {
            get { return s_SelectedLocale; }
            set
            {
                if (s_SelectedLocale != value)
                {
                    s_SelectedLocale = value;
                    SelectedLocaleChanged?.Invoke();
                }
            }
        }
    }
}
