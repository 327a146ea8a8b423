/*
 * Runs a mode-select menu that registers with the menu-back list and the top bar while alive. Its
 * static instance is cleared on destroy only if it still points here. GoTo routes each of three
 * target strings either to another view or straight into the Game scene.
 */
using System.Collections.Generic;
using DG.Tweening;
using JCEngineCore;
using VelnoVel;
using VelnoVel.Localization;
using Newtonsoft.Json.Linq;
using SRF;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameStartView : ViewBase, MenuBackInterface
{
    #region LifeCycle

    public static GameStartView ins = null;

    private void Start()
    {
        ins = this;
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
        TopBarView.NeedShowIt(this);
    }

    private void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
        TopBarView.DontNeedShowIt(this);
    }

    public bool OnMenuBack()
    {
        ViewMgr.Instance.DestroyView<GameStartView>();
        return true;
    }
    
    #endregion

    #region 按钮事件

    /// <summary>
    /// An unknown target only plays the click sound. The time-limited case sets gameType to 1 and
    /// loads the scene with no further view.
    /// </summary>
    public void GoTo(string target)
    {
        AudioMgr.ins.PlayBtn();
        switch (target)
        {
            case "闯关":
                GlobalDataTemp.pkMatchType = PKMatchType.None;
                ViewMgr.Instance.ShowView<ChallengeOptionView>();
                break;
            case "限时":
                GlobalData.pkMatchType = PKMatchType.None;
                GameMgr.gameType = 1;
                SceneManager.LoadScene("Game");
                break;
            case "PK":
                GlobalDataTemp.pkMatchType = PKMatchType.LocalPK;
                ViewMgr.Instance.ShowView<RoleSelectView>();
                break;
        }
    }
    
    public void Back()
    {
        AudioMgr.ins.PlayBtn();
        ViewMgr.Instance.DestroyView<GameStartView>();
    }

    #endregion
}
