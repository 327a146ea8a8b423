// Stand-in for the Unity engine's CanvasRenderer (UnityEngine): holds the mesh a Graphic last built.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        internal UI.VertexHelper mesh { get; set; }
    }
}
