/*
 * Arranges the home bottom bar at startup. Children named in a fixed list are kept and reordered
 * to that list's order, and any other child is hidden. In standalone mode three of the kept
 * buttons are greyed out and made non-interactive. The public click handlers play the button sound
 * and open the connect, settings, guide, shop, social or ranking views.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoVel;
using ValsaNia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public class HomeView_BottomBarView : MonoBehaviour
{
    void Start ()
    {
        // Key order is the display order. SortChildObjects fills the values, and a value stays
        // null for any name with no matching child.
        var actionMap = new Dictionary<string, Transform>
        {
            { "IconConnect", null },  
            { "IconGuider", null },
            { "IconFriend", null },
            { "IconRank", null },
            { "IconSetUp", null }
        };
        SortChildObjects(actionMap);
        if (CommonConfig.StandaloneMode)
        {
            DisableButtonInteractivity(actionMap, new List<string> { "IconGuider","IconFriend","IconRank"});
        }
    }
    private void DisableButtonInteractivity(Dictionary<string, Transform> actionMap, List<string> buttonNames)
    {
        foreach (var buttonName in buttonNames)
        {
            // Names with no matching child, or not in the map at all, are skipped.
            if (actionMap.TryGetValue(buttonName, out Transform btnTransform) && btnTransform != null)
            {
                var image = btnTransform.GetComponent<UnityEngine.UI.Image>();
                if (image != null)
                {
                    // Greyed tint: each RGB channel is 200/255 and alpha is 130/255, about half
                    // transparent.
                    image.color = new Color(200f / 255f, 200f / 255f, 200f / 255f, 130f / 255f);
                }

                var button = btnTransform.GetComponent<UnityEngine.UI.Button>();
                if (button != null)
                {
                    button.interactable = false;
                }
            }
        }
    }
    private void SortChildObjects(Dictionary<string, Transform> actionMap)
    {
        foreach (Transform child in transform)
        {
    
            // 更新字典中的按钮映射
            if (actionMap.ContainsKey(child.name))
            {
                actionMap[child.name] = child;
            }
            else
            {
                child.gameObject.SetActive(false); // 隐藏不在配置项中的子物体

            }
            
        }

        // 按配置项顺序重新设置子物体的层级
        var sortedChildren = actionMap.Values.Where(child => child != null).ToList();
        // Relies on the dictionary returning values in insertion order. Nulls are removed first,
        // so if IconGuider is absent the other four take indices 0 to 3; hidden children end up
        // after them.
        for (int i = 0; i < sortedChildren.Count; i++)
        {
            sortedChildren[i].SetSiblingIndex(i);
        }
    }
    public void GoToConnect()
    {
        Debug.Log("进入连接页面");
        AudioMgr.ins.PlayBtn();
        ((ViewMgr)ViewMgr.Instance).ShowView<DeviceViewInfrared>();
        
        
    }
    public void GoToSetup()
    {
        
        AudioMgr.ins.PlayBtn();
        ViewManager2.getGameObjectAndShowView("Home/SettingsView").GetComponent<ValsaNia.SettingsView>().ShowBoxSound(true);
    }
    public void GoToShop()
    {
        AudioMgr.ins.PlayBtn();
        // If a ShopView instance already exists, only the click sound plays.
        if (ShopView.ins)
        {
            return;
        }
        ((ViewMgr)ViewMgr.Instance).ShowView<ShopView>();

        
    }
    public void GoToGuider()
    {
        AudioMgr.ins.PlayBtn();
        ViewManager2.getGameObjectAndShowView("Home/SettingsView").GetComponent<ValsaNia.SettingsView>().OnClick_BtnNewUser();
    }
    /// <summary>
    /// Only plays the click sound.
    /// </summary>
    public void GoToNewUser()
    {
        AudioMgr.ins.PlayBtn();
    }
    public void GoToFriends()
    {
        Debug.Log("进入好友页面");
        AudioMgr.ins.PlayBtn();
        ViewManager2.ShowView("Home/SocialView");
    }
    public void GoToRanking()
    {
        Debug.Log("进入排名页面");
        AudioMgr.ins.PlayBtn();
        ViewManager2.ShowView("Home/RankingView");
    }
}
