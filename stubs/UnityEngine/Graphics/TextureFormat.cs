// Stand-in for the Unity engine's TextureFormat (UnityEngine): the byte layout of a texture's pixels.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }
}
