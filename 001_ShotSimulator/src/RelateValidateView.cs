/*
 * A Unity dialog for verifying an email address or mobile number: the user enters the account,
 * requests a code, then submits it. A caller runs one of the Init methods after Awake has found
 * the child widgets. Those methods set the labels and the mode, and the mode then picks the format
 * check, the input limits, the controller and the send cooldown. Send passes a format check and a
 * 60-second cooldown, then opens a jigsaw view whose completion requests the code. Submit passes
 * format, length and throttle checks, then forwards the server's returned account, timestamp and
 * sign to onValidateSuccess.
 */
using VelnoVel;
using VelnoVel.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RelateValidateView : MonoBehaviour, MenuBackInterface
{
    private Text _textTitle;
    private Button _btnClose;
    private InputField _inputRelateAccount;
    private InputField _inputValidateCode;
    private Button _btnSend;
    private Button _btnSubmit;

    [SerializeField]
    private GameObject _prefabValidateJigsawView;

    /// <summary>
    /// Raised only when the server answers code 0. It receives the email or phone, timestamp and
    /// sign read from the response data. The view does not close itself, so the subscriber decides
    /// what happens next.
    /// </summary>
    public UnityAction<string, long, string> onValidateSuccess;

    /// <summary>
    /// Last send time for each mode. The fields are static, so the cooldown is shared by every
    /// instance and survives closing and reopening the view. Email and phone are timed separately,
    /// and a value of 0 means no send yet.
    /// </summary>
    private static long _throttlerBtnSend_email;
    private static long _throttlerBtnSend_phone;
    /// <summary>
    /// Routes reads and writes to the static field for the current mode. For any other mode the
    /// getter yields 0 and the setter does nothing.
    /// </summary>
    private long _throttlerBtnSend
    {
        get
        {
            switch (_validateType)
            {
                case ValidateType.Email:
                    return _throttlerBtnSend_email;

                case ValidateType.Phone:
                    return _throttlerBtnSend_phone;

                default:
                    return 0;
            }
        }

        set
        {
            switch (_validateType)
            {
                case ValidateType.Email:
                    _throttlerBtnSend_email = value;
                    break;

                case ValidateType.Phone:
                    _throttlerBtnSend_phone = value;
                    break;
            }
        }
    }

    /// <summary>
    /// Leaves the cooldown untouched. It is stamped only in RequestSendValidateCode, so dismissing
    /// the jigsaw without completing it costs the user no wait.
    /// </summary>
    private void OnClick_BtnSend()
    {
        switch (_validateType)
        {
            case ValidateType.Email:
                if (!ValidateHelper.IsEmail(_inputRelateAccount.text))
                {
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-a0"));
                    return;
                }
                break;

            case ValidateType.Phone:
                if (!ValidateHelper.IsMobilePhone(_inputRelateAccount.text))
                {
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-a1"));
                    return;
                }
                break;
        }

        // Time elapsed since the last send in this mode. The 60000 interval and the later division
        // by 1000 treat it as milliseconds.
        long currentTimestamp = TimeUtils.GetTimestamp() - _throttlerBtnSend;
        long throttlerInterval = 60000; // 频率限制60s
        if (currentTimestamp < throttlerInterval)
        {
            // Integer division truncates. For example, 45500 ms elapsed leaves (60000 - 45500) /
            // 1000 = 14 seconds, while 59500 ms elapsed gives 0, which is raised to 1 so the tip
            // never shows zero.
            long remainingSeconds = (throttlerInterval - currentTimestamp) / 1000;
            if (remainingSeconds <= 0)
            {
                remainingSeconds = 1;
            }

            PopupMgr.ins.ShowTip(string.Format(TextAutoLanguage2.GetTextByKey("RelateValidateView-a2"), remainingSeconds));
            return;
        }

        // The code request is wired to the jigsaw's onComplete, so it fires only after the jigsaw
        // reports completion.
        var go = Instantiate(_prefabValidateJigsawView);
        CanvasUtils.PlusSortOrder(gameObject, go, 1);
        ValidateJigsawView viewValidateJigsaw = go.GetComponent<ValidateJigsawView>();
        viewValidateJigsaw.onComplete = RequestSendValidateCode;

        // 设置文本
        viewValidateJigsaw.SetTextLabel(TextAutoLanguage2.GetTextByKey("ValidateJigsawView_label"));
        viewValidateJigsaw.SetTextTip(TextAutoLanguage2.GetTextByKey("ValidateJigsawView_tip"));
        viewValidateJigsaw.SetTextOK(TextAutoLanguage2.GetTextByKey("ValidateJigsawView_ok"));
    }

    /// <summary>
    /// Stamps the cooldown before the request starts, so a failed send still blocks another send
    /// for 60 seconds. The coroutine runs on this MonoBehaviour and stops if the view's GameObject
    /// is destroyed.
    /// </summary>
    private void RequestSendValidateCode()
    {
        _throttlerBtnSend = TimeUtils.GetTimestamp();

        switch (_validateType)
        {
            case ValidateType.Email:
            {
                string email = _inputRelateAccount.text;
                StartCoroutine(Singleton<EmailValidateController>.Instance.SendEmailValidateCode(email, (res) =>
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
            break;

            case ValidateType.Phone:
            {
                string phone = _inputRelateAccount.text;
                StartCoroutine(Singleton<PhoneValidateController>.Instance.SendPhoneValidateCode(phone, (res) =>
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
            break;
        }
    }

    /// <summary>
    /// Per-instance throttle built with 3000, unlike the static send cooldown, so a new view starts
    /// without it.
    /// </summary>
    private Throttler _throttlerBtnSubmit = new Throttler(3000);

    /// <summary>
    /// Repeats Send's format check against the current account text. It then requires exactly 6
    /// characters of code, without checking that they are digits, before the throttle is consulted.
    /// </summary>
    private void OnClick_BtnSubmit()
    {
        switch (_validateType)
        {
            case ValidateType.Email:
                if (!ValidateHelper.IsEmail(_inputRelateAccount.text))
                {
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-a0"));
                    return;
                }
                break;

            case ValidateType.Phone:
                if (!ValidateHelper.IsMobilePhone(_inputRelateAccount.text))
                {
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-a1"));
                    return;
                }
                break;
        }

        if (_inputValidateCode.text.Length != 6)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-a3"));
            return;
        }

        if (!_throttlerBtnSubmit.CanPass())
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("操作过于频繁"));
            return;
        }

        RequestSubmit();
    }

    /// <summary>
    /// Reads both input fields when the request starts, so edits made while it is in flight do not
    /// affect it.
    /// </summary>
    private void RequestSubmit()
    {
        switch (_validateType)
        {
            case ValidateType.Email:
            {
                string email = _inputRelateAccount.text;
                string validateCode = _inputValidateCode.text;
                StartCoroutine(Singleton<EmailValidateController>.Instance.ValidateEmail(email, validateCode, (res) =>
                {
                    if (res.code == 0)
                    {
                        // The sign and timestamp are passed on as-is and are not checked here. The
                        // account forwarded is the one in the server response, not the input field
                        // text.
                        JObject resData = res.data as JObject;
                        string serverEmail = resData.Value<string>("email");
                        long serverTimestamp = resData.Value<long>("timestamp");
                        string serverSign = resData.Value<string>("sign");
                        Debug.Log($"邮箱验证成功 {serverEmail} {serverTimestamp} {serverSign}");
                        onValidateSuccess?.Invoke(serverEmail, serverTimestamp, serverSign);
                    }
                    else
                    {
                        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-c0"));
                    }
                }));
            }
            break;

            case ValidateType.Phone:
            {
                string phone = _inputRelateAccount.text;
                string validateCode = _inputValidateCode.text;
                StartCoroutine(Singleton<PhoneValidateController>.Instance.ValidatePhone(phone, validateCode, (res) =>
                {
                    if (res.code == 0)
                    {
                        JObject resData = res.data as JObject;
                        string serverPhone = resData.Value<string>("phone");
                        long serverTimestamp = resData.Value<long>("timestamp");
                        string serverSign = resData.Value<string>("sign");
                        Debug.Log($"手机验证成功 {serverPhone} {serverTimestamp} {serverSign}");
                        onValidateSuccess?.Invoke(serverPhone, serverTimestamp, serverSign);
                    }
                    else
                    {
                        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-c1"));
                    }
                }));
            }
            break;
        }
    }

    /// <summary>
    /// Looks up widgets by fixed hierarchy paths. Renaming any of these children in the prefab
    /// makes GetComponent fail here.
    /// </summary>
    private void Awake()
    {
        _textTitle = transform.Find("Frame/Title").GetComponent<Text>();
        _btnClose = transform.Find("Frame/BtnClose").GetComponent<Button>();
        _inputRelateAccount = transform.Find("Frame/Layout/InputRelateAccount").GetComponent<InputField>();
        _inputValidateCode = transform.Find("Frame/Layout/InputValidateCode").GetComponent<InputField>();
        _btnSend = transform.Find("Frame/Layout/InputValidateCode/BtnSend").GetComponent<Button>();
        _btnSubmit = transform.Find("Frame/Layout/GameObject/BtmSubmit").GetComponent<Button>();
    }

    private void Start()
    {
        // The null-conditional skips registration when no PersistenHandler instance exists.
        // OnDestroy removes the view the same way.
        PersistenHandler.ins?.menuBackCtr.views.Add(this);

        _btnClose.onClick.AddListener(OnClick_BtnClose);
        _btnSend.onClick.AddListener(OnClick_BtnSend);
        _btnSubmit.onClick.AddListener(OnClick_BtnSubmit);
    }

    private void OnDestroy()
    {
        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
    }

    private void Update()
    {
    }

    /// <summary>
    /// Returns false without doing anything else.
    /// </summary>
    public bool OnMenuBack()
    {
        return false;
    }

    private void OnClick_BtnClose()
    {
        CloseView();
    }

    public void CloseView()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Disables both Send and Submit. Nothing in this class enables them again.
    /// </summary>
    public void BanButtons()
    {
        _btnSend.interactable = false;
        _btnSubmit.interactable = false;
    }

    /// <summary>
    /// Defaults to Email, the enum's first value, when SetValidateType is never called. In that
    /// case the input's content type and character limit stay as the prefab set them.
    /// </summary>
    private ValidateType _validateType;

    public enum ValidateType
    {
        Email,
        Phone
    }

    /// <summary>
    /// Localization keys for the dialog's texts. Any field left null keeps the current text of its
    /// widget.
    /// </summary>
    public class TextKeys
    {
        public string title;
        public string inputRelateAccount;
        public string inputValidateCode;
        public string btnSend;
        public string btnSubmit;
    }

    /// <summary>
    /// Besides the input settings, the stored mode decides which format check, controller, tips and
    /// static cooldown both buttons use.
    /// </summary>
    public void SetValidateType(ValidateType validateType)
    {
        _validateType = validateType;

        switch (_validateType)
        {
            case ValidateType.Email:
                _inputRelateAccount.contentType = InputField.ContentType.EmailAddress;
                // Email input is capped at 32 characters.
                _inputRelateAccount.characterLimit = 32;
                break;

            case ValidateType.Phone:
                _inputRelateAccount.contentType = InputField.ContentType.IntegerNumber;
                // Phone input accepts integer characters only and is capped at 11, which matches
                // the length limit the phone format check must pass.
                _inputRelateAccount.characterLimit = 11;
                break;
        }
    }

    public void SetTextKeys(TextKeys textKeys)
    {
        {
            if (textKeys.title != null)
            {
                _textTitle.text = TextAutoLanguage2.GetTextByKey(textKeys.title);
            }
        }

        {
            if (textKeys.inputRelateAccount != null)
            {
                // Expects each input to have a child named "Placeholder" with a Text component.
                _inputRelateAccount.transform.Find("Placeholder").GetComponent<Text>().text = TextAutoLanguage2.GetTextByKey(textKeys.inputRelateAccount);
            }
        }
        {
            if (textKeys.inputValidateCode != null)
            {
                _inputValidateCode.transform.Find("Placeholder").GetComponent<Text>().text = TextAutoLanguage2.GetTextByKey(textKeys.inputValidateCode);
            }
        }
        {
            if (textKeys.btnSend != null)
            {
                // Writes to the first Text found under the button.
                _btnSend.GetComponentInChildren<Text>().text = TextAutoLanguage2.GetTextByKey(textKeys.btnSend);
            }
        }
        {
            if (textKeys.btnSubmit != null)
            {
                _btnSubmit.GetComponentInChildren<Text>().text = TextAutoLanguage2.GetTextByKey(textKeys.btnSubmit);
            }
        }
    }

    /// <summary>
    /// Applies the email text keys first, then switches to Email mode.
    /// </summary>
    public void InitForEmail()
    {
        TextKeys textKeys = new TextKeys();
        textKeys.title = "RelateValidateView-email0";
        textKeys.inputRelateAccount = "RelateValidateView-email1";
        textKeys.inputValidateCode = "RelateValidateView-email2";
        textKeys.btnSend = "RelateValidateView-email3";
        textKeys.btnSubmit = "RelateValidateView-email4";

        SetTextKeys(textKeys);

        SetValidateType(ValidateType.Email);
    }
    /// <summary>
    /// Same as InitForEmail except for the title key.
    /// </summary>
    public void InitForEmail2()
    {
        TextKeys textKeys = new TextKeys();
        textKeys.title = "RelateValidateView-email00";
        textKeys.inputRelateAccount = "RelateValidateView-email1";
        textKeys.inputValidateCode = "RelateValidateView-email2";
        textKeys.btnSend = "RelateValidateView-email3";
        textKeys.btnSubmit = "RelateValidateView-email4";

        SetTextKeys(textKeys);

        SetValidateType(ValidateType.Email);
    }

    public void InitForPhone()
    {
        TextKeys textKeys = new TextKeys();
        textKeys.title = "RelateValidateView-phone0";
        textKeys.inputRelateAccount = "RelateValidateView-phone1";
        textKeys.inputValidateCode = "RelateValidateView-phone2";
        textKeys.btnSend = "RelateValidateView-phone3";
        textKeys.btnSubmit = "RelateValidateView-phone4";

        SetTextKeys(textKeys);

        SetValidateType(ValidateType.Phone);
    }

    /// <summary>
    /// Same as InitForPhone except for the title key.
    /// </summary>
    public void InitForPhone2()
    {
        TextKeys textKeys = new TextKeys();
        textKeys.title = "RelateValidateView-phone00";
        textKeys.inputRelateAccount = "RelateValidateView-phone1";
        textKeys.inputValidateCode = "RelateValidateView-phone2";
        textKeys.btnSend = "RelateValidateView-phone3";
        textKeys.btnSubmit = "RelateValidateView-phone4";

        SetTextKeys(textKeys);

        SetValidateType(ValidateType.Phone);
    }
}
