/*
 * Struct with one string per language, its CH, EN and JP fields matching the LanguageType member
 * names.
 */
namespace WildAttack
{
    public struct StringData
    {
        public string CH;
        public string EN;
        public string JP;
    }
}
