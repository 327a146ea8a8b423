/*
 * Client side of player-versus-player matchmaking. Outgoing requests pass through
 * UserPlayer.ins.call under "pkComp.*" names and carry the local player's MatchPlayerInfo built
 * from LoginMgr.myUserInfo. The on* methods store match results and show invite and rejection
 * notices. An invite notice appears only when the current scene and matching view allow it, and
 * accepting one opens a PKMatchingView set up with the room key and sets GlobalData's match and
 * game type. A match success writes the room key, player list, local index and PK server URL into
 * GlobalData and CommonConfig, where inviteOtherTryAgainGamePK and RankComp read them later.
 */
using VelnoVel;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Timers;
public class PKComp:Singleton<PKComp>
{
    public void randomMatch()
    {
        MatchPlayerInfo playerInfo = CreateMyMatchPlayerInfo();
        // GlobalData.matchGameType is sent with the request, so it must already hold the chosen
        // game type.
        UserPlayer.ins.call("pkComp.randomMatch", playerInfo, GlobalData.matchGameType);
    }
    public void cancelRandomMatch()
    {
        // Cancelling sends only the local user's ID, with no game type or room.
        UserPlayer.ins.call("pkComp.cancelRandomMatch", LoginMgr.myUserInfo.id);
    }
    public void inviteFriendGamePK(int targetID, string inviterViewUUID)
    {
        MatchPlayerInfo playerInfo = CreateMyMatchPlayerInfo();
        // inviterViewUUID lets a later rejection find its sender: onRejectPKInvite compares the
        // UUID it receives with the open view's viewUUID.
        UserPlayer.ins.call("pkComp.inviteFriendGamePK", playerInfo, GlobalData.matchGameType, targetID, inviterViewUUID);
    }

    /// <summary>
    /// 接受好友PK的邀请
    /// </summary>
    public void acceptFriendGamePK(string roomKey)
    {
        MatchPlayerInfo playerInfo = CreateMyMatchPlayerInfo();
        UserPlayer.ins.call("pkComp.acceptFriendGamePK", playerInfo, roomKey);
    }
    /// <summary>
    /// 邀请对手再战
    /// </summary>
    /// <param name="inviterViewUUID"></param>
    public void inviteOtherTryAgainGamePK(string inviterViewUUID)
    {
        // With two players, the opponent is the other slot: index 0 gives 1, and index 1 gives 0.
        // This relies on matchPlayerInfos from onGamePKMatchSuccess holding two entries.
        int curPlayerIndexInRoom = (GlobalData.playerIndexInRoom + 1)%2;
        MatchPlayerInfo opponent = GlobalData.matchPlayerInfos[curPlayerIndexInRoom];
        MatchPlayerInfo playerInfo = CreateMyMatchPlayerInfo();
        UserPlayer.ins.call("pkComp.inviteOtherTryAgainGamePK", playerInfo, GlobalData.matchGameType, opponent.playerID, inviterViewUUID);
    }
    /// <summary>
    /// 拒绝游戏内与对手再战的邀请
    /// </summary>
    /// <param name="roomKey"></param>
    public void rejectPKInvite(string roomKey)
    {
        UserPlayer.ins.call("pkComp.rejectPKInvite", roomKey);
    }
    /// <summary>
    /// 接受游戏内与对手再战加入房间继续游戏
    /// </summary>
    /// <param name="roomKey"></param>
    public void acceptOtherTryAgainGamePK(string roomKey)
    {
        MatchPlayerInfo playerInfo = CreateMyMatchPlayerInfo();
        UserPlayer.ins.call("pkComp.acceptOtherTryAgainGamePK", playerInfo, roomKey);
    }
    private MatchPlayerInfo CreateMyMatchPlayerInfo()
    {
        // LoginMgr.myUserInfo is read at call time, so it must be set before any PK request and
        // each request carries the current profile.
        UserInfo userInfo = LoginMgr.myUserInfo;
        return new MatchPlayerInfo(userInfo.id, userInfo.avatarID, userInfo.avatarUrl, userInfo.nickname);
    }
    public void onGamePKMatchSuccess(List<MatchPlayerInfo> playerInfoList,int playerIndexInRoom,string roomKey,string pkServerURL)
    {
        // These globals are overwritten on every match success and are read later by rematch
        // invites and RankComp.uploadPKGameRes.
        GlobalData.roomKey = roomKey;
        GlobalData.matchPlayerInfos = playerInfoList;
        GlobalData.playerIndexInRoom = playerIndexInRoom;
        CommonConfig.gamePKServerWsURL = pkServerURL;
        // The game scene is entered only if a matching view is open. Otherwise the match data is
        // stored and nothing more happens.
        if (PKMatchingView.ins)
        {
            PKMatchingView.ins.EnterGameSceneOnMatchSuccess();
        }
    }
    public void onInviteFriendGamePK(MatchPlayerInfo matchPlayerInfo,int gameType,string roomKey)
    {
        string title = GetPKTypeName(gameType);
        // Game types without a label in GetPKTypeName are dropped here, with no notice and no
        // rejection sent.
        if (title == null)
        {
            return;
        }
        string text = TextAutoLanguage2.GetTextByKey("tip_pk_friend-invite-join") + title;
        Action acceptAction = () =>
        {
            // Checked again when the player accepts, because the scene or the matching view may
            // have changed since the notice appeared.
            if (CanShowFriendInviteOrMatch())
            {
                PKMatchingView pKMatchingView = PKMatchingView.Create();
                pKMatchingView.isFriendPKInvitee = true;
                pKMatchingView.targetJoinRoomKey = roomKey;
                GlobalData.pkMatchType = PKMatchType.OnlinePK;
                GlobalData.matchGameType = gameType;
            }
            else
            {
                // The tip appears only when a matching view is open. Outside Home with no view
                // open, accepting does nothing.
                if (PKMatchingView.ins)
                {
                    PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("当前正处于匹配状态，无法接受好友PK邀请！"));
                }
            }
        };
        Action rejectAction = () =>
        {
            rejectPKInvite(roomKey);
        };

