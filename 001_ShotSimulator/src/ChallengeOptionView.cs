/*
 * Challenge-mode picker whose entries depend on the app area and on the pending PK match type in
 * GlobalDataTemp. For an online PK match, a selection maps the game type to a match game type and
 * opens the match view. Any other selection commits the match type and game type to GlobalData and
 * GameMgr and loads that game's scene. While alive, the view is registered with the menu-back
 * controller and asks the top bar to show.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using VelnoVel;

public class ChallengeOptionView : ViewBase, MenuBackInterface
{

    public override void OnInitView()
    {
        if(CommonConfig.AppArea == 0)
        {
            // Item1 is shown for any match type whose integer value is nonzero. Item3, and below
            // it Item4 and the fruit button, are shown only when there is no PK match.
            this.transform.Find("EntryList/Item1").gameObject.SetActive((int)GlobalDataTemp.pkMatchType != 0);
            this.transform.Find("EntryList/Item3").gameObject.SetActive(GlobalDataTemp.pkMatchType == PKMatchType.None);
        }
        else
        {
            this.transform.Find("EntryList/Item1").gameObject.SetActive(true);
            this.transform.Find("EntryList/Item3").gameObject.SetActive(false);
        }
        this.transform.Find("EntryList/Item4").gameObject.SetActive(GlobalDataTemp.pkMatchType == PKMatchType.None);
        this.transform.Find("BtnFruitMaster").gameObject.SetActive(GlobalDataTemp.pkMatchType == PKMatchType.None);
    }
    
    void Start()
    {
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
        TopBarView.NeedShowIt(this);
    }

    private void OnDestroy()
    {
        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
        TopBarView.DontNeedShowIt(this);
    }

    #region UI


    public void StartGame(int gameType)
    {
        AudioMgr.ins.PlayBtn();

        if(GlobalDataTemp.pkMatchType == PKMatchType.OnlinePK)
        {
            // Only types 3, 4 and 5 map to match types 10, 11 and 12; any other choice leaves 0.
            // No scene is loaded on this path.
            int mgt = 0;
            if (gameType == 3)
            {
                mgt = 10;
            }
            else if (gameType == 4)
            {
                mgt = 11;
            }
            else if (gameType == 5)
            {
                mgt = 12;
            }
            GlobalDataTemp.matchGameType = mgt;
            ViewManager<ViewMgr>.Instance.ShowView<PKMatchView>();
        }
        else
        {
            if(GlobalDataTemp.pkMatchType == PKMatchType.LocalPK)
            {
                // Local PK renumbers 3, 4 and 5 to 6, 7 and 8 before the scene is chosen, so those
                // types still load GameChallenge.
                if (gameType == 3)
                {
                    gameType = 6;
                }
                else if (gameType == 4)
                {
                    gameType = 7;
                }
                else if (gameType == 5)
                {
                    gameType = 8;
                }
            }
            GlobalData.pkMatchType = GlobalDataTemp.pkMatchType;
            GameMgr.gameType = gameType;
        
            if(gameType == 15)
            {
                SceneManager.LoadScene("FruitMaster");
            }
            else if(gameType == 14)
            {
                SceneManager.LoadScene("WildAttack", LoadSceneMode.Single);
            }
            else if(gameType == 13)
            {
                SceneManager.LoadScene("DuckHunter");
            }
            else
            {
                SceneManager.LoadScene("GameChallenge");
            }
        }
    }

    public void back()
    {
        AudioMgr.ins.PlayBtn();
        ViewManager<ViewMgr>.Instance.DestroyView<ChallengeOptionView>();
    }

    #endregion


     public bool OnMenuBack()
    {
        ViewManager<ViewMgr>.Instance.DestroyView<ChallengeOptionView>();
        return true;
    }
}
