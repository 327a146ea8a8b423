/*
 * Sends season results through UserPlayer.ins.call, reading the room and player data that
 * PKComp.onGamePKMatchSuccess stored in GlobalData.
 */
using VelnoVel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class RankComp:Singleton<RankComp>
{
    public void uploadPKGameRes(int gameRes)
    {
        // Both players' IDs are sent in room order, index 0 then 1, so matchPlayerInfos must hold
        // two entries.
        UserPlayer.ins.call("rankComp.uploadSeasonPKGameRes",
            GlobalData.roomKey, GlobalData.matchGameType,
            GlobalData.matchPlayerInfos[0].playerID, GlobalData.matchPlayerInfos[1].playerID,
            gameRes);
    }
    public void uploadSinglePlayerGameRes(int score)
    {
        UserPlayer.ins.call("rankComp.uploadSeasonSinglePlayerGameRes", GlobalData.singlePlayerGameType, score);
    }
}
