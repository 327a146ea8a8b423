// Stand-in for the Unity engine's RenderTextureFormat (UnityEngine): the pixel format of a render texture.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7
    }
}
