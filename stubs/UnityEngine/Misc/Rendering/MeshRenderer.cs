// Stand-in for the Unity engine's MeshRenderer (UnityEngine): draws a mesh with its materials.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
