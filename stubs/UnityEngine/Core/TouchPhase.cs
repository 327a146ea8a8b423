// Stand-in for the Unity engine's TouchPhase (UnityEngine): the stage of a touch in the current frame, with Unity's numbers.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }
}
