using System;
using UnityEngine.Android;

namespace BelraLio.CMD
{
    /// <summary>
    /// Asks for one Android runtime permission. Exactly one callback runs: granted (at once when it
    /// is already held), denied, or denied with "don't ask again".
    /// </summary>
    public static class PermissionManager
    {
        public static void Request(string permission, Action granted, Action denied, Action deniedDontAskAgain)
        {
            if (Permission.HasUserAuthorizedPermission(permission))
            {
                granted?.Invoke();
                return;
            }
            PermissionCallbacks callbacks = new PermissionCallbacks();
            callbacks.PermissionGranted += _ => granted?.Invoke();
            callbacks.PermissionDenied += _ => denied?.Invoke();
            callbacks.PermissionDeniedAndDontAskAgain += _ => deniedDontAskAgain?.Invoke();
            Permission.RequestUserPermission(permission, callbacks);
        }
    }
}
