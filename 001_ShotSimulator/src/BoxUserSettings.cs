/*
 * Drives the personal-settings panel. It copies fields of the shared LoginMgr.myUserInfo into
 * inputs and labels, and each editor (nickname, phone, email, gender, location, birthday, avatar)
 * writes back to that object, re-renders, and saves or relies on a server call. A row of
 * background images marks the field being edited, chosen by index through setStateBg. The avatar
 * picker is built on first open; its items are named by avatar ID so a selection can be recovered
 * by parsing names, and the choice is committed only on close.
 */
using System;
using VelnoVel;
using VelnoVel.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = System.Object;
using Newtonsoft.Json.Linq;

public class BoxUserSettings : MonoBehaviour
{
    [SerializeField] private GameObject inputs;
    [SerializeField] private Sprite bgOn;
    [SerializeField] private Sprite bgOff;
    /// <summary>
    /// Indices used here: 0 phone, 1 nickname, 2 email, 3 location, 4 gender, 5 birthday, 6 from
    /// setDeleteBtnBg. An index outside the array turns every background off.
    /// </summary>
    [SerializeField] private Image[] bgArray;
    private InputField inputFieldNickname;
    /// <summary>
    /// Last observed focus state of the nickname field, so Update reacts only when it changes.
    /// </summary>
    private bool isFocused;
    
    [SerializeField] private GameObject datePickerPrefab;
    [SerializeField] private Transform avatarSelectView;
    [SerializeField] private GameObject avatarPrefab;
    private GridLayoutGroup gridLayoutGroup;
    /// <summary>
    /// Picker item for the uploaded custom avatar, created when the picker is built or after an
    /// upload.
    /// </summary>
    private GameObject customAvatarObj;
    private bool avatarSelectViewInited;
    /// <summary>
    /// Pending avatar choice in the picker, compared with the saved ID on close.
    /// </summary>
    private int curAvatarSelectID;
    
    /// <summary>
    /// Re-renders each time the panel is shown, picking up changes made elsewhere.
    /// </summary>
    private void OnEnable()
    {
        RenderInfo();
        RenderAvatar();
    }

    // Start is called before the first frame update
    void Start()
    {
        inputFieldNickname = inputs.transform.Find("Nickname").GetComponentInChildren<InputField>();
        // Finishing an edit stores whatever text was entered, including an empty string, and then
        // saves.
        inputFieldNickname.onEndEdit.AddListener(s =>
        {
            LoginMgr.myUserInfo.nickname = s;
            RenderInfo();
            LoginMgr.myUserInfo.Save();
        });
    }

    // Update is called once per frame
    void Update()
    {
        // Highlights the nickname background only when focus is gained; losing focus leaves the
        // highlight as it is.
        if (isFocused != inputFieldNickname.isFocused)
        {
            isFocused = inputFieldNickname.isFocused;
            if (isFocused)
            {
                setStateBg(1);
            }
        }
    }
    
    private void OnInputFieldClicked(UnityEngine.EventSystems.BaseEventData data)
    {
       setStateBg(1);

    }

    private void RenderInfo()
    {
        inputs.transform.Find("Nickname").GetComponentInChildren<InputField>().text = LoginMgr.myUserInfo.nickname;
        inputs.transform.Find("Mobile").GetComponentInChildren<InputField>().text = LoginMgr.myUserInfo.phone;
        inputs.transform.Find("Email").GetComponentInChildren<InputField>().text = LoginMgr.myUserInfo.email;
        inputs.transform.Find("Birthday").GetComponentInChildren<InputField>().text = LoginMgr.myUserInfo.birthday;
        inputs.transform.Find("ItemBox/Region").GetComponentInChildren<InputField>().text = LoginMgr.myUserInfo.country;
        // A gender of 2 shows Text1; any other value, including 0, shows Text0.
        inputs.transform.Find("ItemBox/Gender/Text0").gameObject
            .SetActive(LoginMgr.myUserInfo.gender != 2);
        inputs.transform.Find("ItemBox/Gender/Text1").gameObject
            .SetActive(LoginMgr.myUserInfo.gender == 2);
        
        inputs.transform.Find("FixBox/Nickname").GetComponent<Text>().text = LoginMgr.myUserInfo.nickname;
        inputs.transform.Find("FixBox/ID").GetComponent<Text>().text = "ID: "+ LoginMgr.myUserInfo.id;
        GetComponentInParent<PersonalView>().NotifyUserInfoRefresh();
    }

