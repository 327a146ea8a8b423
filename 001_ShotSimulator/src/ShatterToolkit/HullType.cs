/*
 * Two hull kinds, FastHull and LegacyHull; FastHull is the zero default.
 */
namespace ShatterToolkit
{
    public enum HullType
    {
        FastHull,
        LegacyHull
    }
}
