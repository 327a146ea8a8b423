/*
 * Shows pending friend requests fetched from the server whenever the panel is enabled, one row per
 * requester, cloned from the hidden "Item" template. Ignoring or agreeing sends the decision with
 * the requester's id, removes the row, and recomputes the shared tempData.hasFriendRequest flag
 * from the rows that remain. Unlike the recommendation and search lists, the response callback
 * does not clear rows itself; clearing happens once, when Refresh starts.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BoxFriendRequest : MonoBehaviour
{
    /// <summary>
    /// Becomes true once an agree button is used in this panel and is not reset anywhere here.
    /// </summary>
    private bool _hasAcceptAnyFriends; // 是否已同意任何请求

    private void Awake()
    {
        GetFriendRequestItemPrefab().SetActive(false);
    }

    private void OnEnable()
    {
        Refresh();
    }

    private Transform GetFriendRequestItemParent()
    {
        return transform.Find("ScrollView/Viewport/Content");
    }

    private GameObject GetFriendRequestItemPrefab()
    {
        return GetFriendRequestItemParent().Find("Item").gameObject;
    }

    private void Refresh()
    {
        // Destroy is deferred, so childCount stays fixed during this loop and every row after the
        // template at index 0 is removed.
        for (var i = 1; i < GetFriendRequestItemParent().childCount; i++)
            Destroy(GetFriendRequestItemParent().GetChild(i).gameObject);

        System.Action<JArray> callback = list =>
        {
            if (list.Count > 0)
                foreach (var item in list)
                {
                    var otherID = item.Value<int>("otherID");
                    var avatarID = item.Value<int>("avatarID");
                    var avatarUrl = item.Value<string>("avatarUrl");
                    var nickname = item.Value<string>("nickname");
                    var online = item.Value<bool>("online");
                    var offlineTime = item.Value<long>("offlineTime");

                    var itemUI = Instantiate(GetFriendRequestItemPrefab(), GetFriendRequestItemParent());
                    itemUI.SetActive(true);
                    itemUI.name = otherID.ToString();

                    RoleMgr.SetAvatarToImage(itemUI.transform.Find("Avatar/Sprite").GetComponent<Image>(), avatarID,
                        avatarUrl);
                    itemUI.transform.Find("Name").GetComponent<Text>().text = nickname;

                    var btnNo = itemUI.transform.Find("BtnIgnore").GetComponent<Button>();
                    btnNo.onClick.RemoveAllListeners();
                    btnNo.onClick.AddListener(delegate
                    {
                        AudioMgr.ins.PlayBtn();
                        // The first argument to decideAddFriend carries the decision: false here,
                        // true for agree.
                        UserPlayer.ins.call("friendComp.decideAddFriend", false, otherID);
                        Destroy(itemUI);
                        // Destroy is deferred, so the row just removed still counts. childCount -
                        // 1 is the number of rows before removal, and more than one means another
                        // row remains. For example, the template plus two rows gives 3, and 3 - 1
                        // = 2 > 1, so the flag is true; with one row, 2 - 1 = 1, so it is false.
                        UserPlayer.ins.tempData.hasFriendRequest = GetFriendRequestItemParent().childCount - 1 > 1;
                    });
                    var btnYes = itemUI.transform.Find("BtnAgree").GetComponent<Button>();
                    btnYes.onClick.RemoveAllListeners();
                    btnYes.onClick.AddListener(delegate
                    {
                        AudioMgr.ins.PlayBtn();
                        UserPlayer.ins.call("friendComp.decideAddFriend", true, otherID);
                        Destroy(itemUI);
                        _hasAcceptAnyFriends = true;
                        UserPlayer.ins.tempData.hasFriendRequest = GetFriendRequestItemParent().childCount - 1 > 1;
                    });
                }
            else
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("好友请求列表为空"));
        };
        ((JCEngineCore.JCEntity)UserPlayer.ins).call("friendComp.getFriendRequestList", null, callback);
        PopupMgr.ins.ClearAllTip();
    }
}
