/*
 * Two tweak modes, Basic (zero) and Complex.
 */
namespace UnityStandardAssets.ImageEffects
{
    public enum TweakMode34
    {
        Basic,
        Complex,
    }
}