        // Invites that arrive outside Home or while matching is under way are ignored entirely,
        // and rejectPKInvite is not called for them.
        if (CanShowFriendInviteOrMatch())
        {
            // The same reject action fills both trailing callback slots, so either of those paths
            // sends rejectPKInvite with this room key.
            PopupMgr.ins.ShowPKInviteNotice(matchPlayerInfo.avatarID, matchPlayerInfo.avatarUrl, matchPlayerInfo.nickname, text, acceptAction, rejectAction, rejectAction);
        }
    }
    public void onInviteOtherTryAgainGamePK(MatchPlayerInfo matchPlayerInfo, int gameType, string roomKey)
    {
        string title = GetPKTypeName(gameType);
        if (title == null)
        {
            return;
        }
        string text = TextAutoLanguage2.GetTextByKey("tip_pk_invite-try-again") + title;
        Action acceptAction = () =>
        {
            // Re-checked at accept time against the inviter. Unlike the friend invite, a refusal
            // always shows a tip here.
            if (CanShowTryAgainInviteOrMatch(matchPlayerInfo))
            {
                PKMatchingView pKMatchingView = PKMatchingView.Create();
                pKMatchingView.isTryAgainInvitee = true;
                pKMatchingView.targetJoinTryAgainRoomKey = roomKey;
                GlobalData.pkMatchType = PKMatchType.OnlinePK;
                GlobalData.matchGameType = gameType;
            }
            else
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("目前状态下，无法接受该邀请！"));
            }
        };
        Action rejectAction = () =>
        {
            rejectPKInvite(roomKey);
        };

        // Example: during an online PK, in a scene whose name starts with "Game", an invite from
        // the current opponent shows a notice even though the scene is not Home. The same invite
        // from someone outside the room does not.
        if (CanShowTryAgainInviteOrMatch(matchPlayerInfo))
        {
            PopupMgr.ins.ShowPKInviteNotice(matchPlayerInfo.avatarID, matchPlayerInfo.avatarUrl, matchPlayerInfo.nickname, text, acceptAction, rejectAction, rejectAction);
        }
    }
    public void onRejectPKInvite(string inviterViewUUID)
    {
        // The tip always appears. The view's event fires only when its viewUUID equals the
        // inviter's, so a rejection aimed at an earlier matching view leaves the current one
        // untouched.
        PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("对方拒绝了你的邀请"));

        PKMatchingView view = PKMatchingView.ins;
        if (!view) return;

        if (view.viewUUID != inviterViewUUID) return;

        view.eventOnRejectPKInvite?.Invoke();
    }
    private string GetPKTypeName(int gameType)
    {
        string title = null;

        // Only these four game types have a label. Any other value returns null, and the invite
        // handlers treat that as an unsupported invite.
        switch (gameType)
        {
            case (int)GameType.timeAttack:
                title = TextAutoLanguage2.GetTextByKey("tip_pk_gametype_1");
                break;
            case (int)GameType.markXSec:
                title = TextAutoLanguage2.GetTextByKey("tip_pk_gametype_2");
                break;
            case (int)GameType.MarkXShotPerRoundXTimes:
                title = TextAutoLanguage2.GetTextByKey("tip_pk_gametype_3");
                break;
            case (int)GameType.hit20:
                title = TextAutoLanguage2.GetTextByKey("tip_pk_gametype_4");
                break;
        }

        return title;
    }
    bool CanShowFriendInviteOrMatch()
    {
        // True only in the Home scene with no matching view open.
        return !PKMatchingView.ins && SceneManager.GetActiveScene().name == "Home";
    }
    bool CanShowTryAgainInviteOrMatch(MatchPlayerInfo inviterInfo)
    {
        // Either condition is enough. The in-game path needs an online PK, a scene whose name
        // begins with "Game", and an inviter whose playerID appears in the stored room players.
        bool canShowInInHome = !PKMatchingView.ins && SceneManager.GetActiveScene().name == "Home";
        bool canShowInGame = false;
        if(GlobalData.pkMatchType == PKMatchType.OnlinePK)
        {
            if(SceneManager.GetActiveScene().name.StartsWith("Game"))
            {
                foreach(var player in GlobalData.matchPlayerInfos)
                {
                    if(inviterInfo.playerID == player.playerID) 
                    {
                        canShowInGame = true;
                        break;
                    }
                }
            }
        }
        
        return canShowInInHome || canShowInGame;
    }
}
