// Stand-in for the Unity engine's Mesh (UnityEngine): a mesh asset; a blank placeholder, as Resources gives for art.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
    }
}
