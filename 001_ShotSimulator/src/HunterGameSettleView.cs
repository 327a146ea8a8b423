/*
 * Shows the result screen of a hunt challenge and routes the player to a rematch, the next level
 * or home. Start settles the current ChallengeGameMode and hides the Win or Fail panel according
 * to the first result entry. It may save progress, reports the winner of an online match and wires
 * the buttons. TryAgain and the next-level button both reload the GameChallenge scene, passing the
 * level through the static ChallengeGameMode.enterNextLevel; an online rematch opens a matching
 * view instead. Going home first shows the analysis result view and loads Home only from its
 * callback.
 */
using DG.Tweening;
using VelnoVel;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HunterGameSettleView : MonoBehaviour
{
    /// <summary>
    /// Gates online rematch invites; when CanPass refuses, TryAgain shows a tip and sends nothing.
    /// </summary>
    Throttler throttlerTryAgainOnline = new Throttler(3000);

    void Start()
    {
        ChallengeGameMode gameMode = (ChallengeGameMode)GameMgr.ins.gameMode;
        var gameRes = gameMode.Settle()[0].ToString();
        if (gameRes == "胜利")
        {
            // Progress is saved only for solo play outside train mode.
            if (GlobalData.pkMatchType == PKMatchType.None && !UserSettings.ins.trainMode)
            {
                LoginMgr.myUserInfo.SetChallengeLevelPass(GameMgr.gameType, gameMode.currentlevel);
                LoginMgr.myUserInfo.Save();
            }

            transform.Find("Fail").gameObject.SetActive(false);
            AudioMgr.ins.PlayWin();
        }
        else if (gameRes == "失败")
        {
            transform.Find("Win").gameObject.SetActive(false);
        }

        transform.Find("Btns/Btn1").GetComponent<Button>().onClick.AddListener(TryAgain);
        transform.Find("Btns/Btn3").GetComponent<Button>().onClick.AddListener(BackHome);

        this.CheckOpenNextLevelBtn(gameMode, gameRes);

        if (GlobalData.pkMatchType == PKMatchType.OnlinePK && gameRes == "胜利")
        {
            ChallengeGameModeLocalPK gameMode1 = (ChallengeGameModeLocalPK)gameMode;
            HunterGamePlayerScoreCounter scoreCounter = gameMode1.getHunterGamePlayerScoreCounter();
            // 2 stands for a tie: it stays only when neither player's hit score is higher, for
            // example 5 against 5.
            int winUserIndex = 2;
            if (scoreCounter.hitScores[0] > scoreCounter.hitScores[1])
            {
                winUserIndex = 0;
            }
            else if (scoreCounter.hitScores[1] > scoreCounter.hitScores[0])
            {
                winUserIndex = 1;
            }

            // Upload errors are caught and logged, so the game-over flags and hook below still
            // run.
            try
            {
                Singleton<RankComp>.Instance.uploadPKGameRes(winUserIndex);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }

        if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
        {
            if (SocketPlayer.ins)
            {
                SocketPlayer.ins.isGameOver = true;
            }
        }

        SimulateMouseController.ins?.AddOpenLocker("NotGame");

        GameOverInterface.OnGameOver(GameMgr.gameType);
    }

    void CheckOpenNextLevelBtn(ChallengeGameMode gameMode, string gameRes)
    {
        var NextLevelBtn = base.transform.Find("Btns/Btn2");

        if (GlobalData.pkMatchType != PKMatchType.None)
        {
            NextLevelBtn.gameObject.SetActive(false);
            return;
        }

        // Example: a win at level 3 shows the button, and its click stores "4"; a win at level 5
        // hides the button.
        bool canGotoNext = gameRes == "胜利" && gameMode.currentlevel < 5;

        NextLevelBtn.gameObject.SetActive(canGotoNext);
        if (canGotoNext)
        {
            NextLevelBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                ChallengeGameMode.enterNextLevel = (gameMode.currentlevel + 1).ToString();
                TryAgain();
            });
        }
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

            PKMatchingView pKMatchingView = PKMatchingView.Create();
            pKMatchingView.InitForInviterToTryAgain();
            // If the invite is turned down, the matching view's back button logic is disabled and
            // the player is sent home after a delay.
            pKMatchingView.eventOnRejectPKInvite += () =>
            {
                pKMatchingView.banBackBtnLogic = true;
                DoTweenUtil.CallDelay(2, GoHomeLogic);
            };
        }
        else
        {
            // Filled only when the next-level button has not already set it, so a plain replay
            // reloads the current level.
            if (GlobalData.pkMatchType == PKMatchType.None && ChallengeGameMode.enterNextLevel == null)
            {
                ChallengeGameMode.enterNextLevel = ((ChallengeGameMode)GameMgr.ins.gameMode).currentlevel.ToString();
            }

            SceneManager.LoadScene("GameChallenge");
            AudioMgr.bNeedPlayStartAudio = true;
        }


    }

    public void BackHome()
    {
        AudioMgr.ins.PlayBtn();

        GoHomeLogic();
    }

    void GoHomeLogic()
    {
        ((ChallengeGameMode)GameMgr.ins.gameMode).gameMgr.userGameAnalyse.showResultView(() =>
        {
            SceneManager.LoadScene("Home");
        });
    }
}
