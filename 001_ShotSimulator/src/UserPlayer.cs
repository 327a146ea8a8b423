/*
 * The client side of the account's long-lived server connection. ConnectServer boots an engine
 * entity with the stored server address, or first logs in by token to learn that address. The
 * entity authenticates the stored token on every load and reload, and a drop triggers a reconnect
 * after 0.1 s unless Close has run. Construction registers two components and fetches user info,
 * locally in standalone mode or from the server otherwise. The first result fills
 * LoginMgr.myUserInfo and refreshes the home view; in the Home scene it also updates the saved
 * address and shows a first-time tip. A rejected or expired token is deleted, the connection
 * closes, and the app goes to Login or quits.
 */
using System.Collections;
using DG.Tweening;
using JCEngineCore;
using VelnoVel;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UserPlayer : JCEntity
{
    /// <summary>
    /// Set in the constructor and cleared by Close. ConnectServer does nothing while it is
    /// non-null, so only one connection is started.
    /// </summary>
    public static UserPlayer ins; // 外面访问静态变量，直接 UserPlayer.ins，不要写成实例方法

    public bool loginAuthed = false; // 服务端认证 token 成功，那么 Entity 的 token 才是有效的，能提供服务
    public bool hasGetUserInfo = false;

    /// <summary>
    /// Only Close clears this; once it is false, onDestroy and onMiss no longer schedule a reboot.
    /// </summary>
    private bool canReconnnect = true;

    /// <summary>
    /// -1 means no attempt yet. LoginByToken increments before checking, so the first try sees 0
    /// and later tries show their retry number.
    /// </summary>
    private static int _RetryLoginByTokenCount = -1;
    public TempData tempData = new TempData();

    /// <summary>
    /// Holds the friend request flag. Every assignment to hasFriendRequest, even of the same value,
    /// runs onUpdate so listeners can refresh.
    /// </summary>
    public class TempData {
        public System.Action onUpdate;
        private bool _hasFriendRequest;
        public bool hasFriendRequest {
            get {
                return _hasFriendRequest;
            }
            set {
                _hasFriendRequest = value;
                onUpdate?.Invoke();
            }
        }
    }

    public UserPlayer() {
        // ins is assigned first because GetUserInfo's server callback ignores results unless ins
        // is still this object.
        ins = this;
        components.Add("PKComp", Singleton<PKComp>.Instance);
        components.Add("UserComp", Singleton<UserComp>.Instance);
        GetUserInfo(); // 注意不要在构造函数里写任何可能抛异常的东西
    }


    /// <summary>静态方法ConnectServer,连接服务器</summary>
    public static void ConnectServer()
    {
        if (ins != null)
        {
            return;
        }
        if (AuthLoginMask.ins)
        {
            AuthLoginMask.ins.SetVisiable(true);
        }
        // A non-null address means an earlier token login stored it, so the login round trip is
        // skipped.
        if (CommonConfig.businessServerWsURL != null)
        { // 以前登陆过，服务端返回过服务器地址
            JCEngine.boot(CommonConfig.businessServerWsURL, new UserPlayer());
        }
        else
        {
            LoginByToken();
        }
    }

    /// <summary>静态方法LoginByToken, 登录URL</summary>
    public static void LoginByToken()
    {
        // Example: the first call makes the count 0 and shows nothing. Each -9999 result calls
        // again, making it 1, 2, then 3. At 3 the check below fails and the auto-retry is reported
        // as failed, so there are four attempts in all.
        if (++_RetryLoginByTokenCount > 0)
        {
            AuthLoginMask.ins?.SetRetryCount(_RetryLoginByTokenCount);
        }
        CoroutineStarter.Start(Singleton<LoginController>.Instance.LoginByToken((RequestResult res) =>
        {
            if (res.code == 0)
            {//token校验成功
                _RetryLoginByTokenCount = -1;
                string tokenReturn = (string)(res.data);
                // The third '&'-separated field of the returned string becomes the business server
                // address; the whole string is saved as the login token.
                CommonConfig.businessServerWsURL = tokenReturn.Split('&')[2];
                PlayerPrefs.SetString("LoginToken", tokenReturn);
                JCEngine.boot(CommonConfig.businessServerWsURL, new UserPlayer()); // 长连接
            }
            else if (res.code == -9999)
            {
                // Only -9999 is retried; any other nonzero code is handled as expired
                // authentication.
                if (_RetryLoginByTokenCount < 3)
                {
                    LoginByToken();
                    return;
                }
                _RetryLoginByTokenCount = -1;
                AuthLoginMask.ins?.SetAutoRetryFail();
            }
            else
            {
                _RetryLoginByTokenCount = -1;
                handleAuthExpire();
            }
        }));
    }

    IEnumerator ReconnenctServer() {
        // The wait uses real time, so a stopped timeScale does not delay the reboot.
        yield return new WaitForSecondsRealtime(0.1f);
        JCEngine.reboot(this);
    }

    ///////////// CALL BACK /////////////

    public override void onLoad()
    {
        Debug.Log("UserPlayer onLoad()");
        authToken();
    }

    public override void onReload()
    {
        Debug.Log("UserPlayer onReload()");
        authToken();
    }

    public override void onDestroy()
    {
        // Dropped at once so nothing relies on the token until the rebooted entity authenticates
        // again through onReload.
        loginAuthed = false;
        Debug.Log("UserPlayer onDestroy()");
        if (canReconnnect)
        {
            CoroutineStarter.Start(ReconnenctServer());
        }
    }

    public override void onMiss()
    {
        Debug.Log("UserPlayer onMiss()");
        if (canReconnnect)
        {
            CoroutineStarter.Start(ReconnenctServer());
        }
    }

    ///////////// REQ ///////////

    public void Close()
    {
        // Zeroes the user id and clears ins so ConnectServer can start a new entity. It then
        // blocks reconnects before closing the channel, so the resulting drop does not reboot this
        // one.
        LoginMgr.myUserInfo.id = 0;
        if (ins == this)
        {
            ins = null;
        }
        canReconnnect = false;
        this.channel.close();
        Debug.Log("user player close");
    }

    public void authToken()
    {
        string token = PlayerPrefs.GetString("LoginToken", "");
        string sceneName = SceneManager.GetActiveScene().name;
        // Sends the stored token and the active scene name; the answer arrives through onAuthRes.
        call("authToken2", token, sceneName);
    }

    public void onAuthRes(bool res)
    {
        Debug.Log("onAuthRes," + res);
        loginAuthed = res;
        if (!loginAuthed)
        {
            handleAuthExpire();
        }
    }

    public void GetUserInfo()
    {
        if (CommonConfig.StandaloneMode)
        {
            // Standalone mode loads local user 0, or creates a new one if none is stored, and
            // gives it the localized player name.
            UserInfo userInfo = UserInfo.LoadLocal(0);
            if (userInfo == null)
            {
                userInfo = new UserInfo();
            }
            userInfo.nickname = TextAutoLanguage2.GetTextByKey("Player_Name");
            // Each language change re-localizes the name and redraws it through HomeView.ins.
            TextAutoLanguage2.OnLanguageChanged += (languageEnum) =>
            {
                userInfo.nickname = TextAutoLanguage2.GetTextByKey("Player_Name");
                HomeView.ins.RenderNameOrGender();
            };
            DoAfterGetUserInfo(userInfo);
            return;
        }
        UserPlayer player = this;
        CoroutineStarter.Start(Singleton<LoginController>.Instance.GetUserInfo((RequestResult res) =>
        {
            // A result is dropped if its entity has been replaced or closed meanwhile.
            if (!object.ReferenceEquals(UserPlayer.ins, player))
            {
                return;
            }
            if (res.code == 0)
            {
                //============获取用户信息登录==============
                UserInfo userInfo = JsonConvert.DeserializeObject<UserInfo>(res.data as string);
                DoAfterGetUserInfo(userInfo);
            }
            else
            {
                // A failed fetch only updates the login mask; hasGetUserInfo stays false, so a
                // later result can still initialize.
                AuthLoginMask.ins?.SetAutoRetryFail();
            }
        }));
    }

    IEnumerator showTip()
    {
        yield return new WaitForSeconds(0.3f);
        GameObject home_tip = ViewManager2.getGameObjectAndShowView("Home/HomeView_Tip");
        home_tip.GetComponent<HomeView_Tip>().setHomeTip(1); // tip 1 is the language tip; tip 0 is the connect tip
    }

    private void DoAfterGetUserInfo(UserInfo userInfo)
    {
        if (hasGetUserInfo)
        { // 前有车后有辙。只有第一次才初始化
            return;
        }
        hasGetUserInfo = true;
        LoginMgr.myUserInfo = userInfo;
        if (HomeView.ins)
        {
            HomeView.ins.RenderMyAvatarSprite();
            HomeView.ins.RenderNameOrGender();
            HomeView.ins.RenderDeviceNames();
        }
        if (AuthLoginMask.ins)
        {
            AuthLoginMask.ins.SetVisiable(false);
        }

        // The log reporter opens only in Home and only for one fixed nickname.
        if (SceneManager.GetActiveScene().name.Equals("Home") && LoginMgr.myUserInfo.nickname == "test10086")
        {
            InitLogReporter();
        }

        if (SceneManager.GetActiveScene().name.Equals("Home") && !CommonConfig.StandaloneMode)
        {
            // Looks up the address, saves it only when it changed, and shows the first-time tip
            // once, tracked by guide flag 0.
            System.Action doAfterGetGPSOrConnected = () =>
            {
                GPSTool.GetAddress((string[] address) =>
                {
                    // Entries 0, 1 and 2 are country, state and city; a null result leaves the
                    // stored address as it is.
                    if (address != null)
                    {
                        if (LoginMgr.myUserInfo.country == address[0]
                        && LoginMgr.myUserInfo.state == address[1]
                        && LoginMgr.myUserInfo.city == address[2])
                        { // 地址没变不提交 保存
                            return;
                        }
                        LoginMgr.myUserInfo.country = address[0];
                        LoginMgr.myUserInfo.state = address[1];
                        LoginMgr.myUserInfo.city = address[2];
                        LoginMgr.myUserInfo.Save();
                    }
                });
                if (!LoginMgr.myUserInfo.IsGuideFinish(0))
                {
                    CoroutineStarter.Start(showTip());
                    LoginMgr.myUserInfo.SaveGuideFinish(0);
                }
            };
            System.Action actionOnGetIdentified = () =>{
                if (!LoginMgr.myUserInfo.IsGuideFinish(0))
                {
                    CoroutineStarter.Start(showTip());
                    LoginMgr.myUserInfo.SaveGuideFinish(0);
                }
            };
            // When HomeView.ShowProminentBeforeConnectBLE_Event returns false, the address step
            // runs now; otherwise both actions are handed to it.
            if (!HomeView.ShowProminentBeforeConnectBLE_Event(
                doAfterGetGPSOrConnected,
                actionOnGetIdentified))
            {
                doAfterGetGPSOrConnected();
            }
        }
    }

    /// <summary>
    /// Shared by both log reporter methods, so the prefab is created at most once between them.
    /// </summary>
    private static bool s_LogReporterInited = false;

    public static void InitLogReporter()
    {
        if (s_LogReporterInited)
        {
            return;
        }
        s_LogReporterInited = true;
        Object.Instantiate(Resources.Load("Prefabs/LogReporter"));
        Debug.LogWarning("在屏幕上画个圈即可打开控制台");
        Debug.Log("app-version: " + Resources.Load<TextAsset>("app-version").text);
    }

    /// <summary>
    /// Same as InitLogReporter, but returns the new instance, or null if one was already created.
    /// </summary>
    public static Object InitReturnLogReporter()
    {
        if (s_LogReporterInited)
        {
            return null;
        }
        s_LogReporterInited = true;
        Object logReporter = (Object.Instantiate(Resources.Load("Prefabs/LogReporter")));
        Debug.LogWarning("在屏幕上画个圈即可打开控制台");
        Debug.Log("app-version: " + Resources.Load<TextAsset>("app-version").text);
        return logReporter;
    }


    /// <summary>
    /// Shows the expiry message in the login mask if it is visible, otherwise as a popup. The token
    /// is deleted and the connection closed at once. After 1.5 s the app goes from Home to Login;
    /// in any other scene it quits.
    /// </summary>
    private static void handleAuthExpire()
    {
        if (AuthLoginMask.ins && AuthLoginMask.ins.IsVisiable())
        {
            AuthLoginMask.ins.SetText(TextAutoLanguage2.GetTextByCNKey("登录认证过期"));
        }
        else
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("登录认证过期"));
        }
        Sequence s = DOTween.Sequence();
        s.AppendInterval(1.5f);
        s.AppendCallback(() =>
        {
            if (SceneManager.GetActiveScene().name.Equals("Home"))
            {
                SceneManager.LoadScene("Login");
            }
            else
            {
                Application.Quit();
            }
        });
        PlayerPrefs.DeleteKey("LoginToken");
        // Close sets canReconnnect to false first, so this drop does not reboot the entity.
        UserPlayer.ins?.Close();
    }


    public void onAnyMessage(string msg)
    {
        Color color = Color.white;
        // Messages ending in the word for failure are tinted yellow; all others stay white.
        if (msg.EndsWith("失败"))
        {
            color = Color.yellow;
        }
        SideTipView.ShowTip(msg, color);
    }

    public void onRequestAddFriend()
    {
        GameObject tipTopObject = PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("tip_friend-receive-request"));
        // Tapping the banner opens the social view only in Home; elsewhere the tap does nothing
        // and the banner stays.
        tipTopObject.AddComponent<Button>().onClick.AddListener(() =>
        {
            if (SceneManager.GetActiveScene().name != "Home")
            {
                return;
            }
            ViewManager2.ShowView("Home/SocialView");
            GameObject.Destroy(tipTopObject);
        });
        // Assigned through the property so onUpdate fires.
        this.tempData.hasFriendRequest = true;
    }

    public void onHasFriendTip()
    {
        this.tempData.hasFriendRequest = true;
    }

    public string[] getDateArray()
    {
        // Returns the first and last day of the current local month as yyyy-MM-dd. The last day is
        // the first of next month minus one day, so month length and leap years come out right.
        System.DateTime now = System.DateTime.Now;
        System.DateTime startOfMonth = new System.DateTime(now.Year, now.Month, 1);
        System.DateTime endOfMonth = startOfMonth.AddMonths(1).AddDays(-1);
        return new string[] { startOfMonth.ToString("yyyy-MM-dd"), endOfMonth.ToString("yyyy-MM-dd") };
    }

}
