// Stand-in for the Unity engine's RuntimePlatform (UnityEngine): the platforms the code tells apart, with Unity's numbers.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }
}
