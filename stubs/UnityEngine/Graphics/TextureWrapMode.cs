// Stand-in for the Unity engine's TextureWrapMode (UnityEngine): how a texture repeats past its edges.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }
}
