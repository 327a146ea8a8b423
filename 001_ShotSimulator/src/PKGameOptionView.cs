using VelnoVel;

/// <summary>
/// Picks the game of an online match (the home "联机游戏" button), then opens the match view.
/// </summary>
public class PKGameOptionView : ViewBase, MenuBackInterface
{
    void Start()
    {
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
        TopBarView.NeedShowIt(this);
    }

    void OnDestroy()
    {
        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
        TopBarView.DontNeedShowIt(this);
    }

    public bool OnMenuBack()
    {
        ViewManager<ViewMgr>.Instance.DestroyView<PKGameOptionView>();
        return true;
    }

    /// <summary>
    /// gameType 1 is archery (matched as 9), 3 to 5 the hunts (matched as 10 to 12).
    /// </summary>
    public void SelectGame(int gameType)
    {
        AudioMgr.ins.PlayBtn();
        GlobalDataTemp.pkMatchType = PKMatchType.OnlinePK;
        GlobalDataTemp.matchGameType = gameType == 1 ? 9 : gameType + 7;
        ViewManager<ViewMgr>.Instance.ShowView<PKMatchView>();
    }

    public void back()
    {
        AudioMgr.ins.PlayBtn();
        ViewManager<ViewMgr>.Instance.DestroyView<PKGameOptionView>();
    }
}
