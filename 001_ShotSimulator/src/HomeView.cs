/*
 * Drives the home screen. Awake adjusts panels for review mode, links the top bar's type change to
 * the challenge list and sets the bow camera field of view by device. Start registers the
 * instance, initializes Bluetooth and audio, and renders the user's name, avatar and equipment;
 * one second later it starts a Bluetooth connect. Every frame, Update polls Bluetooth and the
 * player's friend-request flag to toggle battery icons and the friend-bar tip. In the friend bar,
 * the swap button, the server requests and the two render callbacks share flag_SwapFriendAndRank,
 * and each callback drops any reply that doesn't match the tab shown.
 */
using AdaptUI;
using DG.Tweening;
using JCEngineCore;
using VelnoVel;
using Newtonsoft.Json.Linq;
using BelraLio;
using ValsaNia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static HomeView_AddLevelGridPanel;
using Color = UnityEngine.Color;
using FancyScrollView.Example06;

public class HomeView : ViewBase
{
    [SerializeField]
    private Image myAvatarSprite;

    [SerializeField]
    private Text nickNameText;

    [SerializeField]
    private GameObject[] genders;

    [SerializeField]
    private GameObject btnConnectBow;

    [SerializeField]
    private Text gameVersion;

    [SerializeField]
    private GameObject friendBarTipTop;

    [SerializeField]
    private GameObject friendBarTipBottom;

    [SerializeField]
    private GameObject bettery;

    [SerializeField]
    private GameObject betteryBar;
    
    [SerializeField]
    private GameObject bettery2;

    [SerializeField]
    private GameObject betteryBar2;

    [SerializeField]
    private HomeView_ChallengeOption challengeOption;

    [SerializeField]
    private HomeView_TopBarView topBarView;

    /// <summary>
    /// Set in Start rather than Awake, so other code sees null until this view's first frame.
    /// OnDestroy clears it only if it still points here, so a newer instance keeps its reference.
    /// </summary>
    public static HomeView ins;

    public HomeView_ChallengeOption MyChallengeOption => challengeOption;
    public HomeView_TopBarView MyTopBarView => topBarView;

    /// <summary>
    /// Last Bluetooth status seen by UpdateBtnForConnect; it starts at the enum's default value.
    /// </summary>
    BluetoothStatusEnum bowStatus;

    /// <summary>
    /// Invoked by GoTo only after GameStartView has been shown, which requires the start branch's
    /// connection check to pass.
    /// </summary>
    public Action action_OnClickStartGame;

    void Awake()
    {
        // The version label is filled but then hidden; showing it needs only SetActive(true).
        gameVersion.text = "V" + Application.version;
        gameVersion.gameObject.SetActive(false);
        // In review mode one left item and one right item are hidden, and two right-panel labels
        // get other text ids.
        if (CommonConfig.needToExamine)
        {
            transform.Find("LeftPanel/Item (1)").gameObject.SetActive(false);
            transform.Find("RightPanel/Item/Text").GetComponent<TextAutoLanguage>().SetText(1234562);
            transform.Find("RightPanel/Item (1)/Text").GetComponent<TextAutoLanguage>().SetText(1234563);
            transform.Find("RightPanel/Item (3)").gameObject.SetActive(false);
        }
        challengeOption.AddLevelInfo();

        // With this listener, each type change on the top bar refills the challenge list; it is
        // only added when both references are assigned.
        if (topBarView && challengeOption)
        {
            topBarView.onChangeTypeEvent.AddListener(challengeOption.refreshList);
        }
        // An iPad gets 40 for the bow rotation field of view; an iPhone or any other device gets
        // 25.
        switch (DeviceTypeHelper.DetectDeviceType())
        {
            case DeviceTypeHelper.DeviceType.iPhone:
                UserSettings.ins.bowRotateConvert.fieldOfView = 25;
                break;
            case DeviceTypeHelper.DeviceType.iPad:
                UserSettings.ins.bowRotateConvert.fieldOfView = 40;
                break;
            default:
                UserSettings.ins.bowRotateConvert.fieldOfView = 25;
                break;
        }
    }

