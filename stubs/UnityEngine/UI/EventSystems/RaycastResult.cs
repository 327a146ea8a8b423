// Stand-in for uGUI's RaycastResult (UnityEngine.EventSystems): one object hit under the pointer, and the raycaster that hit it.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }

        public BaseRaycaster module;

        public Vector2 screenPosition;
    }
}
