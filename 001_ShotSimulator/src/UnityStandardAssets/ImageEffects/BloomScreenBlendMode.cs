/*
 * Two bloom blend modes, Screen and Add; Screen is the zero default.
 */
namespace UnityStandardAssets.ImageEffects
{
    public enum BloomScreenBlendMode
    {
        Screen,
        Add,
    }
}