    IEnumerator Start()
    {
        ins = this;

        // Index 0 puts this view first among its siblings, so later siblings draw over it.
        transform.SetSiblingIndex(0);

        BluetoothHolder.Init();
        AudioMgr.Init();
        // Paired with DontNeedShowIt in OnDestroy.
        TopBarView.NeedShowIt(this);

        // Profile widgets render only when logged in with a positive user id, or in standalone
        // mode once the player's user info has arrived; otherwise they keep their prefab content.
        if (LoginMgr.myUserInfo.id > 0 || (CommonConfig.StandaloneMode && UserPlayer.ins != null && UserPlayer.ins.hasGetUserInfo))
        {
            RenderNameOrGender();
            RenderMyAvatarSprite();
            RenderDeviceNames();
        }

        // In standalone mode the friend bar and one right-panel item with its divider are hidden,
        // and the friend list is never requested.
        if (CommonConfig.StandaloneMode)
        {
            transform.Find("FriendBar").gameObject.SetActive(false);
            transform.Find("RightPanel/Line (1)").gameObject.SetActive(false);
            transform.Find("RightPanel/Item (1)").gameObject.SetActive(false);
        }
        else {
            StartCoroutine(RefreshFriendBar());

        }

        Debug.Log("bOpenOtherView:" + bOpenOtherView.ToString());
        // The static flag is consumed here and reset, so the next home view starts with false.
        if (bOpenOtherView)
        {
            bOpenOtherView = false;
        }

        // The Bluetooth connect waits one second after the first frame and is skipped entirely
        // when Bluetooth is disabled in config.
        yield return new WaitForSeconds(1);
        if (!CommonConfig.bDisableBluetooth)
        {
            BluetoothAim.ins.HomeViewConnectBLE();
        }
    }
    /// <summary>
    /// Waits one second, then shows the home tip prefab with tip index 0.
    /// </summary>
    IEnumerator testTip()
    {
        yield return new WaitForSeconds(1);
        HomeView_Tip tip = ViewManager2.getGameObjectAndShowView("Home/HomeView_Tip").GetComponent<HomeView_Tip>();
        tip.setHomeTip(0);
    }

