// Stand-in for the Unity engine's FilterMode (UnityEngine): how a texture is sampled between its pixels.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }
}
