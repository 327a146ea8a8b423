/*
 * Runs a two-page sign-up screen. Page one takes an email or phone account, chosen once in Start
 * from CommonConfig.serverIndex. A code is sent to that account only after a jigsaw check, with a
 * 60-second cooldown kept in a static timestamp. Page one also takes the passwords, an image
 * captcha and agreement consent. OnClick_BtnSubmit has the server check the code and records the
 * confirmed email or phone, then RegisterNext re-checks all inputs and calls Register or
 * Register2. On success, page two (nickname, gender, birthday, GPS location) is shown, and
 * RegisterSave sends CompleteUserInfo with the same account and password before returning to the
 * login view.
 */
using System;
using System.Text.RegularExpressions;
using VelnoVel;
using VelnoVel.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

// 注册
public class RegisterView : MonoBehaviour
{
    /// <summary>
    /// registerContainer and improveContainer are the two pages. registerInUser, registerInPhone
    /// and registerInCaptcha keep their input at "GameObject/InputField" and are read with
    /// GetGameObjectInputField. The password, email, nickname, birthday and location rows keep it
    /// at a direct "InputField" child and are read with GetInputField.
    /// </summary>
    [SerializeField]
    GameObject
        registerContainer,
        improveContainer,
        registerInUser,
        registerInPWD1,
        registerInPWD2,
        registerInEmail,
        registerInPhone,
        registerInCaptcha,
        registerInNickname,
        registerInGender,
        registerInBirthday,
        registerInLocation,
        btnNext,
        btnSave,
        lineTip,
        agreenment,
        passwordTip;

    /// <summary>
    /// Update turns this off while the resend countdown runs and back on once it ends.
    /// </summary>
    [SerializeField]
    private Button SendBtn; // 发送验证码按钮
    /// <summary>
    /// Holds either the remaining seconds, such as "42 S", or the localized send label.
    /// </summary>
    [SerializeField]
    private Text SendBtnText; // 查看是否可以发送验证码
    /// <summary>
    /// The account input inside registerInUser; its text is the email or phone number that gets a
    /// code, is verified and is registered.
    /// </summary>
    private InputField _inputRelateAccount;
    /// <summary>
    /// Set from the account field on each send click, before the format check, and compared with
    /// the field again in RegisterNext.
    /// </summary>
    private string sendCodeAccount;

    // 验证码
    private InputField _inputValidateCode;

    /// <summary>
    /// Decides how the account field is set up, checked and verified; Start sets it once, from the
    /// server index.
    /// </summary>
    public enum LoginValidateType
    {
        Email,
        Phone,
    }

    private LoginValidateType _LoginValidateType;

    [SerializeField]
    private GameObject _prefabValidateJigsawView; // 验证匹配
    /// <summary>
    /// Static, so the last send time is shared by every RegisterView and outlives re-enabling the
    /// view. It is compared against 60 * 1000, so it is read as milliseconds.
    /// </summary>
    private static long _throttlerBtnSend_phone_reg;
    public int captcha_Register = -222222222;
    public string captcha_Register_str = "";

    private long _throttlerBtnSend_reg
    {
        get { return _throttlerBtnSend_phone_reg; }
        set { _throttlerBtnSend_phone_reg = value; }
    }

    #region 以前 简单密码模式的关系账号

    /// <summary>
    /// Filled when the server confirms a code (RequestSubmit) or when the bind-email popup
    /// succeeds. RegisterNext treats both being empty as "still needs verification" and passes both
    /// to Register2.
    /// </summary>
    private string _bindingEmail = "";
    private string _bindingPhone = "";

    #endregion

    /// <summary>
    /// Limits how often OnClick_BtnSubmit can reach RequestSubmit.
    /// </summary>
    private Throttler _throttlerBtnSubmit = new Throttler(3000);

    /// <summary>
    /// Account and password saved by RegisterNext, then reused by RegisterSave for CompleteUserInfo
    /// after the page switch.
    /// </summary>
    string usrRecord = "";
    string pwdRecord = "";

