/*
 * Test shortcut: pressing Q runs a normal login, shows the localized server message as a tip, and
 * on code 0 saves the returned token and loads the Home scene.
 */
using UnityEngine;
using VelnoVel;
using UnityEngine.SceneManagement;

public class LoginTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            Login("test_player", "YOUR_PASSWORD");
        }
    }

    //快捷登录测试
    void Login(string user, string password)
    {
        StartCoroutine(Singleton<LoginController>.Instance.LoginNormal(user, password, (RequestResult res) =>
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey(res.msg));
            if (res.code == 0)
            {
                string loginToken = (string)res.data;
                GoToHome(loginToken);
            }
        }));
    }

    //测试登录成功跳转到Home场景
    void GoToHome(string loginToken)
    {
        // The token must hold at least three '&'-separated fields; the third becomes the business
        // server WebSocket URL before the whole token is stored.
        string[] loginTokens = loginToken.Split('&');
        CommonConfig.businessServerWsURL = loginTokens[2];
        PlayerPrefs.SetString("LoginToken", loginToken);
        SceneManager.LoadScene("Home");
    }
}
