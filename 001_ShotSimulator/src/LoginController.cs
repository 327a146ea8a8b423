/*
 * Gate-server HTTP calls for login, registration, profile completion, account lookup, password
 * reset, avatar upload and custom leaderboards. Each call is a Unity coroutine that posts a
 * WWWForm to a path under CommonConfig.gateServerURL and passes one RequestResult to a callback.
 * Calls that need a session read the token saved in PlayerPrefs under "LoginToken" instead of
 * taking it as a parameter. Most methods repeat the send, wait and parse steps inline. The two
 * leaderboard methods check their inputs locally and hand the sending to the shared PostRequest
 * helper. RequestResult, at the end, is the common reply shape, and its code starts at -9999 so
 * that a result the server never filled can be told apart.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Collections.Generic;
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Native;
using AppleAuth.Extensions;
using AppleAuth.Interfaces;

/// <summary>
/// None of these methods does anything until it is iterated, so callers must run them with
/// StartCoroutine or yield them from another coroutine. When that happens, the callback is invoked
/// at most once, after the request finishes or a local check fails.
/// </summary>
public class LoginController : VelnoVel.Singleton<LoginController>
{
    /// <summary>
    /// Logs the username but not the password, then posts both with CommonConfig.serverIndex to
    /// /gameLogin/loginNormal.
    /// </summary>
    public IEnumerator LoginNormal(string username, string password, Action<RequestResult> callback)
    {
        Debug.Log("LoginNormal:" + username);
        string url = CommonConfig.gateServerURL + "/gameLogin/loginNormal";
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);
        form.AddField("serverIndex", CommonConfig.serverIndex);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            // Suspends the coroutine until the response arrives. The using block keeps the request
            // alive across the yield and disposes it only after the callback has run, so the
            // downloadHandler text is still readable here.
            yield return request.SendWebRequest();
            // A failed request calls back with the default -9999 result instead of parsing the body.
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                // Newtonsoft fills a new RequestResult and sets only the members present in the
                // JSON. A successful reply whose body lacks a code field therefore still reads as
                // -9999.
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
    /// <summary>
    /// Posts a loginCode and serverIndex to /gameLogin/loginByWX and reports the parsed reply.
    /// </summary>
    public IEnumerator LoginByWX(string loginCode, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameLogin/loginByWX";
        WWWForm form = new WWWForm();
        form.AddField("loginCode", loginCode);
        form.AddField("serverIndex", CommonConfig.serverIndex);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            // UnityWebRequest.timeout is in seconds. If 10 seconds pass without completion, the
            // request aborts with a non-Success result and the callback receives the default -9999
            // result.
            request.timeout = 10;
            yield return request.SendWebRequest();
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
    /// <summary>
    /// Same exchange as LoginByWX, with an extra appid field, sent to /gameLogin/loginAppIDByWX
    /// instead.
    /// </summary>
    public IEnumerator LoginByWX_WithAppID(string loginCode, string appid, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameLogin/loginAppIDByWX";
        WWWForm form = new WWWForm();
        form.AddField("loginCode", loginCode);
        form.AddField("serverIndex", CommonConfig.serverIndex);
        form.AddField("appid", appid);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.timeout = 10;
            yield return request.SendWebRequest();
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
    /// <summary>
    /// Forwards an Apple identity token with the email and fullName strings the caller supplies,
    /// plus serverIndex, to /gameLogin/loginByApple.
    /// </summary>
    public IEnumerator LoginByApple(String identityToken, String email, String fullName,Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameLogin/loginByApple";
        WWWForm form = new WWWForm();
        form.AddField("identityToken", identityToken);
        form.AddField("email", email);
        form.AddField("fullName", fullName);
        form.AddField("serverIndex", CommonConfig.serverIndex);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.timeout = 10;
            yield return request.SendWebRequest();
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
    /// <summary>
    /// Posts an Apple identity token to /gameLogin/deleteUserByApple. The form carries no
    /// LoginToken; only the identity token and serverIndex are sent.
    /// </summary>
    public IEnumerator DdeleteUserByApple(String identityToken, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameLogin/deleteUserByApple";
        WWWForm form = new WWWForm();
        form.AddField("identityToken", identityToken);
        form.AddField("serverIndex", CommonConfig.serverIndex);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.timeout = 10;
            yield return request.SendWebRequest();
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
    /// <summary>
    /// Posts username, password and serverIndex to /gameLogin/register.
    /// </summary>
    public IEnumerator Register(string username, string password, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameLogin/register";
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);
        form.AddField("serverIndex", CommonConfig.serverIndex);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
            // Like the normal login, a failed request calls back with the default -9999 result.
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
    /// <summary>
    /// Same as Register but also sends email and phone, and posts to /gameLogin/register2.
    /// </summary>
    public IEnumerator Register2(string username, string password, string email, string phone, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameLogin/register2";
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);
        form.AddField("email", email);
        form.AddField("phone", phone);
        form.AddField("serverIndex", CommonConfig.serverIndex);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
    /// <summary>
    /// Sends the account credentials together with profile fields to /gameLogin/completeUserInfo.
    /// gender goes through the int overload of AddField, and birthday and the three location codes
    /// pass through as the caller formatted them. No serverIndex is included in this form.
    /// </summary>
    public IEnumerator CompleteUserInfo(string username, string password, string nickname, int gender, string birthday, string countryCode, string stateCode, string cityCode, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameLogin/completeUserInfo";
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);
        form.AddField("nickname", nickname);
        form.AddField("gender", gender);
        form.AddField("birthday", birthday);
        form.AddField("countryCode", countryCode);
        form.AddField("stateCode", stateCode);
        form.AddField("cityCode", cityCode);

        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
    /// <summary>
    /// Posts only the phone number, without serverIndex, to /gameLogin/loginByPhone.
    /// </summary>
    public IEnumerator LoginByPhone(string phone, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameLogin/loginByPhone";
        WWWForm form = new WWWForm();
        form.AddField("phone", phone);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
            RequestResult data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            callback?.Invoke(data);
        }
    }

    /// <summary>
    /// Resumes a session from the saved token and also reports the active scene's name. If no token
    /// was ever stored, PlayerPrefs.GetString yields an empty string, and that empty string is what
    /// gets sent.
    /// </summary>
    public IEnumerator LoginByToken( Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameLogin/loginByToken";
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString("LoginToken"));
        form.AddField("sceneName", SceneManager.GetActiveScene().name);
        form.AddField("serverIndex", CommonConfig.serverIndex);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.timeout = 10;
            yield return request.SendWebRequest();
            RequestResult data;
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            else
            {
                data = new RequestResult();
                // This is the one inline call that logs the failure kind, such as ConnectionError
                // or ProtocolError, before falling back to the -9999 result.
                Debug.LogError("LoginByToken Request Fail: " + request.result.ToString());
            }
            callback?.Invoke(data);
        }
    }
    /// <summary>
    /// Sends only the saved token, with no serverIndex, and reports the parsed profile reply or the
    /// -9999 default on failure.
    /// </summary>
    public IEnumerator GetUserInfo(Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameLogin/getUserInfo";
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString("LoginToken"));
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.timeout = 10;
            yield return request.SendWebRequest();
            RequestResult data;
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            else
            {
                data = new RequestResult();
            }
            callback?.Invoke(data);
        }
    }
    public IEnumerator UploadAvatar(Texture2D texture,Action<RequestResult> callback)
    {
        
        // The avatar route sits under /BelraLio rather than /gameLogin, like the two leaderboard
        // calls.
        string url = CommonConfig.gateServerURL + "/BelraLio/uploadAvatar";
        
        // PNG encoding runs synchronously before the request starts, so its cost falls in the
        // frame where the coroutine first runs.
        byte[] data = texture.EncodeToPNG();
        
        WWWForm form = new WWWForm();
        form.AddField("token", PlayerPrefs.GetString("LoginToken"));
        // tokenType "client" accompanies the token on each /BelraLio request in this class.
        form.AddField("tokenType", "client");
        // Adding binary data makes the form multipart/form-data. The PNG bytes travel in field
        // "file" with the filename avatar.png.
        form.AddBinaryData("file", data, "avatar.png", "image/png");

        // 使用 using 语句确保 UnityWebRequest 正确释放
        using (UnityWebRequest uwr = UnityWebRequest.Post(url, form))
        {
            // 等待请求完成
            yield return uwr.SendWebRequest();
            // No timeout is set on this request.
            RequestResult result;
            // 判断请求是否成功
            if (uwr.result == UnityWebRequest.Result.Success)
            {
                result = JsonConvert.DeserializeObject<RequestResult>(uwr.downloadHandler.text);
            }
            else
            {
                result = new RequestResult();
            }
            callback?.Invoke(result);
        }
    }
    /// <summary>
    /// 根据邮箱查找账号
    /// </summary>
    /// <param name="email"></param>
    /// <param name="timestamp"></param>
    /// <param name="sign"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public IEnumerator ListUsernamesByEmail(string email,long timestamp, string sign,Action<RequestResult> callback)
    {
        // timestamp and sign arrive from the caller and pass through unchanged. The long timestamp
        // is sent as its decimal string.
        string url = CommonConfig.gateServerURL + "/gameLogin/listUsernamesByEmail";
        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("timestamp", timestamp.ToString());
        form.AddField("sign", sign);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
    /// <summary>
    /// Phone counterpart of ListUsernamesByEmail: same timestamp and sign fields, posted to
    /// /gameLogin/listUsernamesByPhone.
    /// </summary>
    public IEnumerator ListUsernamesByPhone(string phone, long timestamp, string sign, Action<RequestResult> callback)
    {
        string url = CommonConfig.gateServerURL + "/gameLogin/listUsernamesByPhone";
        WWWForm form = new WWWForm();
        form.AddField("phone", phone);
        form.AddField("timestamp", timestamp.ToString());
        form.AddField("sign", sign);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }
    public IEnumerator ResetPassword(string sign, long timestamp, string username, string password,Action<RequestResult> callback)
    {
        // The form holds no LoginToken. It sends the caller's sign and timestamp with the username
        // and the new password.
        string url = CommonConfig.gateServerURL + "/gameLogin/resetPassword";
        WWWForm form = new WWWForm();
        form.AddField("sign", sign);
        form.AddField("timestamp", timestamp.ToString());
        form.AddField("username", username);
        form.AddField("password", password);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
            RequestResult data = new RequestResult();
            if (request.result == UnityWebRequest.Result.Success)
            {
                data = JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text);
            }
            callback?.Invoke(data);
        }
    }

    /// <summary>
    /// 上传自定义排行榜分数
    /// </summary>
    /// <param name="secret">自定义排行榜的secret</param>
    /// <param name="taskId">任务ID</param>
    /// <param name="difficultType">难度类型</param>
    /// <param name="modeType">模式类型</param>
    /// <param name="deviceType">设备类型</param>
    /// <param name="score">分数</param>
    /// <param name="callback">请求回调</param>
    public IEnumerator UploadCustomLeaderboardScore(string secret, int taskId, int difficultType, 
                                                   int modeType, int deviceType, int score, Action<RequestResult> callback)
    {
        // A player who never logged in gets an empty string here and fails without any network
        // call. That result keeps code -9999 and carries only msg.
        string token = PlayerPrefs.GetString("LoginToken");
        if (string.IsNullOrEmpty(token))
        {
            callback?.Invoke(new RequestResult { msg = "尚未登录" });
            yield break;
        }
    
        // A score of 0 is accepted; only negative scores are rejected before sending.
        if (score < 0)
        {
            callback?.Invoke(new RequestResult { msg = "分数不能小于0" });
            yield break;
        }
    
        string url = CommonConfig.gateServerURL + "/BelraLio/UploadCustomLeaderboardScore";
        WWWForm form = new WWWForm();
        form.AddField("token", token);
        form.AddField("tokenType", "client");
        form.AddField("secret", secret);
        form.AddField("taskId", taskId);
        form.AddField("difficultType", difficultType);
        form.AddField("modeType", modeType);
        form.AddField("deviceType", deviceType);
        form.AddField("score", score);

        // Yielding the nested IEnumerator makes Unity run PostRequest as a sub-coroutine and
        // resume this one only after it ends. The callback is therefore fired from inside
        // PostRequest.
        yield return PostRequest(url, form, callback);
    }

    /// <summary>
    /// 获取自定义排行榜
    /// </summary>
    /// <param name="secret">排行榜密钥</param>
    /// <param name="taskId">任务ID</param>
    /// <param name="difficultType">难度类型</param>
    /// <param name="modeType">模式类型</param>
    /// <param name="deviceType">设备类型</param>
    /// <param name="timeType">时间类型</param>
    /// <param name="callback">请求回调</param>
    public IEnumerator GetCustomLeaderboard(string secret, int taskId, int difficultType, 
                                          int modeType, int deviceType, int timeType, Action<RequestResult> callback)
    {
        // Same login guard as the score upload, with no score check. The form differs from the
        // upload only in carrying timeType where the upload carries score.
        string token = PlayerPrefs.GetString("LoginToken");
        if (string.IsNullOrEmpty(token))
        {
            callback?.Invoke(new RequestResult { msg = "尚未登录" });
            yield break;
        }
    
        string url = CommonConfig.gateServerURL + "/BelraLio/GetCustomLeaderboard";
        WWWForm form = new WWWForm();
        form.AddField("token", token);
        form.AddField("tokenType", "client");
        form.AddField("secret", secret);
        form.AddField("taskId", taskId);
        form.AddField("difficultType", difficultType);
        form.AddField("modeType", modeType);
        form.AddField("deviceType", deviceType);
        form.AddField("timeType", timeType);

        yield return PostRequest(url, form, callback);
    }
    /// <summary>
    /// 通用请求处理
    /// </summary>
    private IEnumerator PostRequest(string url, WWWForm form, Action<RequestResult> callback)
    {
        // Unlike the inline copies above, a failure puts request.error into msg while code stays
        // -9999. Leaderboard callers can therefore show a reason for the failure.
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();
        
            if (request.result == UnityWebRequest.Result.Success)
            {
                callback?.Invoke(JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text));
            }
            else
            {
                callback?.Invoke(new RequestResult { msg = "网络请求失败: " + request.error });
            }
        }
    }
}

/// <summary>
/// Every failure produced on the client side in this class, including network errors, timeouts, a
/// missing token and a negative score, yields code -9999. Because data is typed object, Newtonsoft
/// fills it with a JObject or JArray for JSON objects and arrays and with a plain value for
/// primitives. Callers must convert it themselves.
/// </summary>
public class RequestResult {
    public int code = -9999;
    public string msg;
    public object data;
    public RequestResult() { }
}
