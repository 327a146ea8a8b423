using System;
using UnityEngine;

/// <summary>
/// Play record of one game: the time from its start and the shots taken. At the end it is sent to
/// the server's play-time analysis and shown in the game result view.
/// </summary>
public class UserGameAnalyse
{
    protected int gameType;
    protected float startTime;
    protected int shootingCount;
    bool uploaded;

    public UserGameAnalyse(int gameType)
    {
        this.gameType = gameType;
        startTime = Time.realtimeSinceStartup;
    }

    public void onShootEvent()
    {
        shootingCount++;
    }

    /// <summary>
    /// The local and online PK forms are named as their game, and the test mode of scene Game as
    /// archery: 0, 2, 9 as 1; 6, 10 as 3; 7, 11 as 4; 8, 12 as 5.
    /// </summary>
    static int NamedGameType(int gameType)
    {
        switch (gameType)
        {
            case 0: case 2: case 9: return 1;
            case 6: case 10: return 3;
            case 7: case 11: return 4;
            case 8: case 12: return 5;
            default: return gameType;
        }
    }

    /// <summary>
    /// Sends the record once, then shows it; the view's back button closes it and runs onBack.
    /// </summary>
    public void showResultView(Action onBack)
    {
        int playTime = (int)(Time.realtimeSinceStartup - startTime);
        if (!uploaded)
        {
            uploaded = true;
            UserPlayer.ins?.call("UserGameAnalyseComp.uploadUserGameAnalyse", gameType, playTime, shootingCount);
        }
        GameObject go = ViewManager2.getGameObjectAndShowView(ViewManager2.Path_GameResultView);
        GameResultView view = go.GetComponent<GameResultView>();
        view.setGameResultInfo(TextureMgr.ins.GetGameInfos(NamedGameType(gameType)).textId, playTime, shootingCount);
        view.OnBackClicked = () =>
        {
            ViewManager2.HideView(ViewManager2.Path_GameResultView);
            onBack?.Invoke();
        };
    }
}
