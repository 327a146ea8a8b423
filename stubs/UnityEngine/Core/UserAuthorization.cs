// Stand-in for the Unity engine's UserAuthorization (UnityEngine): the devices a player may ask permission for.
namespace UnityEngine
{
    public enum UserAuthorization
    {
        WebCam = 1,
        Microphone = 2
    }
}
