using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelnoVel;

/// <summary>
/// The wait for an online PK room. By the flags set right after Create it joins a friend's or a
/// rematch room, invites a friend or the last opponent, or else queues for a random match; when
/// the server pairs the room it loads the game scene of the match type.
/// </summary>
public class PKMatchingView : MonoBehaviour
{
    public static PKMatchingView ins;

    public Text timeText;
    public Button btnBack;

    [NonSerialized] public bool isFriendPKInviter;
    [NonSerialized] public int targetInvitePlayerID;
    [NonSerialized] public bool isFriendPKInvitee;
    [NonSerialized] public string targetJoinRoomKey;
    [NonSerialized] public bool isTryAgainInvitee;
    [NonSerialized] public string targetJoinTryAgainRoomKey;
    [NonSerialized] public bool banBackBtnLogic;
    /// <summary>Sent with invites, so a rejection finds the view that sent it.</summary>
    [NonSerialized] public string viewUUID = Guid.NewGuid().ToString();
    public Action eventOnRejectPKInvite;

    bool isTryAgainInviter;
    float waitTime;

    public static PKMatchingView Create()
    {
        return Instantiate(Resources.Load<GameObject>("Prefabs/Views/PKMatchingView")).GetComponent<PKMatchingView>();
    }

    public void InitForInviterToTryAgain()
    {
        isTryAgainInviter = true;
    }

    void Awake()
    {
        ins = this;
        btnBack.onClick.AddListener(OnClick_Back);
    }

    void Start()
    {
        PKComp pkComp = Singleton<PKComp>.Instance;
        if (isFriendPKInvitee)
        {
            pkComp.acceptFriendGamePK(targetJoinRoomKey);
        }
        else if (isTryAgainInvitee)
        {
            pkComp.acceptOtherTryAgainGamePK(targetJoinTryAgainRoomKey);
        }
        else if (isFriendPKInviter)
        {
            pkComp.inviteFriendGamePK(targetInvitePlayerID, viewUUID);
        }
        else if (isTryAgainInviter)
        {
            pkComp.inviteOtherTryAgainGamePK(viewUUID);
        }
        else
        {
            pkComp.randomMatch();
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
        waitTime += Time.deltaTime;
        timeText.text = TimeUtil.GetTimeStr(waitTime, false);
    }

    public void OnClick_Back()
    {
        if (banBackBtnLogic)
        {
            return;
        }
        AudioMgr.ins.PlayBtn();
        // Only the random queue holds a place on the server; invites simply lapse.
        if (!isFriendPKInvitee && !isTryAgainInvitee && !isFriendPKInviter && !isTryAgainInviter)
        {
            Singleton<PKComp>.Instance.cancelRandomMatch();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// The room is set (key, players, this player's seat); online archery plays in scene Game,
    /// the hunts in GameChallenge.
    /// </summary>
    public void EnterGameSceneOnMatchSuccess()
    {
        GlobalData.pkMatchType = PKMatchType.OnlinePK;
        GameMgr.gameType = GlobalData.matchGameType;
        SceneManager.LoadScene(GlobalData.matchGameType == 9 ? "Game" : "GameChallenge");
    }
}