    private void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
        TopBarView.DontNeedShowIt(this);
    }

    // Update is called once per frame
    void Update()
    {
        // Each check below compares against a cached value or an object's active state, so UI
        // changes happen only on transitions, not every frame.
        UpdateCheckRenderFriendTip();
        UpdateBtnForConnect();
        updateBatteryStatus();
    }

    void UpdateBtnForConnect()
    {
        if ((bool)BluetoothAim.ins)
        {
            // GetStatusInfo runs only when the status differs from the last one seen.
            if (bowStatus != BluetoothAim.ins.status)
            {
                bowStatus = BluetoothAim.ins.status;
                BluetoothStatus.GetStatusInfo(BluetoothAim.ins.status);
            }
        }
    }

    /// <summary>
    /// Returns true when it has just shown the location consent dialog, meaning the caller should
    /// stop. Returns false in standalone mode, in the HeartRateBand scene, or once the saved
    /// Location-Prominent flag is 1.
    /// </summary>
    static public bool ShowProminentBeforeConnectBLE(System.Action onAgree = null)
    {
        if (CommonConfig.StandaloneMode)
        {
            return false;
        }

        if (SceneManager.GetActiveScene().name.Equals("HeartRateBand"))
        {
            return false;
        }

        if (PlayerPrefs.GetInt("Location-Prominent", 0) == 0)
        {
            var confirmView = ModalConfirmView.Show();
            confirmView.textKey = "Model_Location-Prominent";
            confirmView.onConfirmTextKey = "common_next";
            var appName = Application.productName;

            confirmView.textFormatArgs = new object[1] {
                appName
            };
            // Confirming stores the flag before onAgree runs, so the dialog isn't shown again even
            // if onAgree throws; such an exception is only logged.
            confirmView.onConfirm = () => {
                PlayerPrefs.SetInt("Location-Prominent", 1);
                try
                {
                    onAgree?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message + "\n" + e.StackTrace);
                }

			};
            return true;
        }
        return false;
    }
    /// <summary>
    /// Applies the same three checks and the same saved flag as ShowProminentBeforeConnectBLE, so
    /// agreeing in either dialog suppresses both.
    /// </summary>
    static public bool ShowProminentBeforeConnectBLE_Event(System.Action onAgree = null, System.Action onReject = null)
    {
        if (CommonConfig.StandaloneMode)
        {
            return false;
        }

        if (SceneManager.GetActiveScene().name.Equals("HeartRateBand"))
        {
            return false;
        }

        if (PlayerPrefs.GetInt("Location-Prominent", 0) == 0)
        {
            var confirmView = ModalConfirmView.Show();
            confirmView.textKey = "Model_Location-Prominent";
            confirmView.onConfirmTextKey = "common_next";
            var appName = Application.productName;

            confirmView.textFormatArgs = new object[1] {
                appName
            };
            confirmView.onConfirm = () => {
                PlayerPrefs.SetInt("Location-Prominent", 1);
                try
                {
                    onAgree?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message + "\n" + e.StackTrace);
                }

			};
            return true;
        }
        return false;
    }
    public void OnClick_ConnectBLE()
    {
        // No onAgree is passed, so when the dialog appears the connect doesn't start; the next
        // click, after agreement, reaches DoConnect.
        if (ShowProminentBeforeConnectBLE())
        {
            return;
        }
        BluetoothAim.ins.DoConnect();
    }

    public void OnClick_ShowDeviceView()
    {
        AudioMgr.ins.PlayBtn();
        ((ViewMgr)ViewMgr.Instance).ShowView<DeviceViewInfrared>();
    }

    public void RenderNameOrGender()
    {
        nickNameText.text = LoginMgr.myUserInfo.nickname;
        // Gender 2 shows the second marker and hides the first; any other value, including 0, does
        // the reverse.
        genders[LoginMgr.myUserInfo.gender == 2 ? 1 : 0].SetActive(true);
        genders[LoginMgr.myUserInfo.gender == 2 ? 0 : 1].SetActive(false);

        // Rebuilding the parent layout now lets it resize to the new nickname's width in this
        // frame instead of on a later layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(nickNameText.transform.parent.GetComponent<RectTransform>());
    }

    public void RenderMyAvatarSprite()
    {
        RoleMgr.SetAvatarToImage(myAvatarSprite, LoginMgr.myUserInfo.avatarID, LoginMgr.myUserInfo.avatarUrl);
    }

    public void RenderDeviceNames()
    {
        // Any exception is swallowed, and the two labels keep their previous text.
        try
        {
            var currentBowArrow = DeviceMgr.ins.GetCurrentBowArrowInfo();
            var arrowInfo = currentBowArrow.Item2;

            // The bow label always gets the same text id; only the arrow label comes from the
            // current pair's second item.
            transform.Find("ShowBow/Text").GetComponent<TextAutoLanguage>().SetText(200000);
            transform.Find("ShowArrow/Text").GetComponent<TextAutoLanguage>().SetText(arrowInfo.config.name);
        }
        catch (Exception)
        {
        }
    }

    public void GoTo(string target)
    {
        AudioMgr.ins.PlayBtn();
        // Targets are matched against fixed strings; an unmatched target only plays the click
        // sound.
        if (target == "开始游戏")
        {
            // The start branch requires every device to be connected in release builds and also in
            // standalone mode; the online branch below checks only in release builds.
            if (CommonConfig.isReleaseVersion || CommonConfig.StandaloneMode)
            {
                if(!BluetoothStatus.IsAllConnected())
                {
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("请先连接设备"));
                    return;
                }
            }
            
            ((ViewMgr)ViewMgr.Instance).ShowView<GameStartView>();
            action_OnClickStartGame?.Invoke();
        }
        else if (target == "联机游戏")
        {
            if (CommonConfig.isReleaseVersion)
            {
                if (!BluetoothStatus.IsAllConnected())
                {
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("请先连接设备"));
                    return;
                }
            }

            // The match type is set before the option view opens, so that view sees online PK.
            GlobalDataTemp.pkMatchType = PKMatchType.OnlinePK;
            ((ViewMgr)ViewMgr.Instance).ShowView<PKGameOptionView>();
        }
        else if (target == "我的")
        {
            // The third target opens the personal view only outside standalone mode.
            if (!CommonConfig.StandaloneMode)
            {
                ViewManager2.ShowView("Home/PersonalView");
            }
        }
    }

    /// <summary>
    /// Static, so it outlives any one home view; Start logs it and resets it to false.
    /// </summary>
    public static bool bOpenOtherView = false;
    public static string openName = "";

    /// <summary>
    /// Waits one frame, then runs the shared template setup and server request.
    /// </summary>
    IEnumerator RefreshFriendBar()
    {
        yield return null;
        // The friend tab fills the bar that RefreshFriendRankBar sets up, with the friend list.
        yield return RefreshFriendRankBar();
    }

    /// <summary>
    /// Template item cloned for each row; RefreshFriendRankBar finds and hides it once.
    /// </summary>
    GameObject friendItemPrefab;
    Transform friendBarContent;

    /// <summary>0好友 1排名</summary>
    int flag_SwapFriendAndRank = 0;
    public void RenderFriendList(JArray list)
    {

        // A reply that arrives after the user has switched to the ranking tab is dropped here.
        if (flag_SwapFriendAndRank != 0)
        {
            return;
        }

        // The loop starts at 1, so the first child stays and every other row is destroyed before
        // refilling. An empty list just leaves the bar cleared.
        for (int i = 1; i < friendBarContent.childCount; i++)
        {
            Destroy(friendBarContent.GetChild(i).gameObject);
        }

        if (list.Count > 0)
        {
            foreach (JToken item in list)
            {
                var friendID = item.Value<int>("friendID");
                var avatarID = item.Value<int>("avatarID");
                var avatarUrl = item.Value<string>("avatarUrl");
                var nickname = item.Value<string>("nickname");
                var online = item.Value<bool>("online");
                long offlineTime = item.Value<long>("offlineTime");

                GameObject itemObj = Instantiate(friendItemPrefab, friendBarContent);
                itemObj.SetActive(true);
                itemObj.name = friendID.ToString();
                RoleMgr.SetAvatarToImage(itemObj.transform.Find("Avatar").GetComponent<Image>(), avatarID, avatarUrl);
                itemObj.transform.Find("Nickname").GetComponent<Text>().text = nickname;

                var textComp = itemObj.transform.Find("Avatar/Line/Text").GetComponent<TextAutoLanguage2>();

                // The offline time and online flag choose the status text key. The color is set
                // right after: one hex value for online and another for offline.
                TimeUtil.SetOfflineTimeTextKey(offlineTime, online, textComp);
                Color c;
                if (online)
                {
                    ColorUtility.TryParseHtmlString("#12B525", out c);
                }
                else
                {
                    ColorUtility.TryParseHtmlString("#A8B2BD", out c);
                }
                textComp.GetComponent<Text>().color = c;
            }
        }
    }

    /// <summary>
    /// Sets up the template and content once, then waits each frame until login is authed and user
    /// info has arrived before asking the server for the current tab's list (friends or ranking).
    /// </summary>
    IEnumerator RefreshFriendRankBar()
    {
        if (friendItemPrefab == null)
        {
            // The Image is removed and the template deactivated so it never shows itself; clones
            // are activated when created.
            friendItemPrefab = transform.Find("FriendBar/Scroll View/Viewport/Content/Item").gameObject;
            Destroy(friendItemPrefab.GetComponent<Image>());
            friendItemPrefab.SetActive(false);
        }
        if (friendBarContent == null)
        {
            friendBarContent = transform.Find("FriendBar/Scroll View/Viewport/Content");
        }
        // Polls once per frame, with no timeout, until the player is authed and has user info.
        while (true)
        {
            if (UserPlayer.ins != null && UserPlayer.ins.loginAuthed == true && UserPlayer.ins.hasGetUserInfo)
            {
                break;
            }
            yield return null;
        }
        // The tab is read only after login is ready, and each render callback checks it again.
        if (flag_SwapFriendAndRank == 0)
        {
            UserPlayer.ins.call("friendComp.getMyFriends", null, new Action<JArray>(RenderFriendList));
        }
        else
        {
            UserPlayer.ins.call("rankComp.getFriendRankList", null, new Action<JArray>(RenderFriendRankList));
        }
    }

    void RenderFriendRankList(JArray list)
    {
        if (flag_SwapFriendAndRank != 1)
        {
            return;
        }

        for (int i = 1; i < friendBarContent.childCount; i++)
        {
            Destroy(friendBarContent.GetChild(i).gameObject);
        }

        if (list.Count > 0)
        {
            foreach (JToken item in list)
            {
                // Rank rows read id where friend rows read friendID; the value becomes the row's
                // GameObject name.
                var friendID = item.Value<int>("id");
                var avatarID = item.Value<int>("avatarID");
                var avatarUrl = item.Value<string>("avatarUrl");
                var nickname = item.Value<string>("nickname");
                var online = item.Value<bool>("online");
                long offlineTime = item.Value<long>("offlineTime");
                int rankNum = item.Value<int>("rankNum");

                GameObject itemObj = Instantiate(friendItemPrefab, friendBarContent);
                itemObj.SetActive(true);
                itemObj.name = friendID.ToString();
                RoleMgr.SetAvatarToImage(itemObj.transform.Find("Avatar").GetComponent<Image>(), avatarID, avatarUrl);
                itemObj.transform.Find("Nickname").GetComponent<Text>().text = nickname;
                var textComp = itemObj.transform.Find("Avatar/Line/Text").GetComponent<TextAutoLanguage2>();

                // Ordinal text: 21 → 21st, 23 → 23rd, 12 → 12 % 100 = 12 is in 11–13 → 12th, and
                // likewise 112 → 112th. Language 0 uses its own format with no suffix. Ranks 1, 2
                // and 3 each get their own color, and all other ranks share one.
                Action<Text> textProcesser = (t) => {
                    Color c;
                    if ((int)TextAutoLanguage2.GetLanguage() == 0)
                    {
                        t.text = string.Format("第{0}名", rankNum);
                    }
                    else
                    {
                        string result = rankNum + "";
                        bool isTeen = rankNum % 100 >= 11 && rankNum % 100 <= 13;
                        if (isTeen)
                        {
                            t.text = string.Format("{0}th", rankNum);
                        }
                        else if (result.EndsWith("1"))
                        {
                            t.text = string.Format("{0}st", rankNum);
                        }
                        else if (result.EndsWith("2"))
                        {
                            t.text = string.Format("{0}nd", rankNum);
                        }
                        else if (result.EndsWith("3"))
                        {
                            t.text = string.Format("{0}rd", rankNum);
                        }
                        else
                        {
                            t.text = string.Format("{0}th", rankNum);
                        }
                    }
                    if (rankNum == 1)
                    {
                        ColorUtility.TryParseHtmlString("#F0E68C", out c);
                    }
                    else if (rankNum == 2)
                    {
                        ColorUtility.TryParseHtmlString("#E0FFFF", out c);
                    }
                    else if (rankNum == 3)
                    {
                        ColorUtility.TryParseHtmlString("#CD8162", out c);
                    }
                    else
                    {
                        ColorUtility.TryParseHtmlString("#EEE5DE", out c);
                    } 
                    t.color = c;
                };
                // Text and color aren't written directly here; the handler is added to the
                // component's onApplyToNext event.
                textComp.onApplyToNext += textProcesser;
            }
        }
    }

    /// <summary>
    /// Flips between the friend tab (0) and the rank tab (1), relabels the top frame button and
    /// requests the new tab's list.
    /// </summary>
    public void OnClick_SwapFriendAndRank()
    {
        AudioMgr.ins.PlayBtn();
        if (flag_SwapFriendAndRank == 0)
        {
            flag_SwapFriendAndRank = 1;
            transform.Find("FriendBar/FrameBtnTop").GetComponentInChildren<TextAutoLanguage2>().SetTextKey("rank_title");
        }
        else if (flag_SwapFriendAndRank == 1)
        {
            flag_SwapFriendAndRank = 0;
            transform.Find("FriendBar/FrameBtnTop").GetComponentInChildren<TextAutoLanguage2>().SetTextKey("friend_title");
        }
        RefreshFriendBarAccordingCurrentBar();
    }
    /// <summary>
    /// Both branches end in RefreshFriendRankBar; the friend branch just waits one frame first.
    /// </summary>
    public void RefreshFriendBarAccordingCurrentBar()
    {
        if (flag_SwapFriendAndRank == 0)
        {
            StartCoroutine(RefreshFriendBar());
        }
        else if (flag_SwapFriendAndRank == 1)
        {
            StartCoroutine(RefreshFriendRankBar());
        }
    }
    /// <summary>
    /// Opens FriendView or RankView depending on the current tab.
    /// </summary>
    public void OnClick_ShowDetail()
    {
        AudioMgr.ins.PlayBtn();
        if (flag_SwapFriendAndRank == 0)
        {
            ((ViewMgr)ViewMgr.Instance).ShowView<FriendView>();
		}
        else if (flag_SwapFriendAndRank == 1)
        {
            ((ViewMgr)ViewMgr.Instance).ShowView<RankView>();
        }
    }

    /// <summary>
    /// Cached values: the tip objects are touched only when the friend-request flag or the tab
    /// differs from these. They start as false and 0, so until one of them changes the tips keep
    /// their prefab state.
    /// </summary>
    bool _old_hasFriendRequest = false;
    int _old_flag_SwapFriendAndRank;

    void UpdateCheckRenderFriendTip()
    {
        if (UserPlayer.ins == null)
        {
            return;
        }
        if (UserPlayer.ins.tempData.hasFriendRequest == _old_hasFriendRequest && flag_SwapFriendAndRank == _old_flag_SwapFriendAndRank)
        {
            return;
        }

        _old_hasFriendRequest = UserPlayer.ins.tempData.hasFriendRequest;
        _old_flag_SwapFriendAndRank = flag_SwapFriendAndRank;


        // The top tip shows only on the rank tab and the bottom tip only on the friend tab, each
        // only while a friend request is pending.
        friendBarTipTop.SetActive(flag_SwapFriendAndRank == 1 && UserPlayer.ins.tempData.hasFriendRequest);
        friendBarTipBottom.SetActive(flag_SwapFriendAndRank == 0 && UserPlayer.ins.tempData.hasFriendRequest);
    }

    public void RenderBattery(int deviceID, int value)
    {
        // The battery value is a percent: 75 → fillAmount 0.75.
        betteryBar.GetComponent<Image>().fillAmount = value / 100f;
    }

    public void RenderBattery2()
    {
        // The second player's battery is read from BluetoothAim and scaled the same way.
        int batteryLeft = BluetoothAim.ins.get2PBattery();
        betteryBar2.GetComponent<Image>().fillAmount = batteryLeft / 100f;
    }
    
    /// <summary>
    /// Moves both battery icons under the container of the top bar's current button, skipping any
    /// icon that isn't assigned.
    /// </summary>
    public void UpdateParent()
    {
        TopBarButtonInfo btnInfo = topBarView.GetCurrentTopBarButtonInfo();
        if (bettery != null)
        {
            bettery.transform.SetParent(btnInfo.container.transform);
        }

        if (bettery2 != null)
        {
            bettery2.transform.SetParent(btnInfo.container.transform); 
        }
    }

    /// <summary>
    /// The main icon follows BluetoothAim's own status (ConnectSuccess). The second icon follows
    /// the second-player helper's BelraLio status (Connected).
    /// </summary>
    void updateBatteryStatus()
    {
        if(BluetoothAim.ins == null)
        {
            return;
        }
        if (BluetoothAim.ins.status == BluetoothStatusEnum.ConnectSuccess)
        {
            // Reparenting happens only when the icon turns on, so the icon lands in whichever top
            // bar button is current at that moment.
            if (!bettery.activeSelf)
            {
                TopBarButtonInfo btnInfo = topBarView.GetCurrentTopBarButtonInfo();
                bettery.transform.SetParent(btnInfo.container.transform); 
                    bettery.SetActive(true);
            }
            
        }
        else if(bettery.activeSelf)
        {
            bettery.SetActive(false);
        }
        if(BluetoothAim.ins.getValsaNiaHelper2P() != null && BluetoothAim.ins.getValsaNiaHelper2P().GetBluetoothStatus() == BelraLio.BluetoothStatusEnum.Connected)
        {
            if (!bettery2.activeSelf)
            {
                TopBarButtonInfo btnInfo = topBarView.GetCurrentTopBarButtonInfo();
                bettery2.transform.SetParent(btnInfo.container.transform); 
                bettery2.SetActive(true);
            }
            
        }
        else if (bettery2.activeSelf)
        {
            bettery2.SetActive(false);
        }
    }
}