    /// <summary>
    /// On the first activation OnEnable runs before Start. At that point InitPage(false) only shows
    /// page one and requests a captcha, so it does not need the input fields Start has not yet
    /// looked up.
    /// </summary>
    private void OnEnable()
    {
        InitPage();
        // AgreementPopup must be a sibling of this view. If the user declines, the handler removes
        // itself, so it fires once, and the login view is shown.
        AgreementPopup agreementPopup = transform.parent.Find("AgreementPopup").GetComponent<AgreementPopup>();
        agreementPopup.onDisagree = () =>
        {
            agreementPopup.onDisagree = null;
            //关闭注册
            //前往登录
            FindObjectOfType<LoginMgr>().showLoginView();
        };
        agreementPopup.gameObject.SetActive(true);
    }

    private void Start()
    {
        // The account and code fields must be looked up before SetLoginValidateType, which writes
        // their content type, limits and placeholders.
        InitInputLimit();

        // 获取验证账户输入框
        _inputRelateAccount = GetGameObjectInputField(registerInUser);
        _inputValidateCode = GetGameObjectInputField(registerInPhone);

        // 设置个销售渠道的验证方式
        if (CommonConfig.serverIndex == 0)
        {
            SetLoginValidateType(LoginValidateType.Phone);
        }
        else
        {
            SetLoginValidateType(LoginValidateType.Email);
        }

        
        // 发送按钮
        SendBtnText.text =  TextAutoLanguage2.GetTextByKey("common_send");
    }

    private void InitInputLimit()
    {
        // Allows only ASCII letters and digits in both password fields. For example, typing "ab#c"
        // matches "#", and every "#" is removed to give "abc". Assigning text raises
        // onValueChanged again, so any other disallowed character is removed on the next pass, and
        // the loop stops once no match is found.
        foreach (var inputNode in new[]
                 {
                     registerInPWD1,
                     registerInPWD2,
                 })
        {
            InputField input = GetInputField(inputNode);
            input.onValueChanged.AddListener(text =>
            {
                Match match = new Regex(@"[^A-Za-z0-9]").Match(text);
                if (match.Success)
                {
                    input.text = text.Replace(match.Value, "");
                }
            });
        }
    }

    /// <summary>
    /// false shows page one (account, Next button, agreement) and refreshes the captcha; true shows
    /// page two (profile, Save button) and starts a GPS lookup.
    /// </summary>
    private void InitPage(bool isNext = false)
    {
        registerContainer.SetActive(!isNext);
        btnNext.SetActive(!isNext);
        agreenment.SetActive(!isNext);
        improveContainer.SetActive(isNext);
        btnSave.SetActive(isNext);

        if (isNext)
        {
            GetLocation();
        }
        else
        {
            ChnageCaptcha();
        }
    }

    /// <summary>
    /// Used for rows whose InputField is a direct child.
    /// </summary>
    InputField GetInputField(GameObject inputNode)
    {
        return inputNode.transform.Find("InputField").GetComponent<InputField>();
    }

    /// <summary>
    /// Used for rows whose InputField sits under an intermediate "GameObject" node.
    /// </summary>
    InputField GetGameObjectInputField(GameObject inputNode)
    {
        return inputNode.transform.Find("GameObject/InputField").GetComponent<InputField>();
    }


    // 验证码
    public void ChnageCaptcha()
    {
        // Loads a new captcha image into CodeImage. The callback stores the code as a string, and
        // RegisterNext compares it for an exact match with the captcha input, so an empty string
        // stands until the callback arrives.
        StartCoroutine(
            Singleton<CaptchaController>.Instance.GetCaptcha(registerInCaptcha.transform
                .Find("GameObject/Mask/CodeImage")
                .GetComponent<Image>(),
                (code) => { captcha_Register_str = code + ""; }));
    }

    #region  验证器界面

    // 设置绑定新邮箱
    public void OnClick_BindEmail()
    {
        // The sort order is raised above this view's canvas so the popup draws on top.
        RelateValidateView viewEmail = Instantiate(SceneResourceManager.Instance.GetPrefab("RelateValidateView"))
            .GetComponent<RelateValidateView>();
        CanvasUtils.PlusSortOrder(gameObject.GetComponentInParent<Canvas>().gameObject, viewEmail.gameObject);

        viewEmail.InitForEmail2();
        // The first callback argument is the confirmed email. It is written to both the email
        // field and _bindingEmail, so RegisterNext counts the account as bound.
        viewEmail.onValidateSuccess = (a, b, c) =>
        {
            PopupMgr.ins.ShowTip( TextAutoLanguage2.GetTextByKey("RelateValidateView-pass1"));
            viewEmail.CloseView();
            GetInputField(registerInEmail).text = _bindingEmail = a;
        };
    }


