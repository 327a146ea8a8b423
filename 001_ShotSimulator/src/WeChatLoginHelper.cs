/// <summary>
/// Keeps the WeChat app ID given to InitWeChat, returns false from IsWechatInstalled, and forwards
/// a login response code to LoginView when an instance exists.
/// </summary>
public class WeChatLoginHelper
{
    public static string CurrentAppID { get; private set; }
    public static bool IsWechatInstalled() 
    {
        return false;
    }

    public static void InitWeChat(string appId, string universalLink)
    {
        CurrentAppID = appId;
    }

    public static void Login()
    {
    }

    /// 微信登录回调
    public static void OnLoginResp(string code)
    {
        LoginView.ins?.OnWxLoginResp(code);
    }
}
