// Stand-in for the Unity engine's PermissionCallbacks (UnityEngine.Android): what a permission request reports.
using System;

namespace UnityEngine.Android
{
    public class PermissionCallbacks
    {
        public event Action<string> PermissionGranted;
        public event Action<string> PermissionDenied;
        public event Action<string> PermissionDeniedAndDontAskAgain;

        internal void InvokeGranted(string permission)
        {
            PermissionGranted?.Invoke(permission);
        }
    }
}
