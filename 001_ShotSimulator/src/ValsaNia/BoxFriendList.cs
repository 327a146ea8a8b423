/*
 * Fills a scroll list with one row per friend returned by the server, and lets each row be removed
 * after confirmation. The hidden Item child under Content is the template: Refresh clears every
 * other row, requests friendComp.getMyFriends, then clones the template for each entry and sets
 * its avatar, name and online state. Each row's delete button opens SocialView's confirm dialog,
 * whose OnConfirm sends friendComp.deleteMyFriend and destroys the row only on a true reply.
 */
using JCEngineCore;
using VelnoVel;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ValsaNia
{
    public class BoxFriendList : MonoBehaviour
    {
        /// <summary>
        /// Set when any delete succeeds; nothing in this class resets it.
        /// </summary>
        bool _hasDeleteAnyFriends;
        void Awake()
        {
            GetMyFriendItemPrefab().SetActive(false); // 隐藏原型
        }

        /// <summary>
        /// Runs each time the list becomes active, so reopening the tab fetches the list again.
        /// </summary>
        void OnEnable()
        {
            Refresh();
        }

        Transform GetMyFriendItemParent()
        {
            return transform.Find("ScrollView/Viewport/Content");
        }

        GameObject GetMyFriendItemPrefab()
        {
            return GetMyFriendItemParent().Find("Item").gameObject;
        }
        void Refresh()
        {
            // 清空列表
            for (int i = 1; i < GetMyFriendItemParent().childCount; i++)
            {
                // Starts at child 1 so the template, expected at index 0, survives. Destroy is
                // deferred to the end of the frame, so childCount stays fixed during the loop:
                // with the template plus three rows it is 4, and children 1 to 3 are destroyed.
                Destroy(GetMyFriendItemParent().GetChild(i).gameObject);
            }
            // ✅ 触发请求
            System.Action<JArray> callback = (list) =>
            {
                
                // ✅ 添加每个好友列表的item
                if (list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        int friendID = item.Value<int>("friendID");
                        int avatarID = item.Value<int>("avatarID");
                        string avatarUrl = item.Value<string>("avatarUrl");
                        string nickname = item.Value<string>("nickname");
                        bool online = item.Value<bool>("online");
                        long offlineTime = item.Value<long>("offlineTime");

                        GameObject itemGO = Instantiate(GetMyFriendItemPrefab(), GetMyFriendItemParent());
                        // Clones of the inactive template start inactive, so each one must be
                        // switched on.
                        itemGO.SetActive(true);
                        itemGO.name = friendID.ToString();
                        // 头像 替换头像
                        RoleMgr.SetAvatarToImage(itemGO.transform.Find("Avatar/Sprite").GetComponent<Image>(), avatarID, avatarUrl);
                        // 名字
                        itemGO.transform.Find("Name").GetComponent<Text>().text = nickname;

                        // ✅ 在线/离线
                        var tipName = itemGO.transform.Find("OnlineTip");
                        var ui = tipName.GetComponent<Text>();
                        var uiPointOnline = tipName.transform.Find("PointOnline").gameObject;
                        // Online rows show only the dot; offline rows hide the dot and show the
                        // text that TimeUtil builds from offlineTime.
                        if (online)
                        {
                            ui.enabled = false;
                            uiPointOnline.SetActive(true);
                        }
                        else
                        {
                            ui.enabled = true;
                            ui.text = TimeUtil.GetOfflineTimeStr(offlineTime, online);
                            uiPointOnline.SetActive(false);
                        }

                        // 删除
                        var btnDel = itemGO.transform.Find("BtnDelete").GetComponent<Button>();
                        // Clears any runtime listeners on the clone before this row's delete
                        // handler is bound.
                        btnDel.onClick.RemoveAllListeners();
                        btnDel.onClick.AddListener(delegate
                        {
                            AudioMgr.ins.PlayBtn();
                            // ShowModalConfirmDeleteFriend(true) returns the dialog component.
                            // Assigning OnConfirm replaces any handler an earlier row left there,
                            // so confirming deletes only the row clicked last.
                            GetComponentInParent<SocialView>()
                            .ShowModalConfirmDeleteFriend(true)
                            .OnConfirm = () =>
                            {
                                // ✅ 请求删除好友
                                System.Action<bool> deleteCallback = (bool res) =>
                                {
                                    if (res)
                                    {
                                        _hasDeleteAnyFriends = true;
                                        Destroy(itemGO);
                                    }
                                };
                                // friendID and itemGO are locals of this iteration, so each
                                // request and each Destroy targets only its own row.
                                UserPlayer.ins.call("friendComp.deleteMyFriend", new object[] { friendID }, deleteCallback);

                            };

                        });
                    }
                }
                else
                {
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("好友列表为空"));
                }
                // HomeView gets the same list whether or not it is empty; the call is skipped when
                // no HomeView instance exists.
                HomeView.ins?.RenderFriendList(list);

            };

            // The rows above are built only when this call invokes callback with the friend array.
            UserPlayer.ins.call("friendComp.getMyFriends", null, callback);
            
            PopupMgr.ins.ClearAllTip();
        }
    }
}
