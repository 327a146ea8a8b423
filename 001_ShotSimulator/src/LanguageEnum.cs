/// <summary>
/// The app language; the values are stored in PlayerPrefs "Language" and CommonConfig.AppLanguage.
/// </summary>
public enum LanguageEnum
{
    Chinese = 0,
    English = 1,
    Japan = 2
}
