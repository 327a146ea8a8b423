/*
 * Runs a four-tab friends panel: the player's friends, incoming friend requests, recommended
 * players and a player search. Awake looks up the tab buttons and hides every box along with its
 * "Item" template row. Start subscribes to the temporary player data for the request badge and
 * selects the tab at firstBtnTabsIndex. Selecting a tab hides all boxes, shows one and asks the
 * server for a list through UserPlayer.ins.call; the reply callback clones the template once per
 * entry. Deleting or accepting friends sets flags that make OnDestroy ask the home view to refresh
 * its friend bar.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using JCEngineCore;
using VelnoVel;
using Newtonsoft.Json.Linq;
using ScratchCardAsset;
using SRF;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class FriendView : ViewBase, MenuBackInterface
{
    #region Views

    [SerializeField]
    private GameObject myFriendBox; // 我的好友
    [SerializeField]
    private GameObject friendRequestBox; // 好友请求
    [SerializeField]
    private GameObject friendRecommendBox; // 推荐好友
    [SerializeField]
    private GameObject searchPlayerBox; // 查找玩家
    [NonSerialized]
    public int firstBtnTabsIndex = 0; // 初始默认选中的标签

    /// <summary>
    /// Set by the delete handler only after the server reports success; OnDestroy reads it together
    /// with the flag below.
    /// </summary>
    private bool _hasDeleteAnyFriends;
    /// <summary>
    /// Set as soon as an accept is sent, without waiting for a server result.
    /// </summary>
    private bool _hasAcceptAnyFriends;

    #endregion

    #region LifeCycle

    private void Awake()
    {
        InitBtnTabs();
        InitMyFriendBox();
        InitFriendRequestBox();
        InitFriendRecommendBox();
        InitSearchPlayerBox();
    }

    public override void OnShowView(object[] args)
    {
        // Acts only on exactly two arguments tagged "setFirstBtnTabsIndex"; anything else leaves
        // the index at 0. Start reads the index, so it takes effect only if it is set before Start
        // runs.
        if (args.Length == 2 && (string) args[0] == "setFirstBtnTabsIndex")
        {
            this.firstBtnTabsIndex = (int) args[1];
        }
    }

    private void Start()
    {
        // OnDestroy removes this entry again, so the add and the remove must stay paired.
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
        if (UserPlayer.ins != null)
        {
            UserPlayer.ins.tempData.onUpdate += onUserPlayerTempDataUpdate;
            // Runs once right away so the badge matches the current data before any update event
            // arrives.
            onUserPlayerTempDataUpdate();
        }
        // Selecting the tab also triggers that tab's server request. The index must be 0 to 3, or
        // the array access throws.
        SetBtnTabSelected(btnTabs[firstBtnTabsIndex]);
    }

    private void OnDestroy()
    {
        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
        if (UserPlayer.ins != null)
        {
            UserPlayer.ins.tempData.onUpdate -= onUserPlayerTempDataUpdate;
        }
        // The home friend bar is refreshed only when this panel actually changed the friend list.
        if (_hasDeleteAnyFriends || _hasAcceptAnyFriends)
        {
            HomeView.ins?.RefreshFriendBarAccordingCurrentBar();
        }
    }

    public bool OnMenuBack()
    {
        ViewMgr.Instance.DestroyView<FriendView>();
        return true;
    }

    private void onUserPlayerTempDataUpdate()
    {
        try
        {
            // btnTabs[1] is the request tab, and its FriendTip child is the badge. Errors, such as
            // a missing child, are logged rather than thrown out of the event.
            UserPlayer.TempData tempData = UserPlayer.ins.tempData;
            // 好友请求
            btnTabs[1].transform.Find("FriendTip").gameObject.SetActive(tempData.hasFriendRequest);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
        }
    }

    #endregion

    #region MyFriendBox

    private void InitMyFriendBox()
    {
        // Hiding the template keeps it from ever showing as a row; only its active clones appear.
        myFriendBox.SetActive(false);
        GetMyFriendItemPrefab().SetActive(false);
    }

    private Transform GetMyFriendItemParent()
    {
        return myFriendBox.transform.Find("ScrollView/Viewport/Content");
    }

    private GameObject GetMyFriendItemPrefab()
    {
        return GetMyFriendItemParent().Find("Item").gameObject;
    }

    private void EnterMyFriendBox()
    {
        myFriendBox.SetActive(true);
        // 清空列表
        for (int i = 1; i < GetMyFriendItemParent().childCount; i++)
        {
            UnityEngine.Object.Destroy(GetMyFriendItemParent().GetChild(i).gameObject);
        }
        // Builds one row per friend, named by friend ID. In both the filled and the empty case,
        // the list is also passed to HomeView.RenderFriendList.
        Action<JArray> onGetMyFriends = (list) => {
            if (list.Count > 0)
            {
                foreach (JToken friendInfo in list)
                {
                    // 解析用户数据
                    int friendID = friendInfo.Value<int>("friendID");
                    int avatarID = friendInfo.Value<int>("avatarID");
                    string avatarUrl = friendInfo.Value<string>("avatarUrl");
                    string nickname = friendInfo.Value<string>("nickname");
                    bool online = friendInfo.Value<bool>("online");
                    long offlineTime = friendInfo.Value<long>("offlineTime");
                    
                    GameObject itemHolder = UnityEngine.Object.Instantiate(GetMyFriendItemPrefab(), GetMyFriendItemParent());
                    itemHolder.SetActive(true);
                    itemHolder.name = friendID.ToString();
                    RoleMgr.SetAvatarToImage(itemHolder.transform.Find("Avatar/Sprite").GetComponent<Image>(), avatarID, avatarUrl);
                    itemHolder.transform.Find("Name").GetComponent<Text>().text = nickname;
                    itemHolder.transform.Find("BG0").gameObject.SetActive(!online);
                    itemHolder.transform.Find("BG1").gameObject.SetActive(online);
                    Text onlineTipText = itemHolder.transform.Find("OnlineTip").GetComponent<Text>();
                    onlineTipText.text = TimeUtil.GetOfflineTimeStr(offlineTime, online);
                    onlineTipText.color = online ? Color.green : Color.gray;
                    Button btnDelete = itemHolder.transform.Find("BtnDelete").GetComponent<Button>();
                    // Clears any listeners the clone may carry from the template before binding
                    // this row's own friendID.
                    btnDelete.onClick.RemoveAllListeners();
                    btnDelete.onClick.AddListener(() =>
                    {
                        AudioMgr.ins.PlayBtn();
                        Action<bool> res = (success) => {
                            if (success)
                            {
                                _hasDeleteAnyFriends = true;
                                // The row is removed only when the server reports success, so a
                                // failed delete leaves it in place.
                                UnityEngine.Object.Destroy(itemHolder);
                            }
                        };
                        UserPlayer.ins.call("friendComp.deleteMyFriend", new object[]{friendID}, res);
                    });
                }
            }
            else
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("好友列表为空"));
            }

            // 渲染首页好友栏
            HomeView.ins?.RenderFriendList(list);
        };
        // Rows appear only when this callback runs; until then the list stays empty.
        UserPlayer.ins.call("friendComp.getMyFriends", null, onGetMyFriends);
        PopupMgr.ins.ClearAllTip();
    }
    
    #endregion

    #region FriendRequestBox

    private void InitFriendRequestBox()
    {
        friendRequestBox.SetActive(false);
        GetFriendRequestItemPrefab().SetActive(false);
    }

    private Transform GetFriendRequestItemParent()
    {
        return friendRequestBox.transform.Find("ScrollView/Viewport/Content");
    }

    private GameObject GetFriendRequestItemPrefab()
    {
        return GetFriendRequestItemParent().Find("Item").gameObject;
    }
    
    private void EnterFriendRequestBox()
    {
        friendRequestBox.SetActive(true);
        // 清空列表
        for (int i = 1; i < GetFriendRequestItemParent().childCount; i++)
        {
            UnityEngine.Object.Destroy(GetFriendRequestItemParent().GetChild(i).gameObject);
        }
        // Same row building as the friend list, with a reject button and an accept button in place
        // of delete.
        Action<JArray> onGetFriendRequestList = (list) => {
            if (list.Count > 0)
            {
                foreach (JToken friendRequestInfo in list)
                {
                    // 解析用户数据
                    int otherID = friendRequestInfo.Value<int>("otherID");
                    int avatarID = friendRequestInfo.Value<int>("avatarID");
                    string avatarUrl = friendRequestInfo.Value<string>("avatarUrl");
                    string nickname = friendRequestInfo.Value<string>("nickname");
                    bool online = friendRequestInfo.Value<bool>("online");
                    long offlineTime = friendRequestInfo.Value<long>("offlineTime");
                    
                    GameObject itemHolder = UnityEngine.Object.Instantiate(GetFriendRequestItemPrefab(), GetFriendRequestItemParent());
                    itemHolder.SetActive(true);
                    itemHolder.name = otherID.ToString();
                    RoleMgr.SetAvatarToImage(itemHolder.transform.Find("Avatar/Sprite").GetComponent<Image>(), avatarID, avatarUrl);
                    itemHolder.transform.Find("Name").GetComponent<Text>().text = nickname;
                    itemHolder.transform.Find("BG0").gameObject.SetActive(!online);
                    itemHolder.transform.Find("BG1").gameObject.SetActive(online);
                    Text onlineTipText = itemHolder.transform.Find("OnlineTip").GetComponent<Text>();
                    onlineTipText.text = TimeUtil.GetOfflineTimeStr(offlineTime, online);
                    onlineTipText.color = online ? Color.green : Color.gray;
                    // 拒绝
                    Button btnNo = itemHolder.transform.Find("BtnNo").GetComponent<Button>();
                    btnNo.onClick.RemoveAllListeners();
                    btnNo.onClick.AddListener(() =>
                    {
                        AudioMgr.ins.PlayBtn();
                        // No callback is passed, so the row is removed whatever the server
                        // answers.
                        UserPlayer.ins.call("friendComp.decideAddFriend", new object[]{false, otherID});
                        UnityEngine.Object.Destroy(itemHolder);
                        // The destroyed row still counts in childCount until the end of the frame,
                        // and so does the template. For example, template plus two rows gives 3,
                        // and 3 - 1 = 2 > 1, so the badge stays. Template plus one row gives 2,
                        // and 2 - 1 = 1, so it clears.
                        UserPlayer.ins.tempData.hasFriendRequest = GetFriendRequestItemParent().childCount - 1 > 1;
                    });
                    // 同意
                    Button btnYes = itemHolder.transform.Find("BtnYes").GetComponent<Button>();
                    btnYes.onClick.RemoveAllListeners();
                    btnYes.onClick.AddListener(() =>
                    {
                        AudioMgr.ins.PlayBtn();
                        UserPlayer.ins.call("friendComp.decideAddFriend", new object[]{true, otherID});
                        UnityEngine.Object.Destroy(itemHolder);
                        // This marks the home friend bar for a refresh in OnDestroy even if the
                        // server later rejects the accept.
                        _hasAcceptAnyFriends = true;
                        UserPlayer.ins.tempData.hasFriendRequest = GetFriendRequestItemParent().childCount - 1 > 1;
                    });
                }
            }
            else
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("好友请求列表为空"));
            }
        };
        UserPlayer.ins.call("friendComp.getFriendRequestList", null, onGetFriendRequestList);
        PopupMgr.ins.ClearAllTip();
    }
    
    #endregion

    #region FriendRecommendBox

    private void InitFriendRecommendBox()
    {
        friendRecommendBox.SetActive(false);
        GetFriendRecommendItemPrefab().SetActive(false);
    }

    private Transform GetFriendRecommendItemParent()
    {
        return friendRecommendBox.transform.Find("ScrollView/Viewport/Content");
    }

    private GameObject GetFriendRecommendItemPrefab()
    {
        return GetFriendRecommendItemParent().Find("Item").gameObject;
    }
    
    private void EnterFriendRecommendBox()
    {
        friendRecommendBox.SetActive(true);
        // 清空列表
        for (int i = 1; i < GetFriendRecommendItemParent().childCount; i++)
        {
            UnityEngine.Object.Destroy(GetFriendRecommendItemParent().GetChild(i).gameObject);
        }
        Action<JArray> onGetFriendRecommendList = (list) => {
            // Clears again when the reply arrives, so each reply replaces earlier rows instead of
            // adding to them.
            for (int i = 1; i < GetFriendRecommendItemParent().childCount; i++)
            {
                UnityEngine.Object.Destroy(GetFriendRecommendItemParent().GetChild(i).gameObject);
            }
            if (list.Count > 0)
            {
                foreach (JToken friendInfo in list)
                {
                    // 解析用户数据
                    int userID = friendInfo.Value<int>("id");
                    int avatarID = friendInfo.Value<int>("avatarID");
                    string avatarUrl = friendInfo.Value<string>("avatarUrl");
                    string nickname = friendInfo.Value<string>("nickname");
                    bool online = friendInfo.Value<bool>("online");
                    long offlineTime = friendInfo.Value<long>("offlineTime");
                    int playCount = friendInfo.Value<int>("playCount");
                    
                    GameObject itemHolder = UnityEngine.Object.Instantiate(GetFriendRecommendItemPrefab(), GetFriendRecommendItemParent());
                    itemHolder.SetActive(true);
                    itemHolder.name = userID.ToString();
                    RoleMgr.SetAvatarToImage(itemHolder.transform.Find("Avatar/Sprite").GetComponent<Image>(), avatarID, avatarUrl);
                    itemHolder.transform.Find("Name").GetComponent<Text>().text = nickname;
                    // Fills the localized template with playCount as its single format argument.
                    itemHolder.transform.Find("PlayCount").GetComponent<Text>().text = 
                        string.Format(TextAutoLanguage2.GetTextByKey("friend_record_play-again-count"), playCount);
                    itemHolder.transform.Find("BG0").gameObject.SetActive(!online);
                    itemHolder.transform.Find("BG1").gameObject.SetActive(online);
                    Text onlineTipText = itemHolder.transform.Find("OnlineTip").GetComponent<Text>();
                    onlineTipText.text = TimeUtil.GetOfflineTimeStr(offlineTime, online);
                    onlineTipText.color = online ? Color.green : Color.gray;
                    // 添加好友
                    Button btnYes = itemHolder.transform.Find("BtnAdd").GetComponent<Button>();
                    btnYes.onClick.RemoveAllListeners();
                    btnYes.onClick.AddListener(() =>
                    {
                        AudioMgr.ins.PlayBtn();
                        UserPlayer.ins.call("friendComp.requestAddFriend", new object[]{userID});
                        // Disabling the button stops repeat requests from this row. With no
                        // callback, it stays disabled even if the request fails.
                        btnYes.interactable = false;
                    });
                }
            }
            else
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("没有可推荐的好友"));
            }
        };
        UserPlayer.ins.call("friendComp.getFriendRecommendList", null, onGetFriendRecommendList);
        PopupMgr.ins.ClearAllTip();
    }
    
    #endregion

    #region SearchPlayerBox

    private void InitSearchPlayerBox()
    {
        searchPlayerBox.SetActive(false);
        GetSearchPlayerItemPrefab().SetActive(false);
    }
    
    private Transform GetSearchPlayerItemParent()
    {
        return searchPlayerBox.transform.Find("ScrollView/Viewport/Content");
    }

    private GameObject GetSearchPlayerItemPrefab()
    {
        return GetSearchPlayerItemParent().Find("Item").gameObject;
    }

    private void EnterSearchPlayerBox()
    {
        // Unlike the other tabs, this sends no request; rows come only from btnEvent_SearchPlayer.
        searchPlayerBox.SetActive(true);
        PopupMgr.ins.ClearAllTip();
    }

    private InputField GetSearchInputField()
    {
        return searchPlayerBox.transform.Find("SearchBox/InputField").GetComponent<InputField>();
    }

    /// <summary>
    /// Starts at 0, so the first search always passes the throttle.
    /// </summary>
    private long _lastSearchTime = 0;
    
    public void btnEvent_SearchPlayer()
    {
        AudioMgr.ins.PlayBtn();
        // Refuses a search that comes within 3000 timestamp units of the last accepted one. For
        // example, last at 10000 and now 12500 gives 2500 < 3000, so the search is refused.
        if (TimeUtils.GetTimestamp() - _lastSearchTime < 3000)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("操作过于频繁"));
            return;
        }
        // Recorded before the call, so a search that finds nothing still starts the wait.
        _lastSearchTime = TimeUtils.GetTimestamp();
        string input = GetSearchInputField().text;
        Action<JArray> searchCb = (list) => {
            // 清空列表
            for (int i = 1; i < GetSearchPlayerItemParent().childCount; i++)
            {
                UnityEngine.Object.Destroy(GetSearchPlayerItemParent().GetChild(i).gameObject);
            }
            if (list.Count > 0)
            {
                foreach (JToken friendInfo in list)
                {
                    // 解析用户数据
                    int userID = friendInfo.Value<int>("id");
                    int avatarID = friendInfo.Value<int>("avatarID");
                    string avatarUrl = friendInfo.Value<string>("avatarUrl");
                    string nickname = friendInfo.Value<string>("nickname");
                    bool online = friendInfo.Value<bool>("online");
                    long offlineTime = friendInfo.Value<long>("offlineTime");
                    
                    GameObject itemHolder = UnityEngine.Object.Instantiate(GetSearchPlayerItemPrefab(), GetSearchPlayerItemParent());
                    itemHolder.SetActive(true);
                    itemHolder.name = userID.ToString();
                    RoleMgr.SetAvatarToImage(itemHolder.transform.Find("Avatar/Sprite").GetComponent<Image>(), avatarID, avatarUrl);
                    itemHolder.transform.Find("Name").GetComponent<Text>().text = nickname;
                    itemHolder.transform.Find("BG0").gameObject.SetActive(!online);
                    itemHolder.transform.Find("BG1").gameObject.SetActive(online);
                    Text onlineTipText = itemHolder.transform.Find("OnlineTip").GetComponent<Text>();
                    onlineTipText.text = TimeUtil.GetOfflineTimeStr(offlineTime, online);
                    onlineTipText.color = online ? Color.green : Color.gray;
                    // 添加好友
                    Button btnYes = itemHolder.transform.Find("BtnAdd").GetComponent<Button>();
                    btnYes.onClick.RemoveAllListeners();
                    btnYes.onClick.AddListener(() =>
                    {
                        AudioMgr.ins.PlayBtn();
                        UserPlayer.ins.call("friendComp.requestAddFriend", new object[]{userID});
                        btnYes.interactable = false;
                    });
                }
            }
            else
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("没有搜索到目标玩家"));
            }
        };
        // The raw field text is sent as is, including an empty string.
        UserPlayer.ins.call("friendComp.searchPlayersByID", new object[] { input }, searchCb);
    }
    
    #endregion

    #region Back Button
    
    /// <summary>
    /// Called before any box is entered, so at most one box shows at a time.
    /// </summary>
    private void HideAllBox()
    {
        myFriendBox.SetActive(false);
        friendRequestBox.SetActive(false);
        friendRecommendBox.SetActive(false);
        searchPlayerBox.SetActive(false);
    }
    
    public void Back()
    {
        AudioMgr.ins.PlayBtn();
        // Same effect as OnMenuBack, plus the click sound.
        ViewMgr.Instance.DestroyView<FriendView>();
    }
    
    #endregion

    #region BNTabs

    /// <summary>
    /// Order matters: index 1 holds the request badge, and the indices match the cases in
    /// HandleBtnTabSelectedLogic.
    /// </summary>
    private Button[] btnTabs = new Button[4];
    /// <summary>
    /// Index 0 is the unselected sprite and index 1 the selected one; IsBtnTabSelected relies on
    /// this.
    /// </summary>
    [SerializeField]
    private Sprite[] btnTabTextures; // 按钮贴图
    
    private void InitBtnTabs()
    {
        btnTabs[0] = this.transform.Find("LineV/BtnTab0").GetComponent<Button>();
        btnTabs[1] = this.transform.Find("LineV/BtnTab1").GetComponent<Button>();
        btnTabs[2] = this.transform.Find("LineV/BtnTab2").GetComponent<Button>();
        btnTabs[3] = this.transform.Find("LineV/BtnTab3").GetComponent<Button>();
        foreach (Button btnTab in btnTabs)
        {
            // Each listener captures its own btnTab. Clicking the tab that is already selected
            // does nothing, so its list is not fetched again.
            btnTab.onClick.AddListener(() => {
                AudioMgr.ins.PlayBtn();
                if (!IsBtnTabSelected(btnTab))
                {
                    SetBtnTabSelected(btnTab);
                }
            });
        }
    }

    private bool IsBtnTabSelected(Button btn)
    {
        // The selected state is kept only in the image sprite and is compared by sprite name.
        return btn.GetComponent<Image>().sprite.name.Equals(btnTabTextures[1].name);
    }

    private void SetBtnTabSelected(Button btn)
    {
        foreach (Button btnTab in btnTabs)
        {
            btnTab.GetComponent<Image>().sprite = (btnTab == btn) ? 
                btnTabTextures[1] : btnTabTextures[0];
        }
        // 处理内容区显示
        int selectedIndex = Array.IndexOf(btnTabs, btn);
        HandleBtnTabSelectedLogic(selectedIndex);
    }
    
    private void HandleBtnTabSelectedLogic(int btnIndex)
    {
        HideAllBox();
        switch (btnIndex)
        {
            case 0:
                EnterMyFriendBox();
                break;
            case 1:
                EnterFriendRequestBox();
                break;
            case 2:
                EnterFriendRecommendBox();
                break;
            case 3:
                EnterSearchPlayerBox();
                break;
        }
    }

    #endregion
}