    private void RenderAvatar()
    {
        RoleMgr.SetAvatarToImage(inputs.transform.Find("FixBox/Avatar/Mask/Sprite").GetComponent<Image>(),LoginMgr.myUserInfo.avatarID,LoginMgr.myUserInfo.avatarUrl);
        GetComponentInParent<PersonalView>().NotifyUserInfoRefresh();
    }

    public void setStateBg(int index)
    {
        // When index is in range, exactly one background uses the on sprite.
        for (int i = 0; i < bgArray.Length; i++)
        {
            if (i == index)
            {
                bgArray[i].sprite = bgOn;
            }else
            {
                bgArray[i].sprite = bgOff;
            }
        }
    }

    public void OnClick_BindPhone()
    {
        setStateBg(0);
        AudioMgr.ins.PlayBtn();
        var o = Instantiate(SceneResourceManager.Instance.GetPrefab("RelateValidateView"))
            .GetComponent<RelateValidateView>();
        CanvasUtils.PlusSortOrder(gameObject.GetComponentInParent<Canvas>().gameObject, o.gameObject, 1);
        o.InitForPhone2();
        // Runs after the popup validates. Buttons are disabled during the save, and only a result
        // code of 0 stores the new phone, re-renders and closes the popup.
        o.onValidateSuccess = (a, b, c) =>
        {
            o?.BanButtons();
            StartCoroutine(UserController.Instance.SavePhone(a, b, c, res =>
            {
                if (res.code == 0)
                {
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-pass1"));
                    LoginMgr.myUserInfo.phone = a;
                    RenderInfo();
                    o?.CloseView();
                }
            }));
        };
    }

