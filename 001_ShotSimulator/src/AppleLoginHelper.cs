using System;
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Interfaces;
using UnityEngine;

/// <summary>
/// Sign in with Apple over the AppleAuth plugin. The Apple user id of an account signed in with
/// Apple is its key (PlayerPrefs "AppleUserId"); deleting such an account asks Apple again first.
/// </summary>
public class AppleLoginHelper : MonoBehaviour
{
    private const string AppleUserIdKey = "AppleUserId";

    private static AppleLoginHelper _ins;

    public static AppleLoginHelper ins
    {
        get
        {
            if (!_ins)
            {
                GameObject go = new GameObject(nameof(AppleLoginHelper));
                DontDestroyOnLoad(go);
                _ins = go.AddComponent<AppleLoginHelper>();
            }
            return _ins;
        }
    }

    private readonly AppleAuthManager _appleAuthManager = new AppleAuthManager();

    void Update()
    {
        // The plugin delivers its answers here.
        _appleAuthManager.Update();
    }

    public bool HasAppleKey()
    {
        return PlayerPrefs.GetString(AppleUserIdKey, "").Length > 0;
    }

    public void DeleteAppleKey()
    {
        PlayerPrefs.DeleteKey(AppleUserIdKey);
    }

    /// <summary>
    /// Confirms the owner before an account is deleted: onSuccess runs only when Apple signs in the
    /// same Apple user; a cancel, an error or another user runs onFail.
    /// </summary>
    public void SignInWithAppleButtonPressedDelete(Action onSuccess, Action onFail)
    {
        _appleAuthManager.LoginWithAppleId(LoginOptions.None, credential =>
        {
            if (credential.User == PlayerPrefs.GetString(AppleUserIdKey, ""))
            {
                onSuccess?.Invoke();
            }
            else
            {
                onFail?.Invoke();
            }
        }, error =>
        {
            Debug.LogWarning("Sign in with Apple failed: " + error.LocalizedDescription);
            onFail?.Invoke();
        });
    }
}
