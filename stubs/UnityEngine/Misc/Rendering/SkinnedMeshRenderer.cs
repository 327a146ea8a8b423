// Stand-in for the Unity engine's SkinnedMeshRenderer (UnityEngine): draws a skinned (boned) mesh with its materials.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
