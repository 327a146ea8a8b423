// Stand-in for uGUI's ICanvasRaycastFilter (UnityEngine): lets a component refuse pointer hits at some screen points.
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
