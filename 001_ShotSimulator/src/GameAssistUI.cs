/*
 * Runs the in-game assist toolbar: the back button, rule settings, the scope (zoom-aim) and
 * scale-shoot toggles, the crosshair and identity buttons, and the target-panel toggle. Start
 * finds each button by its child name and wires it up. It then loads this user's saved toggle
 * states from PlayerPrefs and overrides them with any snapshot kept for a retry. Toggle state
 * lives in two-slot per-player arrays that only the open/close methods write. Each frame, Update
 * syncs the on-flags with the current player's slot and pushes the scope display to the camera,
 * crosshair, arm and scope model. OnDestroy writes the records back to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using ValsaNiaLib;
using System;

public class GameAssistUI : MonoBehaviour
{
    /// <summary>
    /// Serves as the "on" marker: the scope and scale-shoot click handlers read whether a button's
    /// image currently uses this material to decide between closing and opening.
    /// </summary>
    [SerializeField]
    Material outlight;
    [SerializeField]
    Text text1, text2;

    Button btnScaleAim, btnScaleShoot;

    /// <summary>
    /// Invoked after a short press on the identity button, and only in the non-gun branch of Start
    /// where Button4 is shown.
    /// </summary>
    public Action action_OnClickBtnIdentity;

    /// <summary>
    /// Singleton reference set in Awake; OnDestroy clears it only if it still points at this
    /// instance, so a newer instance is not wiped.
    /// </summary>
    public static GameAssistUI ins;
    private void Awake()
    {
        ins = this;
    }

    /// <summary>
    /// Slot 0 and slot 1 hold per-player toggle state. In local PK, LoadMyRecord copies the own
    /// values into the other slot, so both players start alike.
    /// </summary>
    bool[] playerScaleAimRecords = new bool[2];
    bool[] playerScaleShootRecords = new bool[2];

    /// <summary>
    /// Online PK in game type 1 with bNavBack set returns straight to Home flagged to open
    /// DeviceView. bNavBack is cleared first, so this happens once. Every other case shows the
    /// result view and loads Home from its callback.
    /// </summary>
    public void onBtnBack()
    {
        AudioMgr.ins.PlayBtn();
        if (GlobalData.pkMatchType == PKMatchType.OnlinePK && GameMgr.gameType == 1 && GameMgr.bNavBack)
        {
            GameMgr.bNavBack = false;
            HomeView.bOpenOtherView = true;
            HomeView.openName = "DeviceView";
            SceneManager.LoadScene("Home");
            return;
        }
        GameMgr.ins.userGameAnalyse.showResultView(()=> {
            SceneManager.LoadScene("Home");
        });
    }

    void Start()
    {
        transform.Find("Button0").GetComponent<Button>().onClick.AddListener(onBtnBack);

        Button btnSetting = transform.Find("Button1").GetComponent<Button>();
        btnScaleAim = transform.Find("Button2").GetComponent<Button>();
        // The settings button is shown only for game types 1, 2 and 9, and even then only when
        // StandaloneModeOrPlatformB is false.
        if (GameMgr.gameType == 1 || GameMgr.gameType == 2 || GameMgr.gameType == 9)
        {
            btnSetting.gameObject.SetActive(!CommonConfig.StandaloneModeOrPlatformB);
        }
        else
        {
            btnSetting.gameObject.SetActive(false);
        }
        btnScaleAim.gameObject.SetActive(!CommonConfig.StandaloneModeOrPlatformB);
        btnScaleShoot = transform.Find("Button3").GetComponent<Button>();
        if (GlobalData.MyDeviceMode == DeviceMode.Gun || CommonConfig.StandaloneModeOrPlatformB)
        {
            btnScaleShoot.gameObject.SetActive(false);
        }

        // Click handlers are attached only outside StandaloneModeOrPlatformB. In that mode the
        // settings, scope and scale-shoot buttons were all hidden above.
        if (!CommonConfig.StandaloneModeOrPlatformB)
        {
            btnSetting.onClick.AddListener(() => {
                AudioMgr.ins.PlayBtn();
                GameRuleView.Create();
            });
            btnScaleAim.onClick.AddListener(() => {
                AudioMgr.ins.PlayBtn();
                // A highlighted image means the scope is on, so the click closes it. Otherwise
                // openScaleAim fails when no scope prop is equipped, and the fade tip on text1 is
                // shown instead.
                if (btnScaleAim.GetComponentInChildren<Image>().material == outlight)
                {
                    closeScaleAim();
                }
                else
                {
                    if (!openScaleAim())
                    {
                        ShowOpenScaleAimFailTip();
                    }
                }
            });
            btnScaleShoot.onClick.AddListener(() => {
                AudioMgr.ins.PlayBtn();
                if (btnScaleShoot.GetComponentInChildren<Image>().material == outlight)
                {
                    closeScaleShoot();
                }
                else
                {
                    if (!openScaleShoot())
                    {
                        ShowOpenScaleShootFailTip();
                    }
                }
            });
        }

        Button btnIdentity = transform.Find("Button4").GetComponent<Button>();
        if (!CommonConfig.StandaloneModeOrPlatformB)
        {
            // In gun mode, or when the main device is connected to an infrared device, Button4 is
            // hidden and Button5 (crosshair) and Button6 (identity without long press) are shown
            // instead.
            if (GlobalData.MyDeviceMode == DeviceMode.Gun || (BluetoothAim.ins && BluetoothAim.ins.isMainConnectToInfraredDevice()))
            {
                
                btnIdentity.gameObject.SetActive(false);

                Button btnCrossHair = transform.Find("Button5").GetComponent<Button>();
                btnCrossHair.gameObject.SetActive(true);
                // The crosshair's only-show state is first synced from InfraredDemo's stored
                // value, where 1 means on, so the highlight below reflects that value.
                if (InfraredDemo._ins)
                {
                    CrossHair.ins.SetOnlyShow(InfraredDemo._ins.getCrosshairValue()==1);
                }
                bool bIsOpen = CrossHair.ins.GetOpen() && CrossHair.ins.GetOnlyShow();
                Image crossHairImage = btnCrossHair.GetComponentInChildren<Image>();
                crossHairImage.material = bIsOpen ? outlight : null;
                btnCrossHair.onClick.AddListener(() => {
                    AudioMgr.ins.PlayBtn();
                    // Each click flips only-show, writes it back through setCrosshairValue when
                    // InfraredDemo exists, and swaps the highlight to match.
                    bool open = !CrossHair.ins.GetOnlyShow();
                    CrossHair.ins.SetOnlyShow(open);
                    if (InfraredDemo._ins)
                    {
                        InfraredDemo._ins.setCrosshairValue(open);
                    }
                    if (open)
                    {
                        crossHairImage.material = outlight;
                    }
                    else
                    {
                        crossHairImage.material = null;
                    }
                });

                Button btnIdentity2 = transform.Find("Button6").GetComponent<Button>();
                btnIdentity2.gameObject.SetActive(true);
                btnIdentity2.onClick.AddListener(() => {
                    AudioMgr.ins.PlayBtn();
                    AutoResetView.DoIdentity();
                });
            }
            else
            {
                btnIdentity.gameObject.SetActive(true);
                btnIdentity.onClick.AddListener(() =>
                {
                    // Returns early when the attached LongPressMonitor reports isLongPress,
                    // leaving that press to the onLongPress handler below.
                    if (btnIdentity.GetComponent<LongPressMonitor>().isLongPress)
                    {
                        return;
                    }
                    AudioMgr.ins.PlayBtn();
                    AutoResetView.DoIdentity();
                    action_OnClickBtnIdentity?.Invoke();
                });
                // The monitor is added after the click listener. The listener looks it up only at
                // click time, so this order still works.
                LongPressMonitor lpm = btnIdentity.gameObject.AddComponent<LongPressMonitor>();

                lpm.onLongPress += () =>
                {
                    AudioMgr.ins.PlayBtn();
                    if (SB_EventSystem.ins)
                    {
                        SB_EventSystem.ins.AwakenSimulateMouse();
                    }
                };
            }
        }

        Transform uiTargetView = transform.Find("TargetView");
        Button btnToggleTarget = transform.Find("Button10").GetComponent<Button>();
        btnToggleTarget.onClick.AddListener(() => {
            AudioMgr.ins.PlayBtn();
            TargetView.ins.ReverseActive();
        });

        // Game types 2 and 9 move the target panel and its toggle button to fixed anchored
        // positions: (45, 30) and (45, 195).
        if (GameMgr.gameType == 2 || GameMgr.gameType == 9)
        {
            uiTargetView.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(45,30);
            btnToggleTarget.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(45, 195);
        }

        // Order matters: saved prefs load first, then a retry snapshot, if one exists, overwrites
        // both player slots.
        LoadMyRecord();
        applyPlayerRecordsWhenGameTryAgain();
    }

    [NonSerialized]
    public int aimScaleValue = 1;
    /// <summary>
    /// Both arrays are indexed by scaleValue - 1, covering scope values 1 to 5. For example, value
    /// 3 gives a field of view of 12 and a scope scale of 58.
    /// </summary>
    float[] scaleAimFieldOfViews = new float[] { 30, 20, 12, 6, 3 };
    float[] scaleAimScopeScales = new float[] { 150, 98, 58, 29, 14.5f };

    public float baseSensitivity = 1;
    public float currentSensitivity { get; set; } = 1;

    private void OnDestroy()
    {
        if (ins == this)
        { 
            ins = null;
        }
        // Persists the own slot's toggles whenever this UI is destroyed, for example on a scene
        // change.
        SaveMyRecord();
    }

    [NonSerialized]
    public bool scaleAimOn;
    /// <summary>
    /// Starts at -1 so the first DisplayScaleAim call never matches the cached value; it runs fully
    /// and sets the closed-scope state, including a scope scale of 0.
    /// </summary>
    int aimScaleDisplayValue = -1;
    [NonSerialized]
    public int playerScaleAimValue_OnlinePK = 0;
    void Update()
    {
        int playerIndexMode = 1;
        int myPlayerIndex = GetMyPlayerIndex();
        int playerIndex = GetCurPlayerIndex();
        if (playerIndexMode == 1) //计算myPlayerIndex
        {
            // When the current player changes in local PK, that player's slot can differ from the
            // on-flags. Calling open or close brings the flags, the button highlight and the
            // values in line with the slot.
            if (scaleAimOn != playerScaleAimRecords[playerIndex])
            {
                if (playerScaleAimRecords[playerIndex])
                {
                    openScaleAim();
                }
                else
                {
                    closeScaleAim();
                }
            }
            if (scaleShootOn != playerScaleShootRecords[playerIndex])
            {
                if (playerScaleShootRecords[playerIndex])
                {
                    openScaleShoot();
                }
                else
                {
                    closeScaleShoot();
                }
            }

            // Called every frame but returns at once unless the on-state or scope value changed.
            DisplayScaleAim(scaleAimOn, aimScaleValue);
        }
    }

    /// <summary>
    /// Every branch returns slot 0 for the local user.
    /// </summary>
    int GetMyPlayerIndex()
    {
        var pkMatchType = GlobalData.pkMatchType;
        if (pkMatchType == PKMatchType.OnlinePK)
        {
            return 0;
        }
        else
        if (pkMatchType == PKMatchType.LocalPK)
        {
            return 0;
        }

        return 0;
    }

    /// <summary>
    /// Only local PK reads a per-turn index. It casts the game mode according to game type 2, 6, 7
    /// or 8; every other case returns 0.
    /// </summary>
    int GetCurPlayerIndex()
    {
        if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
        {
            return 0;
        }
        else
        if (GlobalData.pkMatchType == PKMatchType.LocalPK)
        {
            var gm = GameMgr.ins.gameMode;
            if (GameMgr.gameType == 2)
            {
                return ((PKGameMode)gm).currentPlayerIndex;
            }
            else
            if (GameMgr.gameType == 6)
            {
                return ((RabbitHuntGameMode_LocalPK)gm).currentPlayerIndex;
            }
            else
            if (GameMgr.gameType == 7)
            {
                return ((YejiHuntGameMode_LocalPK)gm).currentPlayerIndex;
            }
            else
            if (GameMgr.gameType == 8)
            {
                return ((WolfHuntGameMode_LocalPK)gm).currentPlayerIndex;
            }
        }
        return 0;
    }

    private void SaveMyRecord()
    {
        int playerIndexMode = 1;
        if (playerIndexMode == 1)
        {
            int playerIndex = GetMyPlayerIndex();

            bool scaleAim = playerScaleAimRecords[playerIndex];
            bool scaleShoot = playerScaleShootRecords[playerIndex];

            // Keys combine the toggle name, player slot and user id, for example
            // "ScaleAim,0,<id>", storing 1 for on and 0 for off.
            PlayerPrefs.SetInt("ScaleAim," + playerIndex + "," + LoginMgr.myUserInfo.id, scaleAim ? 1 : 0);
            PlayerPrefs.SetInt("ScaleShoot," + playerIndex + "," + LoginMgr.myUserInfo.id, scaleShoot ? 1 : 0);
        }
    }

    private void LoadMyRecord()
    {
        int playerIndexMode = 1;
        if (playerIndexMode == 1)
        {
            int playerIndex = GetMyPlayerIndex();

            //发布内购版本时，强制
            if (CommonConfig.SpecialVersion1)
            {
                if (PlayerPrefs.GetInt("sv1_ScaleAimShoot," + LoginMgr.myUserInfo.id, 0) == 0)
                {
                    //无条件开启
                    PlayerPrefs.SetInt("sv1_ScaleAimShoot," + LoginMgr.myUserInfo.id, 1); //已经处理过
                    PlayerPrefs.SetInt("ScaleAim," + playerIndex + "," + LoginMgr.myUserInfo.id, 0);
                    PlayerPrefs.SetInt("ScaleShoot," + playerIndex + "," + LoginMgr.myUserInfo.id, 1);
                }
            }

            bool scaleAim = PlayerPrefs.GetInt("ScaleAim," + playerIndex + "," + LoginMgr.myUserInfo.id, 0) == 1;
            bool scaleShoot = PlayerPrefs.GetInt("ScaleShoot," + playerIndex + "," + LoginMgr.myUserInfo.id, 0) == 1;

            //如果当前有效的配件里面没有（瞄准镜or开香槟），那么不打开：
            //开镜
            if (scaleAim && GetPropScaleAimValue() == 0)
            {
                scaleAim = false;
            }
            //开香槟
            if (scaleShoot && getScaleShootProp() == null)
            {
                scaleShoot = false;
            }

            playerScaleAimRecords[playerIndex] = scaleAim;
            playerScaleShootRecords[playerIndex] = scaleShoot;

            if (isLocalPK()) //本地对战，对手和自己一样
            {
                // With own slot 0, (0 + 1) % 2 = 1, so the opponent's slot receives the same
                // values.
                playerScaleAimRecords[(playerIndex+1)%2] = scaleAim;
                playerScaleShootRecords[(playerIndex + 1) % 2] = scaleShoot;
            }
        }
    }

    private bool isLocalPK()
    {
        // Game types 2, 6, 7 and 8 count as local PK, the same types that GetCurPlayerIndex casts
        // for a current player index.
        if (System.Array.IndexOf(new int[] { 2, 6, 7, 8 }, GameMgr.gameType)>-1) //本地对战
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Static, so it survives a scene reload. The snapshot order is aim0, aim1, shoot0, shoot1; the
    /// next Start applies it once and then sets it to null.
    /// </summary>
    static bool[] playerRecords;
    public void recordPlayerRecordsWhenGameTryAgain()
    {
        if (isLocalPK() == false)
        {
            return;
        }
        playerRecords = new bool[] { playerScaleAimRecords[0], playerScaleAimRecords[1], playerScaleShootRecords[0], playerScaleShootRecords[1] };
    }

    void applyPlayerRecordsWhenGameTryAgain()
    {
        if (playerRecords!=null)
        {
            playerScaleAimRecords[0] = playerRecords[0];
            playerScaleAimRecords[1] = playerRecords[1];
            playerScaleShootRecords[0] = playerRecords[2];
            playerScaleShootRecords[1] = playerRecords[3];

            playerRecords = null;
        }
    }
    private void onOpenScaleAimSuccess()
    {
        // Writing the current player's slot right after the flag changes keeps Update from seeing
        // a mismatch and toggling again.
        playerScaleAimRecords[GetCurPlayerIndex()] = true;
    }

    private void onCloseScaleAimSuccess()
    {
        playerScaleAimRecords[GetCurPlayerIndex()] = false;
    }

    private void onOpenScaleShootSuccess()
    {
        playerScaleShootRecords[GetCurPlayerIndex()] = true;
    }

    private void onCloseScaleShootSuccess()
    {
        playerScaleShootRecords[GetCurPlayerIndex()] = false;
    }

    bool openScaleAim()
    {
        // A positive value comes from the first equipped type-1 prop. Zero means none is equipped:
        // nothing changes, and the method returns false.
        int scaleValue = GetPropScaleAimValue();
        if (scaleValue > 0)
        {
            btnScaleAim.GetComponentInChildren<Image>().material = outlight;
            aimScaleValue = scaleValue;
            scaleAimOn = true;

            onOpenScaleAimSuccess();
            return true;
        }

        return false;
    }

    int GetPropScaleAimValue()
    {
        // Returns the scaleValue of the first type-1 prop in ListForEquipped order, or 0 when
        // there is none.
        var propInfos = PropMgr.ins.ListForEquipped();
        foreach (var propInfo in propInfos)
        {
            if (propInfo.config.type == 1)
            {
                return ((PropScaleAim)propInfo.config).scaleValue;
            }
        }
        return 0;
    }


    /// <summary>
    /// 切换瞄准镜
    /// </summary>
    void DisplayScaleAim(bool open, int scaleValue)
    {
        if (isScaleAimDisplaying == open && aimScaleDisplayValue == scaleValue)
        {
            return;
        }
        isScaleAimDisplaying = open;
        aimScaleDisplayValue = scaleValue;

        BowCamera ins = BowCamera.ins;
        // The scope model is a child named "Scope" under the bow camera; its scale is set at the
        // end of this method.
        Transform scope = ins.transform.Find("Scope");
        if (open)
        {
            if (GlobalData.MyDeviceMode == DeviceMode.Gun)
            {
                // While scoped, gun mode switches to the old crosshair image, and every mode
                // enlarges the crosshair to 500x500.
                CrossHair.ins.gameObject.GetComponent<SwitchCrossHair>().ShowOldImage(true);
            }
            CrossHair.ins.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 500);
        }
        else
        {
            if (GlobalData.MyDeviceMode == DeviceMode.Gun)
            {
                var switchCH = CrossHair.ins.gameObject.GetComponent<SwitchCrossHair>();
                switchCH.ShowOldImage(false);
                // When unscoped, gun mode restores the SwitchCrossHair target size, and other
                // modes use 260x260.
                CrossHair.ins.gameObject.GetComponent<RectTransform>().sizeDelta = switchCH.targetImageSize;
            }
            else
            {
                CrossHair.ins.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(260, 260);
            }
        }

        if (open)
        {
            CrossHair.ins.transform.localPosition = Vector3.zero;
        }

        // The camera's own field-of-view handling is banned while scoped, so the zoom value set
        // below is not overridden.
        ins.banCameraFieldOfView = open;
        ins.SetScaleAimDisplaying(isScaleAimDisplaying);
        if (open)
        {
            float fieldOfView = scaleAimFieldOfViews[scaleValue - 1];

            float 通常FOV = GameMgr.gameType == 1 ? 55 : 25;

            // Example: scope value 3 gives a field of view of 12. In game type 1 the base field of
            // view is 55, so a base sensitivity of 1 becomes 12 / 55 ≈ 0.22.
            currentSensitivity = baseSensitivity * (fieldOfView / 通常FOV);
            Debug.Log("currentSensitivity:" + currentSensitivity);
            ins.SetCameraFieldOfView(fieldOfView);
        }

        Vector3 armBowTargetLocalPosi = ArmBow.ins.transform.localPosition;
        // Pulls the arm back to z = -2 while scoped and returns it to z = -0.1 otherwise.
        armBowTargetLocalPosi.z = open?-2f:-0.1f;
        ArmBow.ins.transform.localPosition = armBowTargetLocalPosi;

        if (open)
        {
            float scale = scaleAimScopeScales[scaleValue - 1];
            scope.localScale = new Vector3(scale, scale, scale);
        }
        else
        {
            // A zero scale hides the scope model when the scope is closed.
            scope.localScale = new Vector3(0, 0, 0);
        }
    }

    Sequence seq1;
    void ShowOpenScaleAimFailTip()
    {
        // Any running tip is jumped to its end before a new one starts. Each tip fades in for 0.5
        // s, holds for 2 s and fades out for 0.5 s.
        if (seq1 != null && !seq1.IsComplete())
        {
            seq1.Complete();
        }

        seq1 = DOTween.Sequence();
        seq1.Append(text1.DOFade(1, 0.5f));
        seq1.AppendInterval(2);
        seq1.Append(text1.DOFade(0, 0.5f));
    }

    void closeScaleAim()
    {
        // aimScaleValue is kept here; the next successful open overwrites it.
        btnScaleAim.GetComponentInChildren<Image>().material = null;
        scaleAimOn = false;

        onCloseScaleAimSuccess();
    }


    bool scaleShootOn;
    bool isScaleAimDisplaying;


    [NonSerialized]
    public int shootScaleValue = 1;

    //开庆功香槟
    bool openScaleShoot()
    {
        // Uses the first equipped type-2 prop and copies its scaleValue into shootScaleValue.
        PropInfo propInfoScaleShoot = getScaleShootProp();
        if (propInfoScaleShoot != null)
        {
            btnScaleShoot.GetComponentInChildren<Image>().material = outlight;
            var config = propInfoScaleShoot.config as PropScaleShoot;
            shootScaleValue = config.scaleValue;
            scaleShootOn = true;

            onOpenScaleShootSuccess();
            return true;
        }

        return false;
    }

    Sequence seq2;
    void ShowOpenScaleShootFailTip()
    {
        if (seq2 != null && !seq2.IsComplete())
        {
            seq2.Complete();
        }

        seq2 = DOTween.Sequence();
        seq2.Append(text2.DOFade(1, 0.5f));
        seq2.AppendInterval(2);
        seq2.Append(text2.DOFade(0, 0.5f));
    }

    void closeScaleShoot()
    {
        btnScaleShoot.GetComponentInChildren<Image>().material = null;
        // Closing resets the shoot scale to 1.
        shootScaleValue = 1;
        scaleShootOn = false;

        onCloseScaleShootSuccess();
    }


    PropInfo getScaleShootProp()
    {
        // Returns the first equipped type-2 prop, or null, which LoadMyRecord and openScaleShoot
        // use as "not available".
        var propInfos = PropMgr.ins.ListForEquipped();
        foreach (var propInfo in propInfos)
        {
            if (propInfo.config.type == 2)
            {
                return propInfo;
            }
        }
        return null;
    }
}
