/*
 * Searches for players by the text in the search box and lists the results as rows cloned from the
 * hidden "Item" template at child index 0 of the list content. Nothing is fetched on enable; a
 * search runs only when OnClick_SearchPlayer is called, and clicks are throttled against the time
 * of the last accepted search. Each result row has an add button that sends a friend request for
 * that player and then disables itself.
 */
using VelnoVel;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BoxSearchPlayer : MonoBehaviour
{
    /// <summary>
    /// Timestamp of the last search that was sent. It starts at 0, so the first click is not
    /// throttled.
    /// </summary>
    private long _lastSearchTime;

    private void Awake()
    {
        GetSearchPlayerItemPrefab().SetActive(false);
    }

    private void OnEnable()
    {
        PopupMgr.ins.ClearAllTip();
    }

    private Transform GetSearchPlayerItemParent()
    {
        return transform.Find("ScrollView/Viewport/Content");
    }

    private GameObject GetSearchPlayerItemPrefab()
    {
        return GetSearchPlayerItemParent().Find("Item").gameObject;
    }

    private InputField GetSearchInputField()
    {
        return transform.Find("SearchBox/InputField").GetComponent<InputField>();
    }

    public void OnClick_SearchPlayer()
    {
        AudioMgr.ins.PlayBtn();

        // A click goes through only if at least 3000 TimeUtils.GetTimestamp units have passed
        // since the last accepted search. For example, a last search at 10000 and a click at 12000
        // give 2000 < 3000, so a tip is shown and _lastSearchTime stays 10000.
        if (TimeUtils.GetTimestamp() - _lastSearchTime < 3000L)
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("操作过于频繁"));
            return;
        }

        _lastSearchTime = TimeUtils.GetTimestamp();

        var searchStr = GetSearchInputField().text;

        System.Action<JArray> callback = list =>
        {
            // Old rows are cleared only when the response arrives, so previous results stay
            // visible while waiting. Deferred Destroy keeps childCount fixed during the loop.
            for (var i = 1; i < GetSearchPlayerItemParent().childCount; i++)
                Destroy(GetSearchPlayerItemParent().GetChild(i).gameObject);

            if (list.Count > 0)
                foreach (var item in list)
                {
                    var userID = item.Value<int>("id");
                    var avatarID = item.Value<int>("avatarID");
                    var avatarUrl = item.Value<string>("avatarUrl");
                    var nickname = item.Value<string>("nickname");
                    var online = item.Value<bool>("online");
                    var offlineTime = item.Value<long>("offlineTime");

                    var itemUI = Instantiate(GetSearchPlayerItemPrefab(), GetSearchPlayerItemParent());
                    itemUI.SetActive(true);
                    itemUI.name = userID.ToString();

                    RoleMgr.SetAvatarToImage(itemUI.transform.Find("Avatar/Sprite").GetComponent<Image>(), avatarID,
                        avatarUrl);
                    itemUI.transform.Find("Name").GetComponent<Text>().text = nickname;

                    var btnYes = itemUI.transform.Find("BtnAdd").GetComponent<Button>();
                    btnYes.onClick.RemoveAllListeners();
                    btnYes.onClick.AddListener(delegate
                    {
                        AudioMgr.ins.PlayBtn();
                        // userID is declared inside the loop, so each handler sends its own row's
                        // id. The button is then disabled to block repeat requests from that row.
                        UserPlayer.ins.call("friendComp.requestAddFriend", userID);
                        btnYes.interactable = false;
                    });
                }
            else
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("没有搜索到目标玩家"));
        };
        // The search text is sent unchanged, even when empty, as the single element of the
        // argument array.
        UserPlayer.ins.call("friendComp.searchPlayersByID", new object[] { searchStr }, callback);
    }
}
