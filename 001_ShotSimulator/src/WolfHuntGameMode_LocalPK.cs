/*
 * Runs a two-player hot-seat wolf hunt on one device. Both players share the base game's single hp
 * field, and each player's own value lives in playerHpList, swapped in and out whenever the turn
 * passes. The turn passes in three cases: base.DoNextShoot reports a new shot while the opponent
 * still has hp, the 30-second ready countdown in Update expires, or hp reaches zero before an
 * arrow has left the bow. Each switch saves the current hp, flips the index, loads the other
 * player's hp, bans the bow and spawns a fresh ready view for the new player.
 */
using JCUtils;
using System;
using UnityEngine;
using UnityEngine.UI;
using o0NetLib;
using Newtonsoft.Json;

public class WolfHuntGameMode_LocalPK : WolfHuntGameMode, ChallengeGameModeLocalPK
{
    public int currentPlayerIndex;
    /// <summary>
    /// Starting hp of players 0 and 1. Only the inactive player's entry is current, because the
    /// active player's hp sits in the base hp field until NextPlayer writes it back.
    /// </summary>
    int[] playerHpList = new int[] { 20, 20 };

    public bool[] playerDieList = new bool[2];

    // ready 倒计时
    float singleShootReadyTime = 30f;
    /// <summary>
    /// Value the countdown resets to on every switch; both values are reported to the UI through
    /// GetSingleShootReadyTime.
    /// </summary>
    float singleShootReadyTimeMax = 30f;

    // is shoot out
    bool hasShootOut;

    // 玩家得分计数器
    HunterGamePlayerScoreCounter hunterGamePlayerScoreCounter;

    public WolfHuntGameMode_LocalPK(GameMgr gameMgr) : base(gameMgr)
    {
        this.hunterGamePlayerScoreCounter = new HunterGamePlayerScoreCounter(this);
        InitByCurPlayerIndex();

        // 监听发射弓箭
        GameEventCenter.ins.onBowArrowShootOut += (a, b) => {
            // Marks the current shot's arrow as in flight, so the hp-zero handler leaves the turn
            // switch to DoNextShoot, which clears the flag again.
            hasShootOut = true;
        };

        onHpZero += () => {
            playerDieList[currentPlayerIndex] = true;

            // An arrow is already out, so DoNextShoot runs after it and decides between switching
            // and game over.
            if (hasShootOut)
            {
                return;
            }

            if (IsOtherPlayerNotDie())
            {
                // 申请切换到下一个玩家
                ArmBow.ins.readyShoot();
                NextPlayerFinal();
            }
            else
            {
                // 所有玩家死亡, 结束游戏
                AnnounceGameOver();
            }
        };
    }

    public override void Start()
    {
        // 初始化狼活动盒子
        GameMgr.ins.transform.Find("WolfActGrid").gameObject.SetActive(true);

        SetLevel(5);

        this.AddHuntGameView();

        // 设置游戏界面
        gameMgr.transform.Find("HunterGameView_LocalPK").gameObject.SetActive(true);

        // 添加 ready 界面
        this.AddReadyView();
    }

    //
    public override void Update()
    {
        base.Update();

        if (gameMgr.gameOver || pauseTimeCounting)
        {
            return;
        }

        // 对手死亡, 不需要倒计时
        if (!IsOtherPlayerNotDie())
        {
            // With the opponent out, the live player keeps the bow, so the countdown is held at
            // its maximum instead of forcing a switch.
            this.singleShootReadyTime = this.singleShootReadyTimeMax;
            return;
        }

        // 处理倒计时
        this.singleShootReadyTime -= Time.deltaTime;
        // Time ran out: readyShoot is called before the switch, and the other player then starts
        // with the full 30 seconds.
        if (this.singleShootReadyTime <= 0f)
        {
            // 应该切换选手
            ArmBow.ins.readyShoot();
            NextPlayerFinal();
        }

    }

    // 返回 true 表示确实下一轮了
    public override bool DoNextShoot()
    {
        // Cleared at the start of each shot so that a later hp-zero event handles the switch
        // itself again.
        hasShootOut = false;

        // 判断 gameover.
        if (IsAllPlayerDie())
        {
            // Ends the game only when the opponent's stored hp and the live hp are both at or
            // below zero, for example 0 and -2, and reports no new round.
            AnnounceGameOver();
            return false;
        }

        if (base.DoNextShoot())
        {
            // 对手没死，切换对手.
            if (IsOtherPlayerNotDie())
            {
                // Alternates only while the opponent can still play; otherwise the same player
                // shoots again.
                NextPlayerFinal();
            }

            return true;
        }

        return false;
    }

    #region HUD

    // 添加 ready 界面
    void AddReadyView()
    {
        GameObject readyViewPref = Resources.Load<GameObject>("Prefabs/Views/PKGameReadyView_Challenge");
        GameObject readyView = GameObject.Instantiate<GameObject>(readyViewPref);
        PKGameReadyView_Challenge readyView_Challenge = readyView.GetComponent<PKGameReadyView_Challenge>();
        // The new view is told whose turn it is; one is created on start and another on every
        // switch.
        readyView_Challenge.currentPlayerIndex = this.currentPlayerIndex;
    }

    #endregion

    #region 切换玩家
    /// <summary>
    /// Order matters: NextPlayer runs first, so the bow ban and the ready view apply to the new
    /// player's index.
    /// </summary>
    void NextPlayerFinal()
    {
        this.NextPlayer();
        this.BanBowReady();
        this.AddReadyView();
    }

    void NextPlayer()
    {
        // Saves the live hp into the outgoing player's slot before the index changes; without it,
        // damage taken this turn would be lost.
        RecordByCurPlayerIndex();

        this.currentPlayerIndex = GetNextPlayerIndex();
        InitByCurPlayerIndex();

        this.singleShootReadyTime = this.singleShootReadyTimeMax;
    }

    int GetNextPlayerIndex()
    {
        // Flips between the two players: 0 gives 1 and 1 gives 0.
        return (this.currentPlayerIndex + 1) % 2;
    }

    bool IsAllPlayerDie()
    {
        return this.playerHpList[this.GetNextPlayerIndex()] <= 0 && this.hp <= 0; // 对手, 当前玩家
    }

    bool IsOtherPlayerNotDie()
    {
        return this.playerHpList[this.GetNextPlayerIndex()] > 0; // 对手
    }

    #endregion

    #region 解决app切换后台不刷新显示问题

    void InitByCurPlayerIndex()
    {
        // Loads the active player's hp into the shared base field. It also runs from the
        // constructor, when FindObjectOfType can return null and the redraw is skipped.
        hp = playerHpList[this.currentPlayerIndex];

        var huntGameView = UnityEngine.Object.FindObjectOfType<HunterGameView>();
        if (huntGameView)
        {
            huntGameView.RenderHPImmediate();
        }
    }

    void RecordByCurPlayerIndex()
    {
        playerHpList[this.currentPlayerIndex] = this.hp;
    }

    #endregion

    #region ChallengeGameModeLocalPK 接口方法

    public int GetCurrentPlayIndex()
    {
        return this.currentPlayerIndex;
    }

    public (float, float) GetSingleShootReadyTime()
    {
        return (this.singleShootReadyTime, this.singleShootReadyTimeMax);
    }

    public HunterGamePlayerScoreCounter getHunterGamePlayerScoreCounter()
    {
        return this.hunterGamePlayerScoreCounter;
    }

    #endregion
}
