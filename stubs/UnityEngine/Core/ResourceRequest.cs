// Stand-in for the Unity engine's ResourceRequest (UnityEngine): Resources.LoadAsync's operation, whose asset
// is loaded at the next frame start.
using System;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; private set; }

        internal ResourceRequest(string path, Type type) : base(op =>
        {
            ((ResourceRequest)op).asset = Resources.Load(path, type);
            return true;
        })
        {
        }
    }
}
