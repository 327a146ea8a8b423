/*
 * Turns the flying-animal hunt into a two-player hot-seat game on one device. Start sets level 5
 * and shows the PK views. The turn then passes whenever base.DoNextShoot reports a new shot or the
 * 30-second ready countdown in Update runs out. Each switch flips the player index, resets the
 * countdown, bans the bow and shows a new ready view; there is no per-player hp.
 */
using JCUtils;
using UnityEngine;
using UnityEngine.UI;

public class YejiHuntGameMode_LocalPK : YejiHuntGameMode, ChallengeGameModeLocalPK
{
    public int currentPlayerIndex;

    // 分数
    HunterGamePlayerScoreCounter hunterGamePlayerScoreCounter;

    // ready 倒计时
    float singleShootReadyTime = 30f;
    /// <summary>
    /// Value the countdown resets to, reported to the UI together with the remaining time.
    /// </summary>
    float singleShootReadyTimeMax = 30f;

    public YejiHuntGameMode_LocalPK(GameMgr gameMgr) : base(gameMgr)
    {
        this.hunterGamePlayerScoreCounter = new HunterGamePlayerScoreCounter(this);
    }

    /// <summary>
    /// base.Start is not called, so its level selection and its bow unban do not happen in this
    /// mode.
    /// </summary>
    public override void Start()
    {
        // 初始化预制高度数组.
        Yeji.InitPreHeights();

        // InitPreHeights must come before this, because CreateAnimal picks a preset fly height.
        SetLevel(5);

        this.AddHuntGameView();

        // 设置游戏界面
        gameMgr.transform.Find("HunterGameView_LocalPK").gameObject.SetActive(true);

        // 添加 ready 界面
        this.AddReadyView();
    }

    public override bool DoNextShoot()
    {
        if (base.DoNextShoot())
        {
            // Every completed shot passes the turn, with no check on the other player.
            NextPlayerFinal();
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
        readyView_Challenge.currentPlayerIndex = this.currentPlayerIndex;
    }

    #endregion

    #region 切换玩家

    // 切换到下一个玩家
    void NextPlayerFinal()
    {
        this.NextPlayer();
        this.BanBowReady();
        this.AddReadyView();
    }

    // 切换到下一个玩家
    void NextPlayer()
    {
        this.currentPlayerIndex++;
        // Example: index 1 becomes 2, then 0.
        this.currentPlayerIndex %= 2;

        // 重置ready时间
        this.singleShootReadyTime = this.singleShootReadyTimeMax;
    }

    #endregion

    //
    public override void Update()
    {
        base.Update();

        if (gameMgr.gameOver || pauseTimeCounting)
        {
            return;
        }

        // 处理倒计时
        this.singleShootReadyTime -= Time.deltaTime;
        // Unlike the wolf mode, there is no opponent check, so a timeout always passes the turn.
        if (this.singleShootReadyTime <= 0f)
        {
            // 应该切换选手
            ArmBow.ins.readyShoot();
            NextPlayerFinal();
        }
    }

    #region ChallengeGameModeLocalPK 接口方法

    public int GetCurrentPlayIndex()
    {
        return this.currentPlayerIndex;
    }

    public (float, float) GetSingleShootReadyTime()
    {
        return (this.singleShootReadyTime, this.singleShootReadyTimeMax);
    }

       // 分数
    public HunterGamePlayerScoreCounter getHunterGamePlayerScoreCounter()
    {
        return this.hunterGamePlayerScoreCounter;
    }
    #endregion
}
