/*
 * Checks the login form and passes the account and password, or a WeChat code from OnWxLoginResp,
 * to LoginController coroutines; both routes report back through OnLoginResult. That callback
 * shows the server's message as a tip in every case. Only on code 0 does it read the token from
 * data, take the business server URL from it, store the token and load Home. Register swaps forms
 * through the scene's LoginMgr, and password retrieval opens its own prefab view.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelnoVel;

/// <summary>
/// The login form. A successful sign-in keeps the token "a&amp;b&amp;&lt;business server url&gt;" in
/// PlayerPrefs "LoginToken" and opens Home.
/// </summary>
public class LoginView : MonoBehaviour
{
    public static LoginView ins;

    [SerializeField] private InputField inputUsername;
    [SerializeField] private InputField inputPassword;

    private readonly Throttler _throttlerLogin = new Throttler(2000);

    void Awake()
    {
        ins = this;
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    /// <summary>
    /// Fills the form, e.g. with the account just registered.
    /// </summary>
    public void FillLoginInput(string username, string password)
    {
        inputUsername.text = username;
        inputPassword.text = password;
    }

    public void OnClick_Login()
    {
        AudioMgr.ins.PlayBtn();
        // The account is checked and sent trimmed, but the password is checked and sent exactly as
        // typed, so spaces in a password count.
        if (inputUsername.text.Trim().Length == 0)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("请输入账号"));
            return;
        }
        if (inputPassword.text.Length == 0)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("请输入密码"));
            return;
        }
        // The throttle is asked last, so a click with an empty field does not use up a pass.
        if (!_throttlerLogin.CanPass())
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("操作过于频繁"));
            return;
        }
        StartCoroutine(Singleton<LoginController>.Instance.LoginNormal(inputUsername.text.Trim(), inputPassword.text, OnLoginResult));
    }

    public void OnClick_Register()
    {
        AudioMgr.ins.PlayBtn();
        FindObjectOfType<LoginMgr>().showRegisterView();
    }

    public void OnClick_RetrievePassword()
    {
        AudioMgr.ins.PlayBtn();
        Instantiate(SceneResourceManager.Instance.GetPrefab("RetrievePasswordView"));
    }

    /// <summary>
    /// The WeChat app's answer to a login request: its code signs the player in.
    /// </summary>
    public void OnWxLoginResp(string code)
    {
        StartCoroutine(Singleton<LoginController>.Instance.LoginByWX(code, OnLoginResult));
    }

    private void OnLoginResult(RequestResult res)
    {
        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey(res.msg));
        if (res.code != 0)
        {
            return;
        }
        string loginToken = (string)res.data;
        // The URL is the third '&' field of the token: a token "a&b&X" sets X.
        CommonConfig.businessServerWsURL = loginToken.Split('&')[2];
        PlayerPrefs.SetString("LoginToken", loginToken);
        SceneManager.LoadScene("Home");
    }
}
