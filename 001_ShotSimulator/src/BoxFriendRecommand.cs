/*
 * Fills a scrolling list with recommended players fetched from the server each time the panel is
 * enabled. The list content's child named "Item" is a hidden template: Awake hides it, every row
 * is cloned from it, and every clear loop starts at index 1, which keeps the template only while
 * it sits at child index 0. Each row's add button sends a friend request for that row's user id
 * and then disables itself.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BoxFriendRecommand : MonoBehaviour
{
    private void Awake()
    {
        GetFriendRecommendItemPrefab().SetActive(false);
    }

    private void OnEnable()
    {
        Refresh();
    }

    private Transform GetFriendRecommendItemParent()
    {
        return transform.Find("ScrollView/Viewport/Content");
    }

    private GameObject GetFriendRecommendItemPrefab()
    {
        return GetFriendRecommendItemParent().Find("Item").gameObject;
    }

    private void Refresh()
    {
        // Object.Destroy is deferred to the end of the frame, so childCount does not shrink while
        // this loop runs and each index from 1 upward is visited once.
        for (var i = 1; i < GetFriendRecommendItemParent().childCount; i++)
            Destroy(GetFriendRecommendItemParent().GetChild(i).gameObject);

        System.Action<JArray> callback = list =>
        {
            // Rows are cleared again when the response arrives, so rows built from any earlier
            // response are dropped before this list is laid out.
            for (var ii = 1; ii < GetFriendRecommendItemParent().childCount; ii++)
                Destroy(GetFriendRecommendItemParent().GetChild(ii).gameObject);

            if (list.Count > 0)
                foreach (var item in list)
                {
                    var userID = item.Value<int>("id");
                    var avatarID = item.Value<int>("avatarID");
                    var avatarUrl = item.Value<string>("avatarUrl");
                    var nickname = item.Value<string>("nickname");
                    var online = item.Value<bool>("online");
                    var offlineTime = item.Value<long>("offlineTime");
                    var playCount = item.Value<int>("playCount");

                    var itemUI = Instantiate(GetFriendRecommendItemPrefab(), GetFriendRecommendItemParent());
                    itemUI.SetActive(true);
                    // Rows are named by user id; for example, id 1024 gives a row named "1024".
                    itemUI.name = userID.ToString();

                    RoleMgr.SetAvatarToImage(itemUI.transform.Find("Avatar/Sprite").GetComponent<Image>(), avatarID,
                        avatarUrl);
                    itemUI.transform.Find("Name").GetComponent<Text>().text = nickname;
                    itemUI.transform.Find("PlayTogether").GetComponent<Text>().text =
                        string.Format(TextAutoLanguage2.GetTextByKey("friend_record_play-again-count"), playCount);

                    var btnYes = itemUI.transform.Find("BtnAdd").GetComponent<Button>();
                    btnYes.onClick.RemoveAllListeners();
                    // userID is declared inside the loop, so each handler captures its own row's
                    // id. Disabling the button stops repeat requests from the same row.
                    btnYes.onClick.AddListener(delegate
                    {
                        AudioMgr.ins.PlayBtn();
                        UserPlayer.ins.call("friendComp.requestAddFriend", userID);
                        btnYes.interactable = false;
                    });
                }
            else
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("没有可推荐的好友"));
        };
        ((JCEngineCore.JCEntity)UserPlayer.ins).call("friendComp.getFriendRecommendList", null, callback);
        PopupMgr.ins.ClearAllTip();
    }
}
