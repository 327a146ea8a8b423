/*
 * Runs a local two-player duel in which the players take turns shooting at one target, and the
 * target moves farther away each round. HitTarget records each hit or timeout for the current
 * shooter. When both players have used their shots, DoNextShoot settles the round, checks for a
 * winner and takes the next shooter from a queue that InitAppearPlayerIndexes refills each round.
 * A won round earns 2 points and a drawn round gives each player 1; the first player to reach 6
 * with a lead wins. Update runs a per-shot countdown that onBowReady starts and onBowShoot stops,
 * and a timeout counts as a zero-score shot.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PKGameMode : GameMode
{
    /// <summary>
    /// The constructor overwrites these with the roles chosen in GlobalData.
    /// </summary>
    public static int[] playerRoleIDs = new int[] { 1, 2 };//默认每次玩家都选1/2
    /// <summary>
    /// Indexed by round minus one; the sixth entry serves the one-shot tie-break round.
    /// </summary>
    private float[] targetDistancesOnRound = new float[] { 10, 20, 30, 50, 70, 70 };//5轮初始距离
    public int currentPlayerIndex = 0;//当前玩家
    public int round = 1;//轮次
    public int[] totalScores = new int[] { 0, 0 };//总分
    /// <summary>
    /// Per-round score of each player; every hit adds to it, and it is reset to zero when a new
    /// round begins.
    /// </summary>
    public float[] currentScores = new float[] { 0, 0 };
    public int showRoundValue = 0;//场景轮次图片显示

    private int maxRound = 5;//最大轮次5,3,1
    private int[] shootCount = new int[] { 0, 0 };//射击次数，3,4.5,6。结束时清空
    private int maxShootCount = 3;//最大射击次数，3。可变为1
    public float singleShootReadyTime = 20f;//每发计时,准备放箭时初始化
    public float singleShootReadyMaxTime = 20f;//单次最大秒数
    private bool singleShootTimeRunning = false;//单次计时器启动
    /// <summary>
    /// Per-player result labels, with index 0 for the first player, returned by Settle.
    /// </summary>
    private string[] gameRes = new string[2] { "平局", "平局" };
    Queue<int> appearPlayerIndexes = new Queue<int>();//射箭玩家序列,出队一个
    /// <summary>
    /// Shooting order for the current round; from round 2 the player with the lower total goes
    /// first, and equal totals keep the previous order.
    /// </summary>
    private int[] sequencePlayerIndexes = new int[2] { 0, 1 };//内容变化02,10
    private TargetBody targetBody;



    public PKGameMode(GameMgr gameMgr) : base(gameMgr)
    {
        playerRoleIDs = GlobalData.localPK_playerRoleIDs;

        // The queue must be filled before the first dequeue; in round 1 it holds 0,1,0,1,0,1.
        InitAppearPlayerIndexes();
        currentPlayerIndex = appearPlayerIndexes.Dequeue();

        targetBody = GameObject.Find("GameArea/TargetObject/TargetBody").GetComponent<TargetBody>();
        GameObject.FindObjectOfType<ArmBow>().validTargets.Add(targetBody);

        // Round 1 uses the first distance, 10.
        targetBody.SetDistance(targetDistancesOnRound[round - 1]);

        var obj = MonoBehaviour.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Views/PKGameView"));

        BanBowReady();
    }

    public override void Start()
    {
        TargetView.ins.Show(true);
        AddReadyView();
    }

    private void InitAppearPlayerIndexes()
    {
        if (round >= 2)
        {
            if (totalScores[0] < totalScores[1])
            {
                sequencePlayerIndexes = new int[2] { 0, 1 };
            }
            else if (totalScores[1] < totalScores[0])
            {
                sequencePlayerIndexes = new int[2] { 1, 0 };
            }
        }
        // Enqueues the pair once per allowed shot, so 3 shots give six entries and the tie-break
        // round gives two.
        for (int i = 0; i < maxShootCount; i++)
        {
            appearPlayerIndexes.Enqueue(sequencePlayerIndexes[0]);
            appearPlayerIndexes.Enqueue(sequencePlayerIndexes[1]);
        }
    }

    private void AddReadyView()
    {
        MonoBehaviour.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Views/PKGameReadyView"));
    }

    public override void HitTarget(float score)
    {
        // Credits whoever DoNextShoot last picked as the shooter.
        currentScores[currentPlayerIndex] += score;
        shootCount[currentPlayerIndex]++;

        HitTargetNumber.Create(score);
    }

    public override bool DoNextShoot()
    {
        if (gameMgr.gameOver)
        {
            return false;
        }

        bool newRound = false;
        bool gameEnd = false;

        // A round ends only when both players have fired exactly maxShootCount arrows.
        if (shootCount[0] == maxShootCount && shootCount[1] == maxShootCount)
        {
            // A fresh array resets both counts for the next round.
            shootCount = new int[2];//清空为开始下一轮
            newRound = true;

            //每轮分数加减
            if (currentScores[0] == currentScores[1])
            {
                // A drawn round gives each player 1 point and a won round gives the winner 2, so
                // every round adds 2 to the combined total.
                totalScores[0]++;
                totalScores[1]++;
            }
            else if (currentScores[0] > currentScores[1])
            {
                totalScores[0] += 2;
            }
            else if (currentScores[0] < currentScores[1])
            {
                totalScores[1] += 2;
            }

            //判断胜利
            if (totalScores[0] == totalScores[1])
            {
                // Level totals at the last round: after round 5 (both at 5) a one-shot sixth round
                // is added, and level totals after that round end in a draw. Because each round
                // adds 2 points, a round 5 or round 6 that does not end level always leaves one
                // side at 6 or more.
                if (round == maxRound)
                {
                    if (round == 5)
                    {
                        maxShootCount = 1;
                        maxRound = 6;
                    }
                    else
                    {
                        gameEnd = true;
                        gameRes = new string[2] { "平局", "平局" };
                    }
                }
            }
            else if (totalScores[0] >= 6 && totalScores[0] > totalScores[1])
            {
                // Reaching 6 with a lead wins, e.g. 6 to 2 after round 4; 5 to 3 keeps playing.
                gameEnd = true;
                gameRes = new string[2] { "胜利", "失败" };
            }
            else if (totalScores[1] >= 6 && totalScores[1] > totalScores[0])
            {
                gameEnd = true;
                gameRes = new string[2] { "失败", "胜利" };
            }
        }

        if (gameEnd)
        {
            gameMgr.StopGame();//不要写在结算视图里，结算视图有断网重连时会一直执行
            MonoBehaviour.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Views/PKGameSettleView"));
            return false;
        }
        if (newRound)
        {
            // The round advances before the queue refill and the distance lookup, which both
            // depend on it, and the refill comes before the dequeue below so the queue is not
            // empty.
            round++;
            currentScores[0] = currentScores[1] = 0;
            InitAppearPlayerIndexes();
            targetBody.SetDistance(targetDistancesOnRound[round - 1]);
        }

        //射下一发箭
        currentPlayerIndex = appearPlayerIndexes.Dequeue();

        BanBowReady();

        AddReadyView();

        //清除场上箭
        foreach (Arrow arrow in GameObject.FindObjectsOfType<Arrow>())
        {
            // Each arrow is destroyed on its own, so a failure on one is logged and the rest are
            // still removed.
            try
            {
                GameObject.Destroy(arrow.gameObject);
            }
            catch (UnityException e)
            {
                Debug.Log("Delete Arrow Error\n" + e.Message);
            }
        }

        return true;
    }

    public override object[] Settle()
    {
        return gameRes;
    }

    public override void Update()
    {
        //每发倒计秒
        if (singleShootTimeRunning && !pauseTimeCounting)
        {
            // Counts down only while a shot timer is running and the game is not paused.
            singleShootReadyTime -= Time.deltaTime;
            if (singleShootReadyTime <= 0)
            {
                // On timeout the shot counts as a zero-score hit for the current player, and the
                // bow is banned while the timeout text shows.
                singleShootReadyTime = 0;
                singleShootTimeRunning = false;

                //倒计时结束
                HitTarget(0);

                BanBowReady();

                //倒计时结束视图显示
                Text txt = PKGameView.ins.transform.Find("TimeoutText").GetComponent<Text>();

                // The text fades in for 0.5 s, stays 1 s and fades out for 0.5 s; only then does
                // the next shot start, and the bow is unbanned only if the game goes on.
                Sequence sq = DOTween.Sequence();
                sq.Append(txt.DOFade(1, 0.5f));
                sq.AppendInterval(1);
                sq.Append(txt.DOFade(0, 0.5f));
                sq.AppendCallback(() =>
                {
                    if (DoNextShoot())//出箭
                    {
                        UnbanBowReady();
                    }
                });
            }
        }
    }

    public string GetTimeStr()
    {
        // Seconds are rounded up, so 19.2 shows as "00 : 20" and 75 as "01 : 15".
        int seconds = (int)Mathf.Ceil(singleShootReadyTime);
        string str = "";

        int mins = seconds / 60;
        if (mins < 10) { str += 0.ToString(); }
        str += mins.ToString(); str += " : ";
        int secs = seconds % 60;
        if (secs < 10) { str += 0.ToString(); }
        str += secs.ToString();

        return str;
    }

    public override void onBowReady()
    {

        // Every readying of the bow restarts the countdown from the full maximum, 20 seconds by
        // default.
        singleShootReadyTime = singleShootReadyMaxTime;
        singleShootTimeRunning = true;

    }

    public override void onBowShoot()
    {
        // Stopping here keeps a released arrow from also being counted as a timeout.
        singleShootTimeRunning = false;
    }
}
