/*
 * Wraps an HTTP game backend for a Unity client, covering verification codes, registration,
 * password reset, login, profile, season and custom leaderboards, and calibration records. Public
 * methods build a URL or form and start a coroutine on the shared static Post, which turns every
 * reply into a RequestResult for the caller's callback. Login stores a token in instance state,
 * and most later methods refuse to send anything until it is set. Password reset chains three
 * requests, each carrying signed data from the previous reply. Calibration records go either to
 * PlayerPrefs or to the server, depending on the helper's storage mode.
 */
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace BelraLio
{
    /// <summary>
    /// 智能弓网络通信类
    /// </summary>
    public class ValsaNiaNetwork : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before SaveCalibrateRecord or GetCalibrateRecord is called, because its
        /// calibrateDataStorageMode picks between local and remote storage.
        /// </summary>
        public ValsaNiaHelper valsaNiaHelper;

        private static string localIPAddress = "192.168.0.108";
        private static bool isLocal = false; // 是否使用本地服务器
        private static string serverPath = "/ValsaNiaBusinessServer";
        /// <summary>
        /// Re-evaluated on every access. A GAME_SERVER_URL environment variable wins whenever it is
        /// set; otherwise SetLocal's flag selects plain HTTP to the local address, and the default
        /// is the HTTPS host. The server path is appended in every case.
        /// </summary>
        private static string serverURL => System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") is string url ? url + serverPath : isLocal ? $"http://{localIPAddress}:11432{serverPath}" : $"https://api.bowserver.example{serverPath}";

        /// <summary>
        /// Null means logged out. Login sets it, Logout clears it, and the guarded methods send it
        /// as a query or form field.
        /// </summary>
        private string loginToken;

        /// <summary>
        /// Static, so it switches every instance to the local server at once. It has no effect
        /// while the environment variable is present.
        /// </summary>
        public static void SetLocal(string ip)
        {
            isLocal = true;
            localIPAddress = ip;
            Debug.Log("[ValsaNiaNetwork] 设置IP: " + ip);
        }

        /// <summary>
        /// 发送手机号验证码
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="language">0中文 1英文</param>
        /// <param name="callback"></param>
        public void SendPhoneValidateCode(string phone, int language, System.Action<RequestResult> callback)
        {
            // The phone number is URL-escaped, while language is an int and goes in unescaped. The
            // empty form still makes the call a POST with all parameters in the query string.
            string url = serverURL + "/phoneValidate/sendPhoneValidateCode" +
            $"?phone={UnityWebRequest.EscapeURL(phone)}&language={language}";
            StartCoroutine(Post(url, new WWWForm(), callback));
        }

        /// <summary>
        /// 校验发送到手机号中的验证码是否有效
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="code"></param>
        /// <param name="callback"></param>
        public void ValidatePhoneCode(string phone, int code, System.Action<RequestResult> callback)
        {
            string url = serverURL + "/phoneValidate/validatePhone" +
            $"?phone={UnityWebRequest.EscapeURL(phone)}&code={code}";
            StartCoroutine(Post(url, new WWWForm(), callback));
        }

        /// <summary>
        /// 发送邮箱验证码
        /// </summary>
        /// <param name="email"></param>
        /// <param name="language">0中文 1英文</param>
        /// <param name="callback"></param>
        public void SendEmailValidateCode(string email, int language, System.Action<RequestResult> callback)
        {
            string url = serverURL + "/emailValidate/sendEmailValidateCode" +
            $"?email={UnityWebRequest.EscapeURL(email)}&language={language}";
            StartCoroutine(Post(url, new WWWForm(), callback));
        }

        /// <summary>
        /// 校验发送到邮箱中的验证码是否有效
        /// </summary>
        /// <param name="email"></param>
        /// <param name="code"></param>
        /// <param name="callback"></param>
        public void ValidateEmailCode(string email, int code, System.Action<RequestResult> callback)
        {
            string url = serverURL + "/emailValidate/validateEmail" +
            $"?email={UnityWebRequest.EscapeURL(email)}&code={code}";
            StartCoroutine(Post(url, new WWWForm(), callback));
        }

        /// <summary>
        /// 用户注册(需要验证码)
        /// </summary>
        /// <param name="username">账号名</param>
        /// <param name="password">账号密码</param>
        /// <param name="email">用户邮箱</param>
        /// <param name="phone">用户手机号</param>
        /// <param name="code">验证码</param>
        /// <param name="callback"></param>
        public void RegisterByCode(int serverIndex, string username, string password, string email, string phone, int code, System.Action<RequestResult> callback)
        {
            string url = serverURL + "/gameLogin/registerByCode" +
            $"?serverIndex={serverIndex}" +
            $"&username=" + UnityWebRequest.EscapeURL(username) +
            $"&password=" + UnityWebRequest.EscapeURL(password) +
            $"&email=" + UnityWebRequest.EscapeURL(email) +
            $"&phone=" + UnityWebRequest.EscapeURL(phone) +
            $"&code={code}";
            StartCoroutine(Post(url, new WWWForm(), callback));
        }

        /// <summary>
        /// 根据账度找回密码
        /// </summary>
        /// <param name="serverIndex">账号类型（0手机 1邮箱 2自定义）</param>
        /// <param name="account">账号</param>
        /// <param name="codeAccount">验证码账号（手机或邮箱）</param>
        /// <param name="code">验证码</param>
        /// <param name="newPassword">新密码</param>
        /// <param name="callback">回调</param>
        public void ResetPasswordByAccount(int serverIndex, string account, string codeAccount, int code, string newPassword, System.Action<RequestResult> callback)
        {
            // Runs the three-step reset as a single coroutine, so the caller gets exactly one
            // callback.
            StartCoroutine(ResetPasswordByAccountCoroutine(serverIndex, account, codeAccount, code, newPassword, callback));
        }
        /// <summary>
        /// Step one validates the code and receives a signed phone or email. Step two exchanges
        /// that signature for the usernames bound to it, each with its own signature. Step three
        /// resets the password of the username that matches account. Failures end early with codes
        /// -10 (bad index or invalid code), -11 (listing failed) and -12 (no matching username).
        /// </summary>
        private IEnumerator ResetPasswordByAccountCoroutine(int serverIndex, string account, string codeAccount, int code, string newPassword, System.Action<RequestResult> callback)
        {
            // Only 0, 1 and 2 pass. Any other value fails locally without contacting the server.
            if (serverIndex < 0 || serverIndex > 2)
            {
                callback?.Invoke(new RequestResult() { code = -10, msg = "serverIndex 错误！" });
                yield break;
            }

            // Only index 0 uses the phone endpoints. Both 1 and the custom index 2 fall through to
            // the email endpoints, so codeAccount must be an email for either.
            bool isPhone = serverIndex == 0;
            string validateUrl = isPhone ? $"{serverURL}/phoneValidate/validatePhone?phone={UnityWebRequest.EscapeURL(codeAccount)}&code={code}"
            : $"{serverURL}/emailValidate/validateEmail?email={UnityWebRequest.EscapeURL(codeAccount)}&code={code}";
            RequestResult validateResult = null;
            // Yielding the nested Post enumerator makes this coroutine wait for it. The lambda
            // stores the result before execution resumes here; it stays null only if Post never
            // calls back.
            yield return Post(validateUrl, new WWWForm(), result => { validateResult = result; });

            if (validateResult == null || validateResult.code != 0)
            {
                callback?.Invoke(new RequestResult() { code = -10, msg = isPhone ? "手机号验证码验证失败" : "邮箱验证码验证失败" });
                yield break;
            }

            // The server's reply supplies the verified contact, a timestamp and a signature. They
            // are forwarded unchanged in the listing form, which is why that form needs the
            // validation step first.
            JObject validateData = validateResult.data as JObject;
            string phone = validateData.Value<string>(isPhone ? "phone" : "email");
            long timestamp = validateData.Value<long>("timestamp");
            string sign = validateData.Value<string>("sign");

            RequestResult listResult = null;
            string listUrl = isPhone ? $"{serverURL}/gameLogin/listUsernamesByPhone" : $"{serverURL}/gameLogin/listUsernamesByEmail";
            WWWForm listForm = new WWWForm();
            // The field name matches the branch taken above ("phone" or "email"), although the
            // local variable is always called phone.
            listForm.AddField(isPhone ? "phone" : "email", phone);
            listForm.AddField("timestamp", timestamp.ToString());
            listForm.AddField("sign", sign);
            yield return Post(listUrl, listForm, result => { listResult = result; });

            if (listResult == null || listResult.code != 0)
            {
                callback?.Invoke(new RequestResult() { code = -11, msg = "未找到绑定的账号" });
                yield break;
            }

            // Each entry pairs a username with its own timestamp and signature. The reset must use
            // the signature of the matched entry, not the one from validation.
            JArray urlAccountList = listResult.data as JArray;
            bool matched = false;
            foreach (var item in urlAccountList)
            {
                string urlUsername = item.Value<string>("username");
                long urlTimestamp = item.Value<long>("timestamp");
                string urlSign = item.Value<string>("sign");

                ValsaNiaLogger.Log(this, "server: " + urlUsername + " vs account: " + account);
                // The comparison ignores case, so account "Alice" matches server username "alice".
                if (account.ToLower() != urlUsername.ToLower()) continue;

                matched = true;
                ValsaNiaLogger.Log(this, "匹配成功：" + urlUsername.ToLower());
                string resetUrl = serverURL + "/gameLogin/resetPassword";
                WWWForm resetForm = new WWWForm();
                resetForm.AddField("sign", urlSign);
                resetForm.AddField("timestamp", urlTimestamp.ToString());
                resetForm.AddField("username", urlUsername);
                resetForm.AddField("password", newPassword);
                // The caller's callback goes straight to the reset request, so success or failure
                // reaches the caller as the server reported it. The break stops at the first
                // match.
                yield return Post(resetUrl, resetForm, callback);

                break;
            }
            // Also reached when the list is empty.
            if (!matched)
            {
                callback?.Invoke(new RequestResult() { code = -12, msg = "未找到对应账号绑定" });
            }
        }

        /// <summary>
        /// 登录账号(获得登录token)
        /// </summary>
        /// <param name="gameID"></param>
        /// <param name="channelID"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="callback"></param>
        public void Login(string gameID, string channelID, string username, string password, System.Action<LoginResult> callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("gameID", gameID);
            form.AddField("channelID", channelID);
            form.AddField("username", username);
            form.AddField("password", password);
            // Login data travels as form fields. Only code 0 stores the token, taken from data as
            // a string; the caller receives just a success flag and the server message.
            StartCoroutine(Post(serverURL + "/BelraLio/login", form, (res) =>
            {
                bool success = res.code == 0;
                if (success) loginToken = res.data as string;
                callback?.Invoke(new LoginResult() { success = success, message = res.msg });
            }));
        }

        /// <summary>
        /// 退出并清除登录状态
        /// </summary>
        public void Logout(System.Action<bool> callback)
        {
            // Purely local: no request is sent, and the callback always reports true.
            loginToken = null;
            callback?.Invoke(true);
        }

        /// <summary>
        /// 获取用户的UserInfo
        /// </summary>
        /// <param name="callback"></param>
        public void GetUserInfo(System.Action<GetUserInfoResult> callback)
        {
            // The result starts with success false, so both the not-logged-in path and any
            // non-zero server code report failure.
            var result = new GetUserInfoResult();
            if (loginToken == null)
            {
                result.message = "尚未登录";
                callback?.Invoke(result);
                return;
            }
            WWWForm form = new WWWForm();
            form.AddField("token", loginToken);
            StartCoroutine(Post(serverURL + "/BelraLio/getUserInfo", form, (res) =>
            {
                if (res.code == 0)
                {
                    // Fields of the data object map onto UserInfo by name.
                    UserInfo userInfo = (res.data as JObject).ToObject<UserInfo>();
                    result.success = true;
                    result.userInfo = userInfo;
                }
                // The message is copied whatever the outcome, so on transport failure it becomes
                // RequestResult's default text.
                result.message = res.msg;
                callback?.Invoke(result);
            }));
        }

        /// <summary>
        /// 更新当前昵称
        /// </summary>
        /// <param name="nickname"></param>
        /// <param name="callback"></param>
        public void SaveUserName(string nickname, System.Action<RequestResult> callback)
        {
            if (loginToken == null)
            {
                // Only msg is overridden, so code keeps its default of -9999. The same holds for
                // every token guard below.
                callback?.Invoke(new RequestResult() { msg = "尚未登录" });
                return;
            }
            // The token is appended without escaping, while the nickname is escaped.
            string url = serverURL + "/BelraLio/saveUserName?token=" + loginToken + "&nickname=" + UnityWebRequest.EscapeURL(nickname);
            StartCoroutine(Post(url, new WWWForm(), callback));
        }

        /// <summary>
        /// 保存用户信息
        /// </summary>
        public void SaveUserInfo(UserInfoExtended userInfo, System.Action<RequestResult> callback)
        {
            if (loginToken == null)
            {
                callback?.Invoke(new RequestResult() { msg = "尚未登录" });
                return;
            }
            // This is the only call that sends a JSON body. The field names of UserInfoExtended
            // become the JSON keys, and the token stays in the query string.
            string json = JsonConvert.SerializeObject(userInfo);

            UnityWebRequest request = new UnityWebRequest(serverURL + "/BelraLio/saveUserInfo?token=" + loginToken, "POST");
            byte[] body = System.Text.Encoding.UTF8.GetBytes(json);
            request.uploadHandler = new UploadHandlerRaw(body);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            // Uses SendRequest rather than Post because the request is prebuilt with a raw upload
            // handler and a JSON content type.
            StartCoroutine(SendRequest(request, callback));
        }

        /// <summary>
        /// 上传赛季的单人游戏成绩
        /// </summary>
        public void UploadSeasonSinglePlayerGameRes(string secret, int score, System.Action<RequestResult> callback)
        {
            if (loginToken == null)
            {
                callback?.Invoke(new RequestResult() { msg = "尚未登录" });
                return;
            }
            string url = $"{serverURL}/BelraLio/UploadSeasonSinglePlayerGameRes?token={loginToken}&secret={UnityWebRequest.EscapeURL(secret)}&score={score}";
            StartCoroutine(Post(url, new WWWForm(), callback));
        }

        /// <summary>
        /// 上传赛季的公平PK成绩
        /// </summary>
        /// <param name="roomKey"></param>
        /// <param name="secret"></param>
        public void UploadSeasonPKGameRes(string roomKey, string secret, int p2ID, int gameRes, System.Action<RequestResult> callback)
        {
            if (loginToken == null)
            {
                callback?.Invoke(new RequestResult() { msg = "尚未登录" });
                return;
            }
            string url = serverURL + "/BelraLio/UploadSeasonPKGameRes" +
            "?token=" + loginToken +
            "&roomKey=" + UnityWebRequest.EscapeURL(roomKey) +
            "&secret=" + UnityWebRequest.EscapeURL(secret) +
            $"&p2ID={p2ID}" +
            $"&gameRes={gameRes}";
            StartCoroutine(Post(url, new WWWForm(), callback));
        }

        /// <summary>
        /// 获取当前赛季排行榜
        /// </summary>
        public void GetSeasonRankListByGameType(string secret, int rankArea, string country, string state, string city, System.Action<RequestResult> callback)
        {
            if (loginToken == null)
            {
                callback?.Invoke(new RequestResult() { msg = "尚未登录" });
                return;
            }
            string url = serverURL + "/BelraLio/GetSeasonRankListByGameType" +
            "?token=" + loginToken +
            $"&rankArea={rankArea}" +
            "&secret=" + UnityWebRequest.EscapeURL(secret) +
            "&countryCode=" + UnityWebRequest.EscapeURL(country) +
            "&stateCode=" + UnityWebRequest.EscapeURL(state) +
            "&cityCode=" + UnityWebRequest.EscapeURL(city);
            StartCoroutine(Post(url, new WWWForm(), callback));
        }

        /// <summary>
        /// 获取当前赛季按需求排行榜
        /// </summary>
        public void GetSeasonRankListByCustom(string secret, int rankArea, string country, string state, string city,
        int rankType, int count, System.Action<RequestResult> callback)
        {
            if (loginToken == null)
            {
                callback?.Invoke(new RequestResult() { msg = "尚未登录" });
                return;
            }
            string url = serverURL + "/BelraLio/GetSeasonRankListByCustom" +
            "?token=" + loginToken +
            $"&rankArea={rankArea}" +
            "&secret=" + UnityWebRequest.EscapeURL(secret) +
            "&countryCode=" + UnityWebRequest.EscapeURL(country) +
            "&stateCode=" + UnityWebRequest.EscapeURL(state) +
            "&cityCode=" + UnityWebRequest.EscapeURL(city) +
            $"&rankType={rankType}" +
            $"&count={count}";
            StartCoroutine(Post(url, new WWWForm(), callback));
        }

        /// <summary>
        /// 获取个人游戏排名
        /// </summary>
        /// <param name="secret"></param>
        /// <param name="rankArea"></param>
        /// <param name="country"></param>
        /// <param name="state"></param>
        /// <param name="city"></param>
        /// <param name="rankType"></param>
        /// <param name="count"></param>
        /// <param name="callback"></param>
        public void GetUserRankByGameType(string secret, int rankArea, string country, string state, string city,
            int rankType, int count, System.Action<RequestResult> callback)
        {
            if (loginToken == null)
            {
                callback?.Invoke(new RequestResult() { msg = "尚未登录" });
                return;
            }
            string url = serverURL + "/BelraLio/getUserRankByGameType" +
            "?token=" + loginToken +
            $"&rankArea={rankArea}" +
            "&secret=" + UnityWebRequest.EscapeURL(secret) +
            "&countryCode=" + UnityWebRequest.EscapeURL(country) +
            "&stateCode=" + UnityWebRequest.EscapeURL(state) +
            "&cityCode=" + UnityWebRequest.EscapeURL(city) +
            $"&rankType={rankType}" +
            $"&count={count}";
            StartCoroutine(Post(url, new WWWForm(), callback));
        }

        /// <summary>
        /// 上传自定义任务分数到排行榜
        /// </summary>
        public void UploadCustomLeaderboardScore(string secret, int taskId,
            int difficultType, int modeType, int deviceType,
            int score, System.Action<RequestResult> callback)
        {
            if (loginToken == null)
            {
                callback?.Invoke(new RequestResult() { msg = "尚未登录" });
                return;
            }
            // Negative scores are rejected locally before any request is built. Zero is allowed.
            if (score < 0)
            {
                callback?.Invoke(new RequestResult() { msg = "分数不能小于0" });
                return;
            }
            string url = serverURL + "/BelraLio/UploadCustomLeaderboardScore";
            WWWForm form = new WWWForm();
            form.AddField("token", loginToken);
            form.AddField("secret", secret);
            // These numeric values go through WWWForm's int overload of AddField, so each is sent
            // as its decimal text.
            form.AddField("taskId", taskId);
            form.AddField("difficultType", difficultType);
            form.AddField("modeType", modeType);
            form.AddField("deviceType", deviceType);
            form.AddField("score", score);
            StartCoroutine(Post(url, form, callback));
        }

        /// <summary>
        /// 获取某个自定义任务的排行榜（可分时间段）
        /// </summary>
        public void GetCustomLeaderboard(string secret, int taskId,
            int difficultType, int modeType, int deviceType, int timeType, // 0全部 1本月 2本周
            System.Action<RequestResult> callback)
        {
            if (loginToken == null)
            {
                callback?.Invoke(new RequestResult() { msg = "尚未登录" });
                return;
            }
            string url = serverURL + "/BelraLio/GetCustomLeaderboard";
            WWWForm form = new WWWForm();
            form.AddField("token", loginToken);
            form.AddField("secret", secret);
            form.AddField("taskId", taskId);
            form.AddField("difficultType", difficultType);
            form.AddField("modeType", modeType);
            form.AddField("deviceType", deviceType);
            form.AddField("timeType", timeType);
            StartCoroutine(Post(url, form, callback));
        }

        /// <summary>
        /// For mac "AA:BB" the key becomes "CalibrateDataStorage_AA:BB_1.0.0". Changing the version
        /// segment makes records saved under the old key unreachable.
        /// </summary>
        private string GetCalibrateDataStorageLocalKey(string mac)
        {
            var storageKeyPrefix = "CalibrateDataStorage";
            var versionSegement = "1.0.0";
            var localKey = $"{storageKeyPrefix}_{mac}_{versionSegement}";
            return localKey;
        }
        /// <summary>
        /// A null record is stored or sent as an empty string. Remote saves pass a null callback,
        /// so the server's reply is discarded. If the mode matches neither branch, nothing is
        /// saved.
        /// </summary>
        internal void SaveCalibrateRecord(string mac, string record)
        {
            if (valsaNiaHelper.calibrateDataStorageMode == CalibrateDataStorageMode.Local) // 保存到本地
            {
                PlayerPrefs.SetString(GetCalibrateDataStorageLocalKey(mac), record == null ? "" : record);
            }
            else if (valsaNiaHelper.calibrateDataStorageMode == CalibrateDataStorageMode.Remote) // 保存到远端
            {
                WWWForm form = new WWWForm();
                form.AddField("mac", mac);
                form.AddField("record", record == null ? "" : record);
                StartCoroutine(Post(serverURL + "/BelraLio/saveCalibrateRecord", form, null));
            }
        }

        internal void GetCalibrateRecord(string mac, System.Action<string> callback)
        {
            if (valsaNiaHelper.calibrateDataStorageMode == CalibrateDataStorageMode.Local) // 从本地获取校准数据
            {
                // Falls back to an empty string when no record exists for this mac, so the caller
                // cannot tell a missing record from an empty one.
                callback?.Invoke(PlayerPrefs.GetString(GetCalibrateDataStorageLocalKey(mac), ""));
            }
            else if (valsaNiaHelper.calibrateDataStorageMode == CalibrateDataStorageMode.Remote) // 从远端获取校准数据
            {
                WWWForm form = new WWWForm();
                form.AddField("mac", mac);
                // Expects the record as a string in data.
                StartCoroutine(Post(serverURL + "/BelraLio/getCalibrateRecord", form, (res) =>
                {
                    if (res.code == 0)
                        callback?.Invoke(res.data as string);
                }));
            }
        }

        /// <summary>
        /// Static and shared by every request. The using block disposes the request once the
        /// callback has run. On success the body is deserialized into RequestResult, and any
        /// transport or HTTP failure yields a default RequestResult (code -9999) instead of an
        /// exception path. The callback may be null.
        /// </summary>
        public static IEnumerator Post(string url, WWWForm form, System.Action<RequestResult> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Post(url, form))
            {
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    // Only the HTTP result is checked here. The application-level code field is
                    // left for callers to interpret.
                    callback?.Invoke(JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text));
                }
                else
                {
                    callback?.Invoke(new RequestResult());
                }
            }
        }

        /// <summary>
        /// 通过 Get 获取图片
        /// </summary>
        /// <param name="url"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static IEnumerator LoadSprite(string url, System.Action<Sprite> callback)
        {
            // 加载网络图片数据并转换成Sprite
            using (UnityWebRequest uwr = new UnityWebRequest(url, "GET"))
            {
                uwr.downloadHandler = new DownloadHandlerTexture();
                yield return uwr.SendWebRequest();
                if (uwr.result != UnityWebRequest.Result.Success) yield break;

                Texture2D tex = DownloadHandlerTexture.GetContent(uwr);

                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                callback?.Invoke(sprite);
            }
        }

        /// <summary>
        /// Applies the same success and failure mapping as Post to a request built by the caller.
        /// </summary>
        private IEnumerator SendRequest(UnityWebRequest request, System.Action<RequestResult> callback)
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                callback?.Invoke(JsonConvert.DeserializeObject<RequestResult>(request.downloadHandler.text));
            }
            else
            {
                callback?.Invoke(new RequestResult());
            }
        }
    }

    /// <summary>
    /// The defaults act as the failure value. Newtonsoft populates an already constructed instance,
    /// so a reply that omits code or msg keeps -9999 or the default message, and callers comparing
    /// code to 0 treat it as failure.
    /// </summary>
    public class RequestResult
    {
        public int code = -9999;
        public string msg = "网络出错";
        public object data;
    }

    /// <summary>
    /// Reduced form of a login reply. The token itself is kept inside the network object and never
    /// exposed here.
    /// </summary>
    public class LoginResult
    {
        public bool success;
        public string message;
    }

    public class GetUserInfoResult
    {
        public bool success;
        public string message;
        public UserInfo userInfo;
    }

    /// <summary>
    /// Filled by ToObject from the getUserInfo reply, so field names must match the server's JSON
    /// keys.
    /// </summary>
    [System.Serializable]
    public class UserInfo
    {
        public string nickname;
        public string avatarUrl;
        public int gender;
    }

    /// <summary>
    /// Serialized whole by SaveUserInfo, so renaming a field changes the JSON key the server
    /// receives.
    /// </summary>
    [System.Serializable]
    public class UserInfoExtended
    {
        public string avatarUrl;       // 头像URL
        public string nickname;        // 昵称
        public int gender;             // 性别
        public string birthday;        // 生日
        public string country;         // 国家代码
        public string state;           // 省份代码
        public string city;            // 城市代码
    }
}
