/*
 * Three HDR bloom modes, Auto (zero), On and Off.
 */
namespace UnityStandardAssets.ImageEffects
{
    public enum HDRBloomMode
    {
        Auto,
        On,
        Off
    }
}
