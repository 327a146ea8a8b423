/*
 * Three language types, CH, EN and JP; CH is zero.
 */
namespace WildAttack
{
    public enum LanguageType
    {
        CH,
        EN,
        JP
    }
}