    // 设置绑定类型
    public void SetLoginValidateType(LoginValidateType _loginValidateType)
    {
        // Email mode sets an email content type with a 32-character limit; phone mode sets integer
        // input with an 11-character limit. Both modes use the same code-row label, placeholder
        // and send text, and both shrink placeholder fonts to 24 in Japanese.
        _LoginValidateType = _loginValidateType;
        // 根据类型处理
        LanguageEnum nowlanguage = TextAutoLanguage2.GetLanguage();
        if (_LoginValidateType == LoginValidateType.Email)
        {
            _inputRelateAccount.contentType = InputField.ContentType.EmailAddress;
            _inputRelateAccount.characterLimit = 32;

            // 邮箱账号
            registerInUser.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text =  TextAutoLanguage2.GetTextByKey("register_email2");
            
            Text _inputRelateAccountPlaceText = _inputRelateAccount.transform.Find("Placeholder").GetComponent<Text>();
            _inputRelateAccountPlaceText.text =  TextAutoLanguage2.GetTextByKey("RelateValidateView-email1");

            // 验证码
            registerInPhone.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text =  TextAutoLanguage2.GetTextByKey("RelateValidateView-email001");
            // 获取验证码
            Text _inputValidateCodePlaceText = _inputValidateCode.transform.Find("Placeholder").GetComponent<Text>();
            _inputValidateCodePlaceText.text =  TextAutoLanguage2.GetTextByKey("RelateValidateView-email201");
            
            // 发送按钮
            registerInPhone.transform.Find("GameObject/Send/Text").GetComponent<UnityEngine.UI.Text>().text =  TextAutoLanguage2.GetTextByKey("common_send");

            if (nowlanguage == LanguageEnum.Japan)
            {
                _inputValidateCodePlaceText.fontSize = 24;
                _inputRelateAccountPlaceText.fontSize = 24;
            }
        }
        else if (_LoginValidateType == LoginValidateType.Phone)
        {
            _inputRelateAccount.contentType = InputField.ContentType.IntegerNumber;
            _inputRelateAccount.characterLimit = 11;
            // 手机账号
            registerInUser.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text =  TextAutoLanguage2.GetTextByKey("register_phone2");

            Text _inputRelateAccountPlaceText = _inputRelateAccount.transform.Find("Placeholder").GetComponent<Text>();
            _inputRelateAccountPlaceText.text =  TextAutoLanguage2.GetTextByKey("RelateValidateView-phone1");

            // 验证码
            registerInPhone.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text =  TextAutoLanguage2.GetTextByKey("RelateValidateView-email001");
            // 获取验证码
            Text _inputValidateCodePlaceText = _inputValidateCode.transform.Find("Placeholder").GetComponent<Text>();
            _inputValidateCodePlaceText.text =  TextAutoLanguage2.GetTextByKey("RelateValidateView-email201"); 
            
            // 发送按钮
            registerInPhone.transform.Find("GameObject/Send/Text").GetComponent<UnityEngine.UI.Text>().text =  TextAutoLanguage2.GetTextByKey("common_send");

            if (nowlanguage == LanguageEnum.Japan)
            {
                _inputValidateCodePlaceText.fontSize = 24;
                _inputRelateAccountPlaceText.fontSize = 24;
            }
            
        }
    }


    #endregion 发送验证器操作

    #region  +发送验证操作

