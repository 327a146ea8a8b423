/*
 * Hosts the ranking screen. A left panel chooses global or country scope, which is stored as
 * currentBtnIndex (0 or 1) and read by BoxRankList, and any change refreshes that list. The view
 * also registers with the menu-back controller for its lifetime.
 */
using System.Collections.Generic;
using VelnoVel;
using VelnoVel.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public class RankingView : MonoBehaviour, MenuBackInterface
{
    [SerializeField] Transform panelLeftContent;
    private int _btnIndex = 0;

    // Start is called before the first frame update
    void Start()
    {
        // Added in Start and removed in OnDestroy, so the back controller only holds live views.
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
    }

    private void OnDestroy()
    {
        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
    }

    public bool OnMenuBack()
    {
        ViewManager2.HideView("Home/RankingView");
        return true;
    }

    public void OnClick_PanelLeftItem(Transform target)
    {
        foreach (Transform item in panelLeftContent)
        {
            if (item == target)
            {
                item.Find("Text").GetComponent<Text>().fontStyle = FontStyle.Bold;
                item.Find("Text").GetComponent<Text>().color = Color.white;
                // Only a tab that was not already lit plays the sound and reloads the list.
                bool oldSel = item.Find("LightMask").gameObject.activeSelf;
                item.Find("LightMask").gameObject.SetActive(true);
                if (!oldSel)
                {
                    AudioMgr.ins.PlayBtn();
                    ShowBox(item.name);
                }
            }
            else
            {
                item.Find("Text").GetComponent<Text>().fontStyle = FontStyle.Normal;
                item.Find("Text").GetComponent<Text>().color = Color.gray;
                item.Find("LightMask").gameObject.SetActive(false);
            }
        }
    }

    public int currentBtnIndex
    {
        get { return _btnIndex; }
    }

    private void ShowBox(string itemName)
    {
        // Any other name keeps the previous index but still triggers a refresh.
        if (itemName == "BtnGlobalRanking")
        {
            _btnIndex = 0;
        }
        else if (itemName == "BtnCountryRanking")
        {
            _btnIndex = 1;
        }
        RefreshBoxRankList();
    }

    public void RefreshBoxRankList()
    {
        // Uses the first BoxRankList under this view; GetComponentInChildren skips inactive
        // objects by default and returns null if none is active.
        GetComponentInChildren<BoxRankList>().Refresh();
    }

    public void OnClick_Back()
    {
        AudioMgr.ins.PlayBtn();
        ViewManager2.HideView("Home/RankingView");
    }
}
