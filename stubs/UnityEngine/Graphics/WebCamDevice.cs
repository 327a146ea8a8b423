// Stand-in for the Unity engine's WebCamDevice (UnityEngine): a camera WebCamTexture.devices lists.
namespace UnityEngine
{
    public struct WebCamDevice
    {
        internal WebCamDevice(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }
}