    // 发送验证码
    public void OnClick_SendCode()
    {
        // A failed format check shows a tip and returns before the cooldown or jigsaw.
        // sendCodeAccount is still updated, because it is assigned before the check.
        switch (_LoginValidateType)
        {
            case LoginValidateType.Email:
            {
                string emailStr = _inputRelateAccount.text;
                sendCodeAccount = emailStr;
                if (!ValidateHelper.IsEmail(emailStr))
                {
                    PopupMgr.ins.ShowTip( TextAutoLanguage2.GetTextByKey("RelateValidateView-a0"));
                    return;
                }

                break;
            }
            case LoginValidateType.Phone:
            {
                string phoneStr = _inputRelateAccount.text;
                sendCodeAccount = phoneStr;
                if (!ValidateHelper.IsMobilePhone(phoneStr))
                {
                    PopupMgr.ins.ShowTip( TextAutoLanguage2.GetTextByKey("RelateValidateView-a1"));
                    return;
                }

                break;
            }
        }

        // 验证码发送冷却
        long spanT = TimeUtils.GetTimestamp() - _throttlerBtnSend_reg;
        const long spanT_valid = 60 * 1000; // 60秒
        if (spanT < spanT_valid)
        {
            // 冷却时间没过
            long sspan = (spanT_valid - spanT) / 1000;
            if (sspan <= 0)
            {
                sspan = 1;
            }

            PopupMgr.ins.ShowTip(string.Format( TextAutoLanguage2.GetTextByKey("RelateValidateView-a2")
                , sspan));
            return;
        }

        // The cooldown is only checked here. The timestamp is set later, in
        // RequestSendValidateCode, once the jigsaw is completed, so closing the jigsaw does not
        // start a cooldown.
        ValidateJigsawView viewValidate = Instantiate(_prefabValidateJigsawView).GetComponent<ValidateJigsawView>();
        viewValidate.onComplete = RequestSendValidateCode;
        viewValidate.SetTextLabel( TextAutoLanguage2.GetTextByKey("ValidateJigsawView_label"));
        viewValidate.SetTextTip( TextAutoLanguage2.GetTextByKey("ValidateJigsawView_tip"));
        viewValidate.SetTextOK( TextAutoLanguage2.GetTextByKey("ValidateJigsawView_ok"));
    }

    // 发送验证倒计时
    private bool bSend = false;

    /// <summary>
    /// While bSend is set, the button stays off and shows the remaining whole seconds, e.g. 15,200
    /// ms elapsed gives (60,000 − 15,200) / 1000 = 44 → "44 S". At 0 it clears bSend and restores
    /// the label, and the next frame turns the button back on. bSend belongs to each instance, so a
    /// new view starts with the button enabled even during a cooldown; OnClick_SendCode still
    /// enforces the wait through the static timestamp.
    /// </summary>
    void Update()
    {
        // 60S      获取验证码
        // 000 s    获取验证码
        if (bSend == true)
        {
            if (SendBtn.IsInteractable())
                SendBtn.interactable = false;
            long spanT = TimeUtils.GetTimestamp() - _throttlerBtnSend_reg;
            long sspan = ((60 * 1000) - spanT) / 1000;
            if (sspan <= 0)
            {
                sspan = 00;
            }

            SendBtnText.text = sspan + " S";
            if (sspan == 0)
            {
                bSend = false;
                SendBtnText.text =  TextAutoLanguage2.GetTextByKey("common_send");
                return;
            }
        }
        else
        {
            if (!SendBtn.IsInteractable())
                SendBtn.interactable = true;
        }
    }

    private void RequestSendValidateCode()
    {
        // The cooldown and countdown begin before the request is sent, so they apply whether or
        // not the server reports success.
        _throttlerBtnSend_reg = TimeUtils.GetTimestamp();
        bSend = true;
        // The code goes to whatever the account field holds now, which is the text
        // OnClick_SendCode checked unless it was edited while the jigsaw was open.
        switch (_LoginValidateType)
        {
            case LoginValidateType.Email:
            {
                string email = _inputRelateAccount.text;
                StartCoroutine(Singleton<EmailValidateController>.Instance.SendEmailValidateCode(email,
                    (res) =>
                {
                    // A code of 0 means the send succeeded; either way the only result is a tip at
                    // the top of the screen.
                    if (res.code == 0)
                    {
                        PopupMgr.ins.ShowTipTop( TextAutoLanguage2.GetTextByKey("RelateValidateView-b0"));
                    }
                    else
                    {
                        PopupMgr.ins.ShowTipTop( TextAutoLanguage2.GetTextByKey("RelateValidateView-b1"));
                    }
                }));
                break;
            }
            case LoginValidateType.Phone:
            {
                string phoneNum = _inputRelateAccount.text;
                StartCoroutine(Singleton<PhoneValidateController>.Instance.SendPhoneValidateCode(phoneNum,
                    (res) =>
                {
                    if (res.code == 0)
                    {
                        PopupMgr.ins.ShowTipTop( TextAutoLanguage2.GetTextByKey("RelateValidateView-b2"));
                    }
                    else
                    {
                        PopupMgr.ins.ShowTipTop( TextAutoLanguage2.GetTextByKey("RelateValidateView-b3"));
                    }
                }));
                break;
            }
        }
    }

