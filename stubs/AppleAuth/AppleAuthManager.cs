// Stand-in for the Sign in with Apple plugin's AppleAuthManager (AppleAuth): this machine has no Apple account
// and no Apple sign-in, so IsCurrentPlatformSupported is false and every login attempt answers, at the next
// Update call (where the plugin delivers its callbacks), with an AuthorizationErrorCode.Unknown error. The
// plugin's AppleAuth.Native namespace (its native bridge) is declared empty here: nothing native exists.
using System;
using System.Collections.Generic;
using AppleAuth.Enums;
using AppleAuth.Interfaces;

namespace AppleAuth
{
    public class AppleAuthManager
    {
        sealed class AppleError : IAppleError
        {
            public int Code { get; set; }
            public string Domain { get; set; }
            public string LocalizedDescription { get; set; }
        }

        readonly Queue<Action> m_Callbacks = new Queue<Action>();

        public static bool IsCurrentPlatformSupported { get { return false; } }

        public void LoginWithAppleId(LoginOptions options, Action<ICredential> successCallback, Action<IAppleError> errorCallback)
        {
            AppleError error = new AppleError
            {
                Code = (int)AuthorizationErrorCode.Unknown,
                Domain = "com.apple.AuthenticationServices.AuthorizationError",
                LocalizedDescription = "Sign in with Apple is not available on this machine.",
            };
            m_Callbacks.Enqueue(() => errorCallback?.Invoke(error));
        }

        public void Update()
        {
            while (m_Callbacks.Count > 0) m_Callbacks.Dequeue()();
        }
    }
}

namespace AppleAuth.Native
{
}
