// Stand-in for the Unity engine's UnityWebRequestAsyncOperation (UnityEngine.Networking): SendWebRequest's operation, done
// at the first frame start after the HTTP exchange ends.
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(Func<bool> finished) : base(op => finished())
        {
        }
    }
}
