// Stand-in for Unity Localization's LocaleIdentifier (UnityEngine.Localization): a locale's code, such as "en" or "zh-Hans".
namespace UnityEngine.Localization
{
    public struct LocaleIdentifier
    {
        public LocaleIdentifier(string code)
        {
            Code = code;
        }

        public string Code { get; }
    }
}