    public void OnClick_BindEmail()
    {
        setStateBg(2);
        AudioMgr.ins.PlayBtn();
        var o = Instantiate(SceneResourceManager.Instance.GetPrefab("RelateValidateView"))
            .GetComponent<RelateValidateView>();
        CanvasUtils.PlusSortOrder(gameObject.GetComponentInParent<Canvas>().gameObject, o.gameObject, 1);
        o.InitForEmail2();
        // Same flow as phone binding, storing the email instead.
        o.onValidateSuccess = (a, b, c) =>
        {
            o?.BanButtons();
            StartCoroutine(UserController.Instance.SaveEmail(a, b, c, res =>
            {
                if (res.code == 0)
                {
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("RelateValidateView-pass1"));
                    LoginMgr.myUserInfo.email = a;
                    RenderInfo();
                    o?.CloseView();
                }
            }));
        };
    }

    public void OnClick_ChangeGender()
    {
        setStateBg(4);
        AudioMgr.ins.PlayBtn();
        // Toggles the value: 2 becomes 1, and any other value, including an unset 0, becomes 2.
        if (LoginMgr.myUserInfo.gender == 2)
            LoginMgr.myUserInfo.gender = 1;
        else
            LoginMgr.myUserInfo.gender = 2;
        RenderInfo();
        LoginMgr.myUserInfo.Save();
    }
    
    /// <summary>
    /// Last resolved address parts, also copied into the user info.
    /// </summary>
    private string countryCode = "";
    private string stateCode = "";
    private string cityCode = "";
    public void OpenLocationPicker()
    {
        setStateBg(3);
        AudioMgr.ins.PlayBtn();


        // Looks up the address and, when one is returned, stores its first three entries as
        // country, state and city before saving.
        Action onProminentSucceeded = () =>
        {
            GPSTool.GetAddress((address) => {
                if (address != null)
                {
                    countryCode = address[0];
                    stateCode = address[1];
                    cityCode = address[2];
                    LoginMgr.myUserInfo.country = countryCode;
                    LoginMgr.myUserInfo.state = stateCode;
                    LoginMgr.myUserInfo.city = cityCode;
                    RenderInfo();
                    LoginMgr.myUserInfo.Save();
                }
            });
        };

        // When ShowProminentBeforeConnectBLE returns false, the lookup runs at once; otherwise
        // running it is left to the callback passed in.
        if (!HomeView.ShowProminentBeforeConnectBLE(onProminentSucceeded))
        {
            onProminentSucceeded();
        }
    }

    public void OpenDatePicker()
    {
        setStateBg(5);
        AudioMgr.ins.PlayBtn();
        // The birthday is stored only when the picker's enter event fires, using the string the
        // picker formats.
        DatePickerGroupNew picker = Instantiate(datePickerPrefab).GetComponentInChildren<DatePickerGroupNew>();
        picker.onEnter += dpg =>
        {
            LoginMgr.myUserInfo.birthday = dpg.GetSelectDateStr();
            RenderInfo();
            LoginMgr.myUserInfo.Save();
        };
    }
    
    public void ShowAvatarSelectView()
    {
        AudioMgr.ins.PlayBtn();
        avatarSelectView.gameObject.SetActive(true);
        // Built once: curAvatarSelectID and the item list are set on the first open only, and
        // later opens reuse them.
        if (!avatarSelectViewInited)
        {
            avatarSelectViewInited = true;
            curAvatarSelectID = LoginMgr.myUserInfo.avatarID;
            avatarSelectView.Find("FrameBox/BtnClose").GetComponent<Button>().onClick.AddListener(CloseAvatarSelectView);
            if (!gridLayoutGroup)
                gridLayoutGroup = avatarSelectView.GetComponentInChildren<GridLayoutGroup>();
            gridLayoutGroup.transform.Find("AddBtn").GetComponent<Button>().onClick.AddListener(OpenGallery);
            // Index -1 is the custom avatar slot, followed by 0 up to the list length; role
            // avatars are skipped.
            for (int i = -1; i < RoleMgr.GetAvatarListLen(); i++)
            {
                if (!RoleMgr.IsRoleAvatar(i))
                {
                    // The custom slot is added only when the user has a non-blank avatar URL.
                    if (-1 != i || !string.IsNullOrWhiteSpace(LoginMgr.myUserInfo.avatarUrl))
                    {
                        GameObject item = UnityEngine.Object.Instantiate(avatarPrefab, gridLayoutGroup.transform);
                        Image img = item.transform.Find("Mask/Sprite").GetComponent<Image>();
                        // Copied per iteration so each click handler keeps its own ID.
                        int aid = i;
                        item.name = i.ToString();
                        if (-1 == i)
                        {
                            // A custom URL on the COS domain is tagged -2, and any other is tagged
                            // -1. The item name carries this ID so updateCheck can parse it back.
                            aid = IsCosResource(LoginMgr.myUserInfo.avatarUrl) ? -2 : -1;
                            item.name = aid.ToString();
                            customAvatarObj = item;
                        }
                    
                        RoleMgr.SetAvatarToImage(img, aid, LoginMgr.myUserInfo.avatarUrl);
                        item.transform.Find("Check").gameObject.SetActive(aid == curAvatarSelectID);
                        item.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            AudioMgr.ins.PlayBtn();
                            updateCheck(aid);
                        });
                    }
                }
            }
            
            // 强制刷新布局
            LayoutRebuilder.ForceRebuildLayoutImmediate(gridLayoutGroup.transform.parent.GetComponent<RectTransform>());
        }
    }

    private  const string COS_DOMAIN_SUFFIX = ".myqcloud.com";
    /// <summary>
    /// Case-insensitive substring search anywhere in the URL, so the suffix also matches inside a
    /// path or query; null or empty gives false.
    /// </summary>
    public static bool IsCosResource(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return false;
        }

        // 判断包含腾讯云COS域名后缀
        return url.IndexOf(COS_DOMAIN_SUFFIX, StringComparison.OrdinalIgnoreCase) >= 0;
    }
    
    /// <summary>
    /// Writes and saves the avatar ID only if the pending choice differs from the stored one.
    /// </summary>
    private void CloseAvatarSelectView()
    {
        AudioMgr.ins.PlayBtn();
        avatarSelectView.gameObject.SetActive(false);
        if (curAvatarSelectID != LoginMgr.myUserInfo.avatarID)
        {
            LoginMgr.myUserInfo.avatarID = curAvatarSelectID;
            RenderAvatar();
            LoginMgr.myUserInfo.Save();
        }
    }

    
    private void updateCheck(int aid)
    {
        curAvatarSelectID = aid;
        if (!gridLayoutGroup)
            gridLayoutGroup = avatarSelectView.GetComponentInChildren<GridLayoutGroup>();
        // Every child except AddBtn must be named by an integer ID, or int.Parse throws.
        for (int i = 0; i < gridLayoutGroup.transform.childCount; i++)
        {
            Transform item = gridLayoutGroup.transform.GetChild(i);
            if (item.gameObject.name == "AddBtn")
            {
                continue;
            }
            int id = int.Parse(item.gameObject.name);
            item.Find("Check").gameObject.SetActive(id == curAvatarSelectID);
        }
    }
    
    public void OpenGallery() {
        // The picked path is passed to HandleImagePicked, which ignores an empty or null path.
        NativeGallery.GetImageFromGallery((path) => {
            HandleImagePicked(path);
        }, "Select Avatar", "image/*");
    }
    
    private void HandleImagePicked(string path) {
        if (string.IsNullOrEmpty(path)) return;

        // Loads the image scaled so its larger side is at most 100 pixels before it is uploaded.
        Texture2D tex = NativeGallery.LoadImageAtPath(path, 100, false, true, false);
        if (tex == null)
        {
            Debug.LogError("加载图片失败: " + path);
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("avatar_path_error"));
            return;
        }
        
        CoroutineStarter.Start(VelnoVel.Singleton<LoginController>.Instance.UploadAvatar(
                tex
            ,
            (res) =>
            {
                if (res.code == 0)
                {
                    // The reply data must be a JSON object carrying avatarID and avatarUrl, and
                    // both are written to the user info.
                    JObject retMsg = res.data as JObject;
                    int avatarID = retMsg.Value<int>("avatarID");
                    string avatarUrl = retMsg.Value<string>("avatarUrl");
                    LoginMgr.myUserInfo.avatarID = avatarID;
                    LoginMgr.myUserInfo.avatarUrl = avatarUrl;
                    // Creates the custom slot when the picker has none, placing it at sibling
                    // index 1 and binding its clicks to the new ID.
                    if (!customAvatarObj)
                    {
                        customAvatarObj = Instantiate(avatarPrefab, gridLayoutGroup.transform);
                        customAvatarObj.name = avatarID.ToString();
                        customAvatarObj.transform.SetSiblingIndex(1);
                        customAvatarObj.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            AudioMgr.ins.PlayBtn();
                            updateCheck(avatarID);
                        });
                    }
                    RoleMgr.SetAvatarToImage(customAvatarObj.transform.Find("Mask/Sprite").GetComponent<Image>(), avatarID, avatarUrl);
                    // The uploaded ID already equals the stored one, so closing the picker
                    // afterwards sees no change.
                    updateCheck(avatarID);
                    RenderAvatar();
                }
                else
                {
                    Debug.LogError("上传头像失败："+res.msg);
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("common_update_failed"));
                }
            }
        ));


    }

    public void setDeleteBtnBg()
    {
        setStateBg(6);
    }
}
