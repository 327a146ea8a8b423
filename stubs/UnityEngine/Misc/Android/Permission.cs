// Stand-in for the Unity engine's Android Permission (UnityEngine.Android): the permissions granted so far. The stand-in's
// user allows every request at once and the callbacks hear it.
using System.Collections.Generic;

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string ExternalStorageRead = "android.permission.READ_EXTERNAL_STORAGE";

        private static readonly HashSet<string> s_Granted = new HashSet<string>();

        public static bool HasUserAuthorizedPermission(string permission)
        {
            return s_Granted.Contains(permission);
        }

        public static void RequestUserPermission(string permission)
        {
            s_Granted.Add(permission);
        }

        public static void RequestUserPermission(string permission, PermissionCallbacks callbacks)
        {
            RequestUserPermission(permission);
            callbacks?.InvokeGranted(permission);
        }
    }
}
