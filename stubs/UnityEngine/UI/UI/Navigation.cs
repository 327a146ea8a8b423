// Stand-in for uGUI's Navigation (UnityEngine.UI): how a Selectable is reached by keyboard or gamepad; held as state.
namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }
    }
}
