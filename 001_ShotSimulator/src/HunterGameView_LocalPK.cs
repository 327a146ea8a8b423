/*
 * Shows the two-player PK scoreboard and whose turn it is, for both local and online matches.
 * Awake takes the mode's score counter and fills both score slots from GlobalData: role IDs for
 * local play, matched avatars and nicknames for online play. Update then polls the mode every
 * frame. On a turn change it refreshes the current player's avatar and name; otherwise it updates
 * that player's shot-ready timer. It also redraws changed scores, marks eliminated players in wolf
 * challenges and hides the turn panel at game over.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HunterGameView_LocalPK : MonoBehaviour
{
    ChallengeGameModeLocalPK gameModeLocalPK;
    HunterGamePlayerScoreCounter scoreCounter;
    /// <summary>
    /// Last scores drawn, one per slot; Update redraws a slot only when the counter's value differs
    /// from this cache.
    /// </summary>
    int[] hitScores = new int[2];
    /// <summary>
    /// Latches each player's death, so the die icons are switched on once and never switched off
    /// here.
    /// </summary>
    bool[] dieList = new bool[2];

    void Awake()
    {
        gameModeLocalPK = (ChallengeGameModeLocalPK)GameMgr.ins.gameMode;
        scoreCounter = gameModeLocalPK.getHunterGamePlayerScoreCounter();

        if (GlobalData.pkMatchType == PKMatchType.LocalPK)
        {
            InitRenderPlayerInfo_Local(0, GlobalData.localPK_playerRoleIDs[0], 0);
            InitRenderPlayerInfo_Local(1, GlobalData.localPK_playerRoleIDs[1], 0);
        }
        else if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
        {
            MatchPlayerInfo playerInfo1 = GlobalData.matchPlayerInfos[0];
            MatchPlayerInfo playerInfo2 = GlobalData.matchPlayerInfos[1];

            InitRenderPlayerInfo_Online(0, playerInfo1.avatarID, playerInfo1.avatarUrl, playerInfo1.nickname, 0);
            InitRenderPlayerInfo_Online(1, playerInfo2.avatarID, playerInfo2.avatarUrl, playerInfo2.nickname, 0);
        }
    }

    /// <summary>
    /// Starts at -1, which matches no player index, so the first Update always fills the current
    /// player panel.
    /// </summary>
    int curPlayerIndex = -1;
    void Update()
    {
        if (gameModeLocalPK.GetCurrentPlayIndex() != curPlayerIndex)
        {
            curPlayerIndex = gameModeLocalPK.GetCurrentPlayIndex();

            string playerName = null;
            Image avatarImg = transform.Find("CurrentPlayer/Avatar").GetComponent<Image>();
            if (GlobalData.pkMatchType == PKMatchType.LocalPK)
            {
                playerName = RoleMgr.GetRoleInfo(GlobalData.localPK_playerRoleIDs[curPlayerIndex], avatarImg);

            }
            else if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
            {
                int avatarID = GlobalData.matchPlayerInfos[curPlayerIndex].avatarID;
                string avatarUrl = GlobalData.matchPlayerInfos[curPlayerIndex].avatarUrl;
                RoleMgr.SetAvatarToImage(avatarImg, avatarID, avatarUrl);

                playerName = GlobalData.matchPlayerInfos[curPlayerIndex].nickname;
            }
            TextEllipsis.SetTextWithEllipsis(transform.Find("CurrentPlayer/Name").GetComponent<Text>(), playerName);
        }
        else
        {
            // The timer is updated only on frames without a turn change, so it lags a switch by
            // one frame.
            var (time, maxTime) = gameModeLocalPK.GetSingleShootReadyTime();
            transform.Find("CurrentPlayer/Progress").GetComponent<Image>().fillAmount = time / maxTime;
            transform.Find("CurrentPlayer/Time").GetComponent<Text>().text = TimeUtil.GetTimeStr(time, true);
        }

        for (int i = 0; i < 2; i++)
        {
            if (hitScores[i] != scoreCounter.hitScores[i])
            {
                RenderScore(i, scoreCounter.hitScores[i]);
            }
        }

        if (ChallengeGameMode.IsChallengeWolf())
        {
            if (GlobalData.pkMatchType == PKMatchType.LocalPK)
            {
                // The die list comes from the wolf-mode subclass that matches the match type; the
                // cast throws if the mode object is not that subclass.
                ShowPlayerDie(((WolfHuntGameMode_LocalPK)gameModeLocalPK).playerDieList);
            }
            else if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
            {
                ShowPlayerDie(((WolfHuntGameMode_OnlinePK)gameModeLocalPK).playerDieList);
            }
        }

        if (GameMgr.ins.gameOver)
        {
            transform.Find("CurrentPlayer").gameObject.SetActive(false);
        }
    }

    void InitRenderPlayerInfo_Local(int posNum, int roleID, int score)
    {
        string playerName = RoleMgr.GetRoleInfo(roleID, transform.Find($"ScoreBox/Item{posNum}/Avatar/Sprite").GetComponent<Image>());
        TextEllipsis.SetTextWithEllipsis(transform.Find($"ScoreBox/Item{posNum}/Name").GetComponent<Text>(), playerName);

        RenderScore(posNum, score);
    }

    void InitRenderPlayerInfo_Online(int posNum, int avatarID, string avatarUrl, string nickname, int score)
    {
        RoleMgr.SetAvatarToImage(transform.Find($"ScoreBox/Item{posNum}/Avatar/Sprite").GetComponent<Image>(), avatarID, avatarUrl);
        TextEllipsis.SetTextWithEllipsis(transform.Find($"ScoreBox/Item{posNum}/Name").GetComponent<Text>(), nickname);

        RenderScore(posNum, score);
    }

    void RenderScore(int posNum, int score)
    {
        // The cache is updated before the text, so the comparison in Update stops firing for this
        // value.
        hitScores[posNum] = score;
        Text scoreText = transform.Find($"ScoreBox/Item{posNum}/Score").GetComponent<Text>();
        scoreText.text = string.Format(TextAutoLanguage2.GetTextByKey("game_challenge_pk_score"), score);
    }

    public void ShowPlayerDie(bool[] playerDieList)
    {
        // Loops over the given list but indexes the two-slot dieList and the Item0/Item1 children,
        // so at most two entries are expected.
        for (int i = 0; i < playerDieList.Length; i++)
        {
            if (playerDieList[i])
            {
                if (dieList[i] == false)
                {
                    dieList[i] = true;
                    transform.Find($"ScoreBox/Item{i}/IconDie").gameObject.SetActive(true);
                    transform.Find($"ScoreBox/Item{i}/MaskDie").gameObject.SetActive(true);
                }
            }
        }
    }
}
