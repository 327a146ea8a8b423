// Stand-in for the Unity engine's Touch (UnityEngine): one finger's contact in a frame, as Input.GetTouch gives it.
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
    }
}
