// Stand-in for the Unity engine's DownloadHandlerBuffer (UnityEngine.Networking): keeps the response body in memory.
namespace UnityEngine.Networking
{
    public class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
