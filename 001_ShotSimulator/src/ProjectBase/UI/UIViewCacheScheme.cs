/*
 * Two view cache schemes, Remove and Cache; Remove is the zero default.
 */
namespace ProjectBase.UI
{
    public enum UIViewCacheScheme
    {
        Remove, Cache,
    }
}
