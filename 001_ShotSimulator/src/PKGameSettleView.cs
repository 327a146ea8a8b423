using System;
using VelnoVel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The end of PK archery, local or online: per player (children counted from 1) Win or Draw as
/// the mode's Settle gives them (a loss shows neither) and the match points. An online match's
/// result goes to the season ranking. Again replays a local match, or invites the online
/// opponent to a rematch; home shows the play record first.
/// </summary>
public class PKGameSettleView : MonoBehaviour
{
    /// <summary>
    /// Limits online rematch invites to one per 3000 ms.
    /// </summary>
    Throttler throttlerTryAgainOnline = new Throttler(3000);

    void Start()
    {
        GameMode gameMode = GameMgr.ins.gameMode;
        string[] gameRes = (string[])gameMode.Settle();
        int[] totalScores = gameMode is PKGameMode_OnlinePK online ? online.gameLogic.totalScores : ((PKGameMode)gameMode).totalScores;
        for (int i = 1; i <= 2; i++)
        {
            transform.Find("Win" + i).gameObject.SetActive(gameRes[i - 1] == "胜利");
            transform.Find("Draw" + i).gameObject.SetActive(gameRes[i - 1] == "平局");
            transform.Find("Score" + i + "/Text").GetComponent<Text>().text = totalScores[i - 1].ToString();
        }

        if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
        {
            // The winner's room index, or 2 for a draw; both players send it, the room key keeps it
            // once.
            int winUserIndex = Array.IndexOf(gameRes, "胜利");
            // A failed upload is logged so the rest of the screen setup still runs.
            try
            {
                Singleton<RankComp>.Instance.uploadPKGameRes(winUserIndex < 0 ? 2 : winUserIndex);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
            if (SocketPlayer.ins)
            {
                SocketPlayer.ins.isGameOver = true;
            }
        }

        SimulateMouseController.ins?.AddOpenLocker("NotGame");

        GameOverInterface.OnGameOver(GameMgr.gameType);
    }

    public void TryAgain()
    {
        AudioMgr.ins.PlayBtn();

        if (GameAssistUI.ins)
        {
            GameAssistUI.ins.recordPlayerRecordsWhenGameTryAgain();
        }

        if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
        {
            if (!throttlerTryAgainOnline.CanPass())
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("操作过于频繁"));
                return;
            }

            // An online rematch is an invite; on rejection the back button is locked and home
            // follows after 2 seconds.
            PKMatchingView pKMatchingView = PKMatchingView.Create();
            pKMatchingView.InitForInviterToTryAgain();
            pKMatchingView.eventOnRejectPKInvite += () =>
            {
                pKMatchingView.banBackBtnLogic = true;
                DoTweenUtil.CallDelay(2, GoHomeLogic);
            };
        }
        else
        {
            SceneManager.LoadScene("Game");
        }
    }

    public void BackHome()
    {
        AudioMgr.ins.PlayBtn();

        GoHomeLogic();
    }

    void GoHomeLogic()
    {
        GameMgr.ins.userGameAnalyse.showResultView(() =>
        {
            SceneManager.LoadScene("Home");
        });
    }
}
