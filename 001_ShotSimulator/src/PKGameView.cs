/*
 * Shows the PK match HUD for two players. Start fills the names and avatars once: from the matched
 * players' info online, or from the local mode's role IDs otherwise. Each frame, Update reads the
 * scores, round and shot time from the current game mode and writes them through Render. The
 * static ins gives other code the live view, and OnDestroy clears it only while it still points at
 * this instance.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD of PK archery, local or online: both players with their match points, the round, and the
/// shot clock of the player up. The child TimeoutText is faded in by the mode when a shot times
/// out.
/// </summary>
public class PKGameView : MonoBehaviour
{
    public static PKGameView ins;

    public Image avatar1P;
    public Image avatar2P;
    public Text name1P;
    public Text name2P;
    public Text score1P;
    public Text score2P;
    public Text roundText;
    public Text timeText;
    public Text TimeoutText;

    void Awake()
    {
        ins = this;
        // Keeps the text's colour and sets its alpha to 0, so the timeout text starts invisible.
        TimeoutText.color = new Color(TimeoutText.color.r, TimeoutText.color.g, TimeoutText.color.b, 0);
    }

    void Start()
    {
        if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
        {
            name1P.text = GlobalData.matchPlayerInfos[0].nickname;
            name2P.text = GlobalData.matchPlayerInfos[1].nickname;
            RoleMgr.SetAvatarToImage(avatar1P, GlobalData.matchPlayerInfos[0].avatarID, GlobalData.matchPlayerInfos[0].avatarUrl);
            RoleMgr.SetAvatarToImage(avatar2P, GlobalData.matchPlayerInfos[1].avatarID, GlobalData.matchPlayerInfos[1].avatarUrl);
        }
        else
        {
            name1P.text = RoleMgr.GetRoleInfo(PKGameMode.playerRoleIDs[0], avatar1P);
            name2P.text = RoleMgr.GetRoleInfo(PKGameMode.playerRoleIDs[1], avatar2P);
        }
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    void Update()
    {
        var mode = GameMgr.ins.gameMode;
        // Precondition: the current mode is either the online PK mode or a PKGameMode, because the
        // cast below throws for any other mode.
        if (mode is PKGameMode_OnlinePK online)
        {
            Render(online.gameLogic.totalScores, online.gameLogic.round, online.gameLogic.singleShootReadyTime);
        }
        else
        {
            var local = (PKGameMode)mode;
            Render(local.totalScores, local.round, local.singleShootReadyTime);
        }
    }

    void Render(int[] totalScores, int round, float shootReadyTime)
    {
        // Index 0 is the 1P side and index 1 the 2P side, the same order Start uses for names and
        // avatars.
        score1P.text = totalScores[0].ToString();
        score2P.text = totalScores[1].ToString();
        roundText.text = round.ToString();
        timeText.text = TimeUtil.GetTimeStr(shootReadyTime);
    }
}
