/*
 * Runs a password-recovery screen. In the single-page flow, the user enters an email or phone
 * number (which one is fixed in Start by the server index) and requests a code after a 60-second
 * cooldown and a jigsaw check. They then submit the code and a new password. OnResetPassword
 * checks the inputs locally, has the validate controller verify the code, and uses the returned
 * timestamp and sign to list the usernames on that account. OnResetAccount then resets each
 * username that equals the typed account. A paged flow instead picks a username from a list before
 * resetting. ActivePage and its helpers need InitRetrieveValidate, InitSelectUsername and
 * InitResetPassword to have assigned the page transforms first.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using DG.Tweening;
using VelnoVel;
using VelnoVel.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 找回密码界面
/// </summary>
public class RetrievePasswordView : MonoBehaviour, MenuBackInterface
{
    #region UI组件如下    

    // 第一页验证方式 - 邮箱还是手机号码,请调为一样的尺寸
    [SerializeField] private GameObject emailObj, phoneObj;
    /// <summary>
    /// Warning shown by onDetectPassword while the new-password and confirm fields differ.
    /// </summary>
    [SerializeField] private GameObject tipObj;
    /// <summary>
    /// Back-key hook for the menu back controller: destroys the whole view object and returns true.
    /// OnDestroy then takes the view out of the controller's list.
    /// </summary>
    public bool OnMenuBack()
    {
        Destroy(this.gameObject);
        return true;
    }

    // 第一页 - 验证方式，邮箱还是手机
    private RectTransform _retrieveValidate;

    //验证类型
    private RetrieveValidateType _retrieveValidateType;

    // 第二页 - 确认用户名
    private RectTransform _selectUsername;
    // 记录当前是哪个用户名
    private string _currentUsername;
    // 记录当前用户名的时间戳
    private long _currentUsernameTimestamp;
    // 记录当前用户名的签名
    private string _currentUsernameSign;

    // 第三页 - 重置密码
    private RectTransform _resetPassword;

    /// <summary>
    /// Page-three widgets, filled in by InitResetPassword; GoToResetPassword and the paged submit
    /// handler dereference them.
    /// </summary>
    private Text _page2_text_Username;
    private InputField _page2_input_Password;
    private InputField _page2_input_Password2;
    private Button _page2_btnSubmit;
    /// <summary>
    /// Inputs for the single-page flow. newPwdField and conPwdField get the alphanumeric filter in
    /// InitInputLimit.
    /// </summary>
    [SerializeField] private InputField emailField, phoneField, codeField, newPwdField, conPwdField;
    /// <summary>
    /// Account recorded by OnClick_SendCode before its format check. OnResetPassword rejects a
    /// submit unless the field still holds this exact text, so editing the address after sending
    /// requires another send. The code request itself also uses this value, not the live field.
    /// </summary>
    private string sendCodeAccount;
    /// <summary>
    /// Prefab for the jigsaw popup that must be completed before a code is requested.
    /// </summary>
    [SerializeField] private GameObject _prefabValidateJigsawView;

    #endregion

    /// <summary>
    /// Registers with the back controller, filters the password fields, and picks the verification
    /// type: serverIndex 0 gives phone, any other index gives email. Only the matching input object
    /// stays active.
    /// </summary>
    void Start()
    {
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
        InitInputLimit();
        if (CommonConfig.serverIndex == 0)
        {
            _retrieveValidateType = RetrieveValidateType.Phone;
            phoneObj.SetActive(true);
            emailObj.SetActive(false);
        }
        else
        {
            _retrieveValidateType = RetrieveValidateType.Email;
            phoneObj.SetActive(false);
            emailObj.SetActive(true);
        }
    }


    /// <summary>
    /// Matches the Add in Start. The null-conditional skips both calls when no PersistenHandler
    /// instance exists.
    /// </summary>
    void OnDestroy()
    {
        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
    }

    /// <summary>
    /// Shows exactly one page for 0, 1 or 2 (for example 1 shows the username list). Any other
    /// value hides all three.
    /// </summary>
    void ActivePage(int pageID)
    {
        _retrieveValidate.gameObject.SetActive(pageID == 0);
        _selectUsername.gameObject.SetActive(pageID == 1);
        _resetPassword.gameObject.SetActive(pageID == 2);
    }

    /// <summary>
    /// Wires the paged flow's first page. Both buttons open the validation popup, and the phone
    /// button is visible only when serverIndex is 0.
    /// </summary>
    void InitRetrieveValidate()
    {
        //这个没用了
        _retrieveValidate = transform.Find("RetrieveValidate") as RectTransform;
        var btnByEmail = _retrieveValidate.Find("BtnByEmail").GetComponent<Button>();
        var btnByPhone = _retrieveValidate.Find("BtnByPhone").GetComponent<Button>();

        btnByEmail.onClick.AddListener(() => { OnClick_RetrieveValidateType(RetrieveValidateType.Email); });
        btnByPhone.onClick.AddListener(() => { OnClick_RetrieveValidateType(RetrieveValidateType.Phone); });

        btnByPhone.gameObject.SetActive(CommonConfig.serverIndex == 0);
    }

    /// <summary>
    /// Opens a RelateValidateView for the chosen type and installs its success callback. On success
    /// the popup's buttons are banned, usernames are listed by email or phone, and the popup closes
    /// when the reply arrives. Code 0 moves to the username page, and -1 and -2 show tips. Any
    /// other code closes the popup without a tip.
    /// </summary>
    private void OnClick_RetrieveValidateType(RetrieveValidateType retrieveValidateType)
    {
        _retrieveValidateType = retrieveValidateType;
        var rvv_obj =
            GameObject.Instantiate(SceneResourceManager.Instance.GetPrefab("RelateValidateView"));
        var rvv = rvv_obj.GetComponent<RelateValidateView>();
        CanvasUtils.PlusSortOrder(gameObject, rvv.gameObject, 1);
        if (_retrieveValidateType == RetrieveValidateType.Email)
        {
            rvv.InitForEmail();
        }

        if (_retrieveValidateType == RetrieveValidateType.Phone)
        {
            rvv.InitForPhone();
        }

        // The popup hands back the verified account (the phone number too, despite the parameter
        // name), a timestamp and a sign. The listing request must include these.
        rvv.onValidateSuccess = (String mail__, Int64 timestamp, String sign) =>
        {
            rvv.BanButtons(); //这个忘了，防止邮箱重复点击，
            if (_retrieveValidateType == RetrieveValidateType.Email)
            {
                var user_email = mail__;
                var send_timestamp = timestamp;
                var send_sign = sign;
                // 邮箱验证成功后,使用邮箱取回用户名回调
                void ListUsernames(RequestResult res)
                {
                    // Closing comes before the branch, so the popup closes for every result code,
                    // including ones that show no tip.
                    rvv.CloseView(); //我忘了important--关闭
                    // 读取用户名成功
                    if (res.code == 0)
                    {
                        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-pass0"));
                        GoToSelectUsername(res.data as JArray);
                    }
                    // 用户不存在
                    else if (res.code == -1)
                    {
                        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip0"));
                    }
                    // 邮箱时间戳超时
                    else if (res.code == -2)
                    {
                        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip1"));
                    }
                }

                // The coroutine runs on this MonoBehaviour, so destroying the view stops any
                // request still in flight.
                StartCoroutine(Singleton<LoginController>.Instance.ListUsernamesByEmail(user_email, send_timestamp,
                    send_sign, ListUsernames));
            }

            if (_retrieveValidateType == RetrieveValidateType.Phone)
            {
                var user_email = mail__;
                var send_timestamp = timestamp;
                var send_sign = sign;
                // 手机验证成功后,使用手机取回用户名回调
                void ListUsernames(RequestResult res)
                {
                    rvv.CloseView(); //我忘了important--关闭
                    // 读取用户名成功
                    if (res.code == 0)
                    {
                        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-pass0"));
                        GoToSelectUsername(res.data as JArray);
                    }
                    // 用户不存在
                    else if (res.code == -1)
                    {
                        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip0"));
                    }
                    // 手机时间戳超时
                    else if (res.code == -2)
                    {
                        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip2"));
                    }
                }

                // user_email holds the phone number here; it is passed to the phone listing call
                // as-is.
                StartCoroutine(
                    Singleton<LoginController>.Instance.ListUsernamesByPhone(user_email, send_timestamp, send_sign,
                        ListUsernames));
            }
        };
    }

    /// <summary>
    /// Only caches the page; the list contents are built later by GoToSelectUsername.
    /// </summary>
    void InitSelectUsername()
    {
        _selectUsername = transform.Find("SelectUsername") as RectTransform;
    }

    // 跳转到第二页
    void GoToSelectUsername(JArray jArray)
    {
        // 跳转界面
        ActivePage(1);

        // 重建用户列表
        Transform content = _selectUsername.Find("Scroll View/Viewport/Content");


        // 创建模板用的 Username
        var templateUserNameObj = content.Find("Username").gameObject;
        // The template row stays hidden and serves only as the clone source. Each clone is
        // activated individually below.
        templateUserNameObj.SetActive(false);

        foreach (var item in jArray)
        {
            // Each array entry is read for username, timestamp and sign. The sign and timestamp
            // are what the server later requires to reset that username.
            string username = item.Value<string>("username");
            long timestamp = item.Value<long>("timestamp");
            string sign = item.Value<string>("sign");

            var usernameObj = GameObject.Instantiate(templateUserNameObj, content);
            usernameObj.GetComponentInChildren<Text>().text = username;
            // The lambda captures this iteration's locals, so each row's button records its own
            // entry's username, timestamp and sign before opening page three.
            usernameObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                // 记录当前选中的用户是哪个
                _currentUsername = username;
                _currentUsernameTimestamp = timestamp;
                _currentUsernameSign = sign;
                // 跳转到第三页重置密码
                GoToResetPassword();
            });

            usernameObj.SetActive(true);
        }
    }

    /// <summary>
    /// Caches the reset page widgets and attaches the character filter and the submit handler. This
    /// must run before GoToResetPassword, which writes to these fields.
    /// </summary>
    void InitResetPassword()
    {
        _resetPassword = transform.Find("ResetPassword") as RectTransform;

        var layoutTransform = _resetPassword.Find("Layout");
        _page2_text_Username = layoutTransform.Find("Username").GetComponentInChildren<Text>();
        _page2_input_Password = layoutTransform.Find("Password").GetComponentInChildren<InputField>();
        _page2_input_Password2 = layoutTransform.Find("Password2").GetComponentInChildren<InputField>();
        _page2_btnSubmit = layoutTransform.Find("BtnSubmit").GetComponent<Button>();


        // 输入框限制字符
        var pwdInputFields = new[] { _page2_input_Password, _page2_input_Password2 };
        foreach (var input in pwdInputFields)
        {
            // Removes every occurrence of the first non-alphanumeric character found. Assigning
            // input.text raises onValueChanged again, so the rest are stripped in turn. For
            // example "ab#c$" becomes "abc$" and then "abc".
            input.onValueChanged.AddListener((text =>
            {
                var match = new Regex("[^A-Za-z0-9]").Match(text);
                if (match.Success)
                {
                    input.text = text.Replace(match.Value, "");
                }
            }));
        }

        // Checks run in this order: length of at least 6, then the two entries match, then the
        // throttler. Only then is the reset sent with the selected username's sign and timestamp.
        _page2_btnSubmit.onClick.AddListener(() =>
        {
            if (_page2_input_Password.text.Length < 6)
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("密码长度至少6位"));
            }
            else if (_page2_input_Password.text != _page2_input_Password2.text)
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("两次输入的密码不一致"));
            }
            else
            {
                // 检测操作时间，不够时间不给修改
                if (!_throttlerBtnSubmit.CanPass())
                {
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("操作过于频繁"));
                    return;
                }

                // On code 0, submit is locked so the request cannot repeat, and the view destroys
                // itself after one second. On any failure the button stays usable for another try.
                void ResetPassword(RequestResult res)
                {
                    // 重置密码成功
                    if (res.code == 0)
                    {
                        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip3"));

                        // 锁上提交按钮
                        _page2_btnSubmit.interactable = false;
                        // 把界面变成用户输入界面
                        StartCoroutine(DelayDestroy());
                    }
                    else
                    {
                        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip4"));
                    }
                }

                // Uses the sign, timestamp and username recorded when a row was clicked on page
                // two.
                StartCoroutine(Singleton<LoginController>.Instance.ResetPassword(_currentUsernameSign,
                    _currentUsernameTimestamp, _currentUsername,
                    _page2_input_Password.text, ResetPassword));
            }
        });
    }

    // 跳转到第三页
    private void GoToResetPassword()
    {
        // 跳转界面
        ActivePage(2);
        // Shows the chosen username and clears both password fields, so nothing typed for a
        // previously chosen username carries over.
        _page2_text_Username.text = _currentUsername;
        _page2_input_Password.text = "";
        _page2_input_Password2.text = "";
    }

    /// <summary>
    /// Waits one second before destroying the view, so the success tip is visible first.
    /// </summary>
    IEnumerator DelayDestroy()
    {
        yield return new WaitForSeconds(1.0f);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Static, so the send cooldown is shared by every instance. Closing and reopening the view
    /// does not reset the 60-second wait. The starting value 0 lets the first send through.
    /// </summary>
    private static long _throttlerBtnSend_phone_reset;

    /// <summary>
    /// Instance-style accessor over the static stamp; OnClick_SendCode reads it and
    /// RequestSendValidateCode writes it.
    /// </summary>
    private long _throttlerBtnSend_reset
    {
        get { return _throttlerBtnSend_phone_reset; }
        set { _throttlerBtnSend_phone_reset = value; }
    }

    /// <summary>
    /// Gives the single-page password fields the same strip-non-alphanumeric filter used on page
    /// three.
    /// </summary>
    void InitInputLimit()
    {
        foreach (var input in new[] { newPwdField, conPwdField })
        {
            input.onValueChanged.AddListener((text =>
            {
                var match = new Regex("[^A-Za-z0-9]").Match(text);
                if (match.Success)
                {
                    input.text = text.Replace(match.Value, "");
                }
            }));
        }
    }

    public void OnClickBack()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Local checks run in order: account format, account equals the one a code was sent to, code
    /// is exactly 6 characters, password at least 6, confirmation matches, throttler. Any failure
    /// shows a tip and stops. Otherwise the code is verified remotely, and the verified account's
    /// timestamp and sign are used to list usernames.
    /// </summary>
    public void OnResetPassword()
    {
        string tx__ = "";
        var code = codeField.text;
        if (_retrieveValidateType == RetrieveValidateType.Email)
        {
            tx__ = emailField.text;
            if (!ValidateHelper.IsEmail(tx__))
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-a0"));
                return;
            }
        }
        else if (_retrieveValidateType == RetrieveValidateType.Phone)
        {
            tx__ = phoneField.text;
            if (!ValidateHelper.IsMobilePhone(tx__))
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-a1"));
                return;
            }
        }

        // sendCodeAccount is null until a code is requested, so submitting before any send always
        // fails here.
        if (sendCodeAccount != tx__)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-a11"));
            return;
        }

        // Only the length is checked locally; the server decides whether the code is correct.
        if (code.Length != 6)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-a3"));
            return;
        }


        // Because of the input filter, passing this means at least six letters or digits.
        if (newPwdField.text.Length < 6)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("密码长度至少6位"));
            return;
        }

        if (conPwdField.text != newPwdField.text)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("两次输入的密码不一致"));
            return;
        }
        // 检测操作时间，不够时间不给修改
        if (!_throttlerBtnSubmit.CanPass())
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("操作过于频繁"));
            return;
        }

        if (_retrieveValidateType == RetrieveValidateType.Email)
        {
            // The verify callback uses the email echoed back by the server, not the typed text,
            // for the username lookup.
            StartCoroutine(Singleton<EmailValidateController>.Instance.ValidateEmail(tx__, code,
                (res) =>
                {
                    if (res.code == 0)
                    {
                        JObject data = res.data as JObject;
                        string email = data.Value<string>("email");
                        Int64 timestamp = data.Value<Int64>("timestamp");
                        string sign = data.Value<string>("sign");

                        Debug.Log($"邮箱验证成功 {email} {timestamp}");

                        // 先查询提交的邮箱，是否有用户名注册其中
                        var _email = email;
                        // Code 0 passes the list to OnResetAccount. -1 means no user on the email
                        // and -2 an expired timestamp. Other codes show nothing.
                        void ListUsernames(RequestResult a)
                        {
                            // 读取用户名成功
                            if (a.code == 0)
                            {
                                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-pass0"));

                                // 重置用户名密码在第二步
                                OnResetAccount(a.data as JArray, _email);
                            }
                            // 用户不存在
                            else if (a.code == -1)
                            {
                                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip0"));
                            }
                            // 邮箱时间戳超时
                            else if (a.code == -2)
                            {
                                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip1"));
                            }
                        }

                        StartCoroutine(Singleton<LoginController>.Instance.ListUsernamesByEmail(_email, timestamp, sign,
                            ListUsernames));
                    }
                    else
                    {
                        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-c0"));
                    }
                }
            ));
        }

        // The enum has two values and the branches test different ones, so at most one request is
        // started per submit.
        if (_retrieveValidateType == RetrieveValidateType.Phone)
        {
            StartCoroutine(Singleton<PhoneValidateController>.Instance.ValidatePhone(tx__, code,
                (res) =>
                {
                    if (res.code == 0)
                    {
                        JObject data = res.data as JObject;
                        string phone = data.Value<string>("phone");
                        Int64 timestamp = data.Value<Int64>("timestamp");
                        string sign = data.Value<string>("sign");

                        Debug.Log($"手机验证成功 {phone} {timestamp}");
                        // The same value is passed to the listing call (as phone) and to
                        // OnResetAccount (as _phone).
                        var _phone = phone;
                        void ListUsernames(RequestResult a)
                        {
                            // 读取用户名成功
                            if (a.code == 0)
                            {
                                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-pass0"));
                                OnResetAccount(a.data as JArray, _phone);
                            }
                            // 用户不存在
                            else if (a.code == -1)
                            {
                                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip0"));
                            }
                            // 手机时间戳超时
                            else if (a.code == -2)
                            {
                                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip2"));
                            }
                        }
                        // 先查询提交的手机号，是否有用户名注册其中
                        StartCoroutine(Singleton<LoginController>.Instance.ListUsernamesByPhone(phone, timestamp, sign,
                            ListUsernames));
                    }
                    else
                    {
                        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-c1"));
                    }
                }
            ));
        }
    }

    // 获得所有用户名后
    void OnResetAccount(JArray jArray, string account)
    {
        // Remains false unless some listed username equals the typed account. That decides whether
        // the no-match tip appears at the end.
        bool match = false;
        foreach (var item in jArray)
        {
            string username = item.Value<string>("username");
            long timestamp = item.Value<long>("timestamp");
            string sign = item.Value<string>("sign");

            UnityEngine.Debug.Log("server:" + username + $" = account:" + account);
            if (account.ToLower() == username.ToLower())
            {
                match = true;
                UnityEngine.Debug.Log("server.ToLower():" + username.ToLower() + " = account.ToLower():" +
                                      account.ToLower());
                // 记录当前选中的用户是哪个
                _currentUsername = username;
                _currentUsernameTimestamp = timestamp;
                _currentUsernameSign = sign;
                // Sends the new password with the matching entry's sign and timestamp. Success
                // schedules the one-second self-destroy, and failure shows tip4 and leaves the
                // view open.
                StartCoroutine(Singleton<LoginController>.Instance.ResetPassword(_currentUsernameSign,
                    _currentUsernameTimestamp, _currentUsername,
                    newPwdField.text, (res) =>
                    {
                        // 重置密码成功
                        if (res.code == 0)
                        {
                            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip3"));

                            // 把界面变成用户输入界面
                            StartCoroutine(DelayDestroy());
                        }
                        else
                        {
                            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip4"));
                        }
                    }));
            }
        }

        // Shown when the listing returned usernames but none equals the account typed, or when the
        // list is empty.
        if (!match)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RetrievePasswordView-tip5"));
        }
    }

    /// <summary>
    /// Toggles the mismatch warning; two empty fields count as equal and hide it.
    /// </summary>
    public void onDetectPassword()
    {
        tipObj.SetActive(newPwdField.text != conPwdField.text);
    }

    /// <summary>
    /// Records the account, checks its format, then applies the 60-second cooldown. For example,
    /// with the last send at T and now at T+45000 ms, diff is 45000 and the tip shows 15 seconds.
    /// Only after the cooldown passes does the jigsaw popup open, and completing it triggers the
    /// actual request.
    /// </summary>
    public void OnClick_SendCode()
    {
        if (_retrieveValidateType == RetrieveValidateType.Email)
        {
            var email = emailField.text;
            sendCodeAccount = email;
            if (!ValidateHelper.IsEmail(email))
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-a0"));
                return;
            }
        }
        else if (_retrieveValidateType == RetrieveValidateType.Phone)
        {
            var phone = phoneField.text;
            sendCodeAccount = phone;
            if (!ValidateHelper.IsMobilePhone(phone))
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-a1"));
                return;
            }
        }


        // Timestamps are treated as milliseconds, matching the 60 * 1000 limit and the division by
        // 1000 below.
        var diff = TimeUtils.GetTimestamp() - _throttlerBtnSend_reset;
        var limit = 60 * 1000;
        if (diff < limit)
        {
            // Integer division truncates, so a diff of 59500 gives 500 / 1000 = 0. The next line
            // raises that to 1, so the tip never shows 0 seconds.
            var tips = (limit - diff) / 1000;
            if (tips <= 0)
            {
                tips = 1;
            }

            PopupMgr.ins.ShowTip(String.Format(TextAutoLanguage2.GetTextByKey("RelateValidateView-a2"), tips));
            return;
        }

        // 弹出滑动验证小块
        var validateView = GameObject.Instantiate(_prefabValidateJigsawView).GetComponent<ValidateJigsawView>();
        // The cooldown stamp is written only when this callback runs, so opening the jigsaw popup
        // alone does not start the 60-second wait.
        validateView.onComplete = RequestSendValidateCode;
        validateView.SetTextLabel(TextAutoLanguage2.GetTextByKey("ValidateJigsawView_label"));
        validateView.SetTextTip(TextAutoLanguage2.GetTextByKey("ValidateJigsawView_tip"));
        validateView.SetTextOK(TextAutoLanguage2.GetTextByKey("ValidateJigsawView_ok"));
    }

    /// <summary>
    /// Sets the cooldown stamp before the request, so a send that fails still blocks another for 60
    /// seconds.
    /// </summary>
    private void RequestSendValidateCode()
    {
        _throttlerBtnSend_reset = TimeUtils.GetTimestamp();
        if (_retrieveValidateType == RetrieveValidateType.Email)
        {
            // Sends to sendCodeAccount as captured at click time, even if the field has been
            // edited since.
            StartCoroutine(Singleton<EmailValidateController>.Instance.SendEmailValidateCode(sendCodeAccount,
                (res) =>
                {
                    if (res.code == 0)
                    {
                        PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("RelateValidateView-b0"));
                    }
                    else
                    {
                        PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("RelateValidateView-b1"));
                    }
                }));
        }

        if (_retrieveValidateType == RetrieveValidateType.Phone)
        {
            StartCoroutine(Singleton<PhoneValidateController>.Instance.SendPhoneValidateCode(sendCodeAccount,
                (res) =>
                {
                    if (res.code == 0)
                    {
                        PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("RelateValidateView-b2"));
                    }
                    else
                    {
                        PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("RelateValidateView-b3"));
                    }
                }));
        }
    }

    /// <summary>
    /// Throttler built with 2 * 1000. The single instance is consulted by both the paged submit and
    /// OnResetPassword.
    /// </summary>
    Throttler _throttlerBtnSubmit = new Throttler((long)(2 * 1000));

    /// <summary>
    /// Selects which input, validator and controller calls every branch above uses.
    /// </summary>
    private enum RetrieveValidateType
    {
        Email,
        Phone,
    }
}