    /// <summary>
    /// Called by the submit button and by RegisterNext. It checks the account format, then the code
    /// length, then the 3000 throttle, and only then asks the server to verify.
    /// </summary>
    public void OnClick_BtnSubmit()
    {
        // 输入验证
        switch (_LoginValidateType)
        {
            case LoginValidateType.Email:
            {
                if (!ValidateHelper.IsEmail(_inputRelateAccount.text))
                {
                    PopupMgr.ins.ShowTip( TextAutoLanguage2.GetTextByKey("RelateValidateView-a0"));
                    return;
                }

                break;
            }
            case LoginValidateType.Phone:
            {
                if (!ValidateHelper.IsMobilePhone(_inputRelateAccount.text))
                {
                    PopupMgr.ins.ShowTip( TextAutoLanguage2.GetTextByKey("RelateValidateView-a1"));
                    return;
                }

                break;
            }
        }

        // Only the length is checked here; the server decides whether the code is correct.
        if (_inputValidateCode.text.Length != 6)
        {
            PopupMgr.ins.ShowTip( TextAutoLanguage2.GetTextByKey("RelateValidateView-a3"));
            return;
        }

        if (!_throttlerBtnSubmit.CanPass())
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("操作过于频繁"));
            return;
        }

        RequestSubmit();
    }

    private void RequestSubmit()
    {
        // On code 0, the email or phone is read from the response data, not from the input, and
        // stored as the binding, and then RegisterNext continues. Any other code shows a
        // verification-failed tip and registration stops.
        switch (_LoginValidateType)
        {
            case LoginValidateType.Email:
            {
                string email = _inputRelateAccount.text;
                string validateCode = _inputValidateCode.text;
                StartCoroutine(Singleton<EmailValidateController>.Instance.ValidateEmail(email, validateCode,
                    (res) =>
                {
                    if (res.code == 0)
                    {
                        var data = res.data as JObject;
                        string email2 = data.Value<string>("email");
                        long timestamp = data.Value<long>("timestamp");
                        string sign = data.Value<string>("sign");
                        Debug.Log(string.Format("邮箱验证成功 {0} {1}", email2, timestamp));
                        _bindingEmail = email2;

                        RegisterNext();
                    }
                    else
                    {
                        PopupMgr.ins.ShowTip( TextAutoLanguage2.GetTextByKey("RelateValidateView-c0"));
                    }
                }));
                break;
            }
            case LoginValidateType.Phone:
            {
                string phoneNum = _inputRelateAccount.text;
                string validateCode = _inputValidateCode.text;
                StartCoroutine(Singleton<PhoneValidateController>.Instance.ValidatePhone(phoneNum, validateCode,
                    (res) =>
                {
                    if (res.code == 0)
                    {
                        var data = res.data as JObject;
                        string phone2 = data.Value<string>("phone");
                        long timestamp = data.Value<long>("timestamp");
                        string sign = data.Value<string>("sign");
                        Debug.Log(string.Format("手机验证成功 {0} {1}", phone2, timestamp));
                        _bindingPhone = phone2;

                        //  +跳转
                        RegisterNext();
                    }
                    else
                    {
                        PopupMgr.ins.ShowTip( TextAutoLanguage2.GetTextByKey("RelateValidateView-c1"));
                    }
                }));
                break;
            }
        }
    }

    #endregion

    #region 密码检查

    // “密码输入一致性” 对齐输入的状态
    public void onDetectPassword()
    {
        // The tip shows whenever the two texts differ, including while the repeat field is still
        // empty.
        InputField inputPassword = GetInputField(registerInPWD1);
        InputField inputRepeat = GetInputField(registerInPWD2);
        passwordTip.SetActive(inputPassword.text != inputRepeat.text);
    }

    private void TestNav()
    {
        InputField inputAccount = GetGameObjectInputField(registerInUser);
        InputField inputPassword = GetInputField(registerInPWD1);
        usrRecord = inputAccount.text;
        pwdRecord = inputPassword.text;
        InputField inputNickname = GetInputField(registerInNickname);
        if (_LoginValidateType == LoginValidateType.Email)
        {
            string[] arr = usrRecord.Trim().Split("@");
            inputNickname.text = arr[0];
        }
        else
        {
            inputNickname.text = usrRecord;
        }

        InitPage(true);
        LoginView.ins.FillLoginInput(usrRecord, pwdRecord);
    }


    // 不通过检测则进行弹框提示
    public void RegisterNext()
    {
        // 是否走注册
        if (!CommonConfig.banBindRelateAccount && string.IsNullOrEmpty(_bindingEmail) && string.IsNullOrEmpty(_bindingPhone))
        {
            // When binding is required and nothing is bound yet, the code is verified first. If
            // that succeeds, RequestSubmit stores the binding and calls back into RegisterNext,
            // which then gets past this check.
            OnClick_BtnSubmit();
            return;
        }


        // 注册的验证码
        // 直接调用验证账号的方式
        switch (_LoginValidateType)
        {
            // The format is checked again because the account field can change after verification.
            case LoginValidateType.Email:
            {
                if (!ValidateHelper.IsEmail(_inputRelateAccount.text))
                {
                    PopupMgr.ins.ShowTip( TextAutoLanguage2.GetTextByKey("RelateValidateView-a0"));
                    return;
                }

                break;
            }
            case LoginValidateType.Phone:
            {
                if (!ValidateHelper.IsMobilePhone(_inputRelateAccount.text))
                {
                    PopupMgr.ins.ShowTip( TextAutoLanguage2.GetTextByKey("RelateValidateView-a1"));
                    return;
                }

                break;
            }
        }

        // 查看账户是否密码一致。。修复使用券发送验证码，使用电话验证的问题
        if (!CommonConfig.banBindRelateAccount && sendCodeAccount != _inputRelateAccount.text)
        {
            PopupMgr.ins.ShowTip( TextAutoLanguage2.GetTextByKey("RelateValidateView-a11"));
            return;
        }
        
        InputField inputPassword = GetInputField(registerInPWD1);
        // Together with the alphanumeric filter, a password must be at least 6 letters or digits.
        if (inputPassword.text.Length < 6)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("密码长度至少6位"));
            return;
        }

        InputField inputRepeat = GetInputField(registerInPWD2);
        if (inputPassword.text != inputRepeat.text)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("两次输入的密码不一致"));
            passwordTip.SetActive(true);
            return;
        }

        // The comparison is exact and case-sensitive against the code stored by the last
        // ChnageCaptcha callback.
        if (!GetGameObjectInputField(registerInCaptcha).text.Equals(captcha_Register_str))
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("验证码错误"));
            return;
        }

        // 是否同意协议
        if (!AgreenmentOption.ins.IsAgreementChecked())
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("请阅读并同意App协议"));
            return;
        }

        // A separate 2000 throttle from the submit throttle, so verifying and then registering in
        // quick succession is not blocked by it.
        if (!throttlerRegisterNext.CanPass())
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("操作过于频繁"));
            return;
        }

        // Saved before the request so the success callback and the later RegisterSave use the same
        // credentials.
        usrRecord = _inputRelateAccount.text;
        pwdRecord = inputPassword.text;

        // With binding banned, Register sends only the account and password; otherwise Register2
        // also sends the bound email and phone. Both callbacks behave the same after that.
        if (CommonConfig.banBindRelateAccount)
        {
            // 不走绑定应用验证
            StartCoroutine(Singleton<LoginController>.Instance.Register(usrRecord, pwdRecord,
                (res) =>
            {
                // The server message is looked up as a Chinese text key and shown on success and
                // on failure.
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey(res.msg));
                if (res.code == 0)
                {
                    // Both branches set the nickname to the full account text before page two
                    // opens.
                    InputField inputNickname = GetInputField(registerInNickname);
                    if (_LoginValidateType == LoginValidateType.Email)
                    {
                        inputNickname.text = usrRecord;
                    }
                    else
                    {
                        inputNickname.text = usrRecord;
                    }

                    InitPage(true);
                    // 切换界面后的 预先输入值
                    LoginView.ins.FillLoginInput(usrRecord, pwdRecord);
                }
            }));
        }
        else
        {
            // 新的账户 +关系信息
            StartCoroutine(Singleton<LoginController>.Instance.Register2(usrRecord, pwdRecord
                , _bindingEmail, _bindingPhone
                , (res) =>
                {
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey(res.msg));
                    if (res.code == 0)
                    {
                        InputField inputNickname = GetInputField(registerInNickname);
                        if (_LoginValidateType == LoginValidateType.Email)
                        {
                            inputNickname.text = usrRecord;
                        }
                        else
                        {
                            inputNickname.text = usrRecord;
                        }

                        InitPage(true);
                        // 切换界面后的 预先输入值
                        LoginView.ins.FillLoginInput(usrRecord, pwdRecord);
                    }
                }));
        }
    }


    #endregion

    private VelnoVel.Throttler throttlerRegisterNext = new VelnoVel.Throttler(2000);


    #region 保存完善个人信息

    public void RegisterSave()
    {
        // Trimmed, so a nickname made only of spaces is rejected.
        string nickname = GetInputField(registerInNickname).text.Trim();
        if (nickname.Length == 0)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("请输入游戏昵称"));
            return;
        }

        // Gender is 1 when the first toggle is on, 2 when any later toggle is on, and 0 when none
        // is.
        int gender = 0;

        Transform genderGroup = registerInGender.transform.Find("ToggleGroup");
        for (int i = 0; i < genderGroup.childCount; i++)
        {
            if (genderGroup.GetChild(i).GetComponent<Toggle>().isOn)
            {
                gender = i == 0 ? 1 : 2;
                break;
            }
        }

        string birthday = GetInputField(registerInBirthday).text;
        // Any text not exactly 10 characters long, including empty, is replaced by "2000-01-01",
        // which is the same shape as the value the check expects.
        if (birthday.Length != 10)
        {
            birthday = "2000-01-01";
        }

        // 没有拾取到位置信息，表示地址为空
        if (GetInputField(registerInLocation).text.Length == 0)
        {
            countryCode = "";
            stateCode = "";
            cityCode = "";
        }

        // 是否同意协议
        if (!AgreenmentOption.ins.IsAgreementChecked())
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("请阅读并同意App协议"));
            return;
        }

        if (!throttlerRegisterSave.CanPass())
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("操作过于频繁"));
            return;
        }

        // Uses usrRecord and pwdRecord from RegisterNext, not the page-two fields. On code 0 the
        // login view is shown, and the LoginView inputs were already filled when page two opened.
        StartCoroutine(Singleton<LoginController>.Instance.CompleteUserInfo(
            usrRecord, pwdRecord, nickname, gender, birthday, countryCode, stateCode, cityCode,
            (res) =>
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey(res.msg));
                if (res.code == 0)
                {
                    FindObjectOfType<LoginMgr>().showLoginView();
                }
            }));
    }

    /// <summary>
    /// Limits how often RegisterSave can send CompleteUserInfo.
    /// </summary>
    private VelnoVel.Throttler throttlerRegisterSave = new VelnoVel.Throttler(2000);

    #endregion

    #region 新UI 城市选择

    [SerializeField] GameObject datePickerPrefab;
    [SerializeField] GameObject locationPickerPrefab;

    public void OpenDatePicker()
    {
        // Each confirm in the picker writes its date string into the birthday field, where
        // RegisterSave checks the length.
        var datePicker = Instantiate(datePickerPrefab);
        var o = datePicker.GetComponentInChildren<DatePickerGroupNew>();
        o.onEnter += (picker) =>
        {
            GetInputField(registerInBirthday).text = picker.GetSelectDateStr();
        };
    }


    public void OpenLocationPicker()
    {
        // Picking a location just repeats the GPS lookup; the field is filled only by its
        // callback.
        GetLocation();
    }

    /// <summary>
    /// Set by GetLocation and sent by RegisterSave; they keep their last values until a new address
    /// arrives or the field is found empty.
    /// </summary>
    private string countryCode = "";
    private string stateCode = "";
    private string cityCode = "";

    #region 获取GPS

    void GetLocation()
    {
        try
        {
            // A non-null address is read as country, state and city at indexes 0–2, and the field
            // shows them separated by spaces. A null address leaves the codes and the field
            // unchanged.
            System.Action triggerAfter = () => 
            {
                // 状态最后检查
                GPSTool.GetAddress((address) =>
                {
                    if (address != null)
                    {
                        countryCode = address[0];
                        stateCode = address[1];
                        cityCode = address[2];
                        GetInputField(registerInLocation).text = countryCode + " " + stateCode + " " + cityCode;
                    }
                });
            };
            // 前置UI 允许时执行
            if (!HomeView.ShowProminentBeforeConnectBLE(triggerAfter)) 
            {
                triggerAfter();
            }
        }
        catch (Exception e)
        {
            // Exceptions raised while setting up, or while triggerAfter runs inside this try, are
            // logged and not thrown on.
            Debug.LogError(e);
        }
    }

    #endregion

    #endregion
}
