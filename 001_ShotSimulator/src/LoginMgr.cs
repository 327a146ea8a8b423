using UnityEngine;

/// <summary>
/// The Login scene: switches between the login form and the register form, and holds the signed-in
/// player's profile for every scene after it.
/// </summary>
public class LoginMgr : MonoBehaviour
{
    /// <summary>
    /// The signed-in player; filled when UserPlayer gets the profile.
    /// </summary>
    public static UserInfo myUserInfo = new UserInfo();

    [SerializeField] private LoginView loginView;
    [SerializeField] private RegisterView registerView;

    /// <summary>
    /// A login token is kept from an earlier sign-in, so the Login scene can be skipped.
    /// </summary>
    public static bool HasToken()
    {
        return PlayerPrefs.GetString("LoginToken", "").Length > 0;
    }

    void Start()
    {
        showLoginView();
    }

    public void showLoginView()
    {
        registerView.gameObject.SetActive(false);
        loginView.gameObject.SetActive(true);
    }

    public void showRegisterView()
    {
        loginView.gameObject.SetActive(false);
        registerView.gameObject.SetActive(true);
    }
}
