// Stand-in for uGUI's PointerEventData (UnityEngine.EventSystems): the pointer's button, screen position, movement and press raycast.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public RaycastResult pointerPressRaycast { get; set; }

        // The camera of the raycaster that hit the pressed object: none for a screen space overlay canvas.
        public Camera pressEventCamera
        {
            get { return pointerPressRaycast.module != null ? pointerPressRaycast.module.eventCamera : null; }
        }
    }
}
