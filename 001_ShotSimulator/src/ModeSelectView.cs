using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using VelnoVel;

/// <summary>
/// Asks how the game GameMgr.judgmentGameType (1 archery, 3 to 5 the hunts) is played: alone, two
/// players on this device, or online. The opener sets the is-show flags right after ShowView.
/// </summary>
public class ModeSelectView : ViewBase, MenuBackInterface
{
    public static ModeSelectView ins;

    /// <summary>
    /// Whether the two-player choices are offered at all; each one also needs its own flag.
    /// </summary>
    [NonSerialized] public bool isShowButton;
    [NonSerialized] public bool isShowLocalPKBtn;
    [NonSerialized] public bool isShowNetworkPKBtn;

    [SerializeField] private GameObject btnLocalPK;
    [SerializeField] private GameObject btnNetworkPK;

    void Awake()
    {
        ins = this;
    }

    void Start()
    {
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
        TopBarView.NeedShowIt(this);
        btnLocalPK.SetActive(isShowButton && isShowLocalPKBtn);
        btnNetworkPK.SetActive(isShowButton && isShowNetworkPKBtn);
    }

    void OnDestroy()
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
        ViewManager<ViewMgr>.Instance.DestroyView<ModeSelectView>();
        return true;
    }

    /// <summary>
    /// One player: archery is the timed game of scene Game, a hunt its challenge.
    /// </summary>
    public void OnClick_Single()
    {
        AudioMgr.ins.PlayBtn();
        GlobalData.pkMatchType = PKMatchType.None;
        GameMgr.gameType = GameMgr.judgmentGameType;
        SceneManager.LoadScene(GameMgr.judgmentGameType == 1 ? "Game" : "GameChallenge");
    }

    /// <summary>
    /// Two players on this device pick their roles first.
    /// </summary>
    public void OnClick_LocalPK()
    {
        AudioMgr.ins.PlayBtn();
        GlobalDataTemp.pkMatchType = PKMatchType.LocalPK;
        ViewManager<ViewMgr>.Instance.ShowView<RoleSelectView>();
    }

    /// <summary>
    /// Online: archery matches as game type 9, the hunts 3 to 5 as 10 to 12.
    /// </summary>
    public void OnClick_NetworkPK()
    {
        AudioMgr.ins.PlayBtn();
        GlobalDataTemp.pkMatchType = PKMatchType.OnlinePK;
        GlobalDataTemp.matchGameType = GameMgr.judgmentGameType == 1 ? 9 : GameMgr.judgmentGameType + 7;
        ViewManager<ViewMgr>.Instance.ShowView<PKMatchView>();
    }

    public void back()
    {
        AudioMgr.ins.PlayBtn();
        ViewManager<ViewMgr>.Instance.DestroyView<ModeSelectView>();
    }
}
