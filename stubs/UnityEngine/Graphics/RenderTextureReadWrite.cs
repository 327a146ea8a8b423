// Stand-in for the Unity engine's RenderTextureReadWrite (UnityEngine): the colour space of a render texture.
namespace UnityEngine
{
    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1
    }
}
