/*
 * Runs the online duel, in which both clients hold the match state in a GameLogic object that is
 * sent as JSON through SocketPlayer. Only the client whose index matches the logic's current
 * player runs the shot timer and uploads its bow pose. Every started client uploads its logic, its
 * flying arrows, its last score and its shot speed about every 0.033 s. onReceivePKGameData adopts
 * incoming logic by comparing turn counters, rebuilds the remote arrows and applies the remote bow
 * pose. GameDisplay then turns changes in the logic into scene updates: target distance, ready
 * views, arrow clearing and the settle view.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

public class PKGameMode_OnlinePK : GameMode//联机pk，指定玩家，随机地图
{
    private SocketPlayer socketPlayer;

    private TargetBody targetBody;

    #region 射箭玩家显示
    //射箭玩家显示
    private Quaternion bowTargetQua = new Quaternion();
    /// <summary>
    /// Set once a bow packet from the other player has been parsed; until then GameDisplay leaves
    /// the camera alone.
    /// </summary>
    private bool hasBowTargBtQua;
    public bool IsMyPlayerInited()
    {
        // True once the room has assigned this client an index, because the -111 placeholder is
        // negative.
        return myPlayerIndex >= 0;
    }
    public bool IsMyPlayerRunning()
    {
        // Compares with the shared logic, so the result flips whenever an adopted GameLogic names
        // a new shooter.
        return myPlayerIndex == gameLogic.currentPlayerIndex;
    }
    #endregion
    /// <summary>
    /// -111表示未进入游戏
    /// 0,1表示当前玩家
    /// </summary>
    public int myPlayerIndex = -111;
    #region gameLogic
    /// <summary>
    /// Holds all the state both clients must agree on; it is replaced by the received object
    /// whenever onReceivePKGameData accepts one.
    /// </summary>
    public GameLogic gameLogic = new GameLogic();

    #endregion

    #region gameDisplay
    /// <summary>
    /// Keeps only local markers of what it has already shown, and is never sent.
    /// </summary>
    public GameDisplay gameDisplay = new GameDisplay();

    #endregion

    //玩家同步箭信息
    private Dictionary<int, ArrowSync> arrowSyncMap = new Dictionary<int, ArrowSync>();




    //--------------------------------------上传数据
    private float uploadGameDataTime;
    /// <summary>
    /// Countdown to the next bow-pose upload; uploadGameDataTime does the same for the other data.
    /// </summary>
    private float uploadBowTime;
    /// <summary>
    /// Pending score text from the last hit; it is sent at the next upload and then cleared, so
    /// each hit is sent once.
    /// </summary>
    private string scoreWillSend;
    /// <summary>
    /// Public so other code can queue a shot-speed text, which is sent and cleared the same way as
    /// the score.
    /// </summary>
    public string shootSpeedWillSend;




    public PKGameMode_OnlinePK(GameMgr gameMgr) : base(gameMgr)
    {


        //--------------------------------------联网对战初始化
        GlobalData.pkMatchType = PKMatchType.OnlinePK;
        socketPlayer = SocketPlayer.NewInstance();
        // The room assigns this client's index here; until then Update does nothing.
        socketPlayer.onRoomReadyComplete = () =>
        {
            myPlayerIndex = GlobalData.playerIndexInRoom;
            ToInitGameView();
        };
        socketPlayer.onReceivePKGameData = onReceivePKGameData;

        //----------------------------------------游戏初始化
        gameLogic.InitAppearPlayerIndexes();
        gameLogic.SetCurrentPlayerIndexToNext();


        //targetBody生成
        targetBody = GameObject.Find("GameArea/TargetObject/TargetBody").GetComponent<TargetBody>();



        GameObject.FindObjectOfType<ArmBow>().validTargets.Add(targetBody);

        BanBowReady();

        // At this point myPlayerIndex is still -111, so no one counts as running, and bow and
        // camera logic start banned.
        AutoSwitchBanUserControlBow();

    }
    private void ToInitGameView()
    {
        MonoBehaviour.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Views/PKGameView"));
    }
    #region 同步静态数据
    /// <summary>
    /// Dispatches on the key; the five keys match what upload1 and upload2 send.
    /// </summary>
    private void onReceivePKGameData(string key, string data)
    {
        if (key == "logic")
        {
            GameLogic data2 = JsonConvert.DeserializeObject<GameLogic>(data);
            // Malformed or partial state is dropped before it can replace the local logic.
            if (!IsValidGameLogic(data2))
            {
                return;
            }
            // Newer state, with a higher turn counter, always wins. With equal counters the
            // incoming copy is taken only when it gives the turn to the other player, so each
            // client defers to whoever is shooting. Example: both counters at 4 and player 1
            // shooting; player 0's client adopts player 1's copy, while player 1's client keeps
            // its own.
            if ((data2.nextPlayerExcuteID == gameLogic.nextPlayerExcuteID && myPlayerIndex != data2.currentPlayerIndex) || data2.nextPlayerExcuteID > gameLogic.nextPlayerExcuteID)
            {
                gameLogic = data2;
                // Re-evaluated at once because the shooter may have changed.
                AutoSwitchBanUserControlBow();
            }
        }
        if (key == "bow")
        {
            // Applied only while it is the other player's turn.
            if (!IsMyPlayerRunning())//是对方
            {
                string[] res = data.Split(',');//转换为数组
                if (res.Length == 6)//qx,qy,qz,qw,phase,aimScale
                {
                    // The rotation is stored as a target, and GameDisplay eases the camera toward
                    // it each frame.
                    bowTargetQua.x = float.Parse(res[0], CultureInfo.InvariantCulture);
                    bowTargetQua.y = float.Parse(res[1], CultureInfo.InvariantCulture);
                    bowTargetQua.z = float.Parse(res[2], CultureInfo.InvariantCulture);
                    bowTargetQua.w = float.Parse(res[3], CultureInfo.InvariantCulture);
                    hasBowTargBtQua = true;
                    ArmBow.ins.phase = int.Parse(res[4]);
                    GameAssistUI.ins.playerScaleAimValue_OnlinePK = int.Parse(res[5]);
                }
            }
        }
        if (key == "arrow")
        {
            // The list is the sender's whole set of live synced arrows, so any arrow missing from
            // it is removed below.
            List<ArrowSync.SyncData> data2 = JsonConvert.DeserializeObject<List<ArrowSync.SyncData>>(data);

            //设置所有为false
            foreach (var kv in arrowSyncMap)
            {
                // Marks every known arrow as unconfirmed before this update.
                kv.Value.hasSetSyncData = false;
            }


            //增加新的 和 更新
            GameObject badArrowPrefab = ArmBow.ins.arrow;
            GameObject goodArrowPrefab = ArmBow.ins.bullet;

            foreach (var syncData in data2)
            {
                ArrowSync scr;
                arrowSyncMap.TryGetValue(syncData.id, out scr);
                if (scr == null)
                {
                    // A new id gets a fresh object with ArrowSync attached; SetSyncData receives
                    // true only for a newly created arrow and false for updates.
                    GameObject prefab = GlobalData.MyDeviceMode == DeviceMode.Archery ? badArrowPrefab : goodArrowPrefab;
                    GameObject obj = GameObject.Instantiate(prefab);
                    obj.SetActive(true);
                    scr = obj.AddComponent<ArrowSync>();
                    scr.SetSyncData(syncData, true);
                    arrowSyncMap[syncData.id] = scr;
                }
                else
                {
                    scr.SetSyncData(syncData, false);
                }
                scr.hasSetSyncData = true;
            }
            //清除为false的
            List<int> removeIDs = null;
            foreach (var kv in arrowSyncMap)
            {
                if (!kv.Value.hasSetSyncData)
                {
                    if (removeIDs == null)
                        removeIDs = new List<int>();
                    removeIDs.Add(kv.Key);
                }
            }
            if (removeIDs != null)
            {
                foreach (var id in removeIDs)
                {
                    ArrowSync scr = arrowSyncMap[id];
                    arrowSyncMap.Remove(id);
                    // Unity's overloaded bool check skips components or objects that are already
                    // destroyed.
                    if (scr && scr.gameObject)
                    {
                        GameObject.Destroy(scr.gameObject);
                    }
                }
            }
        }
        if (key == "score")
        {
            // Shows the other player's hit number on this client.
            HitTargetNumber.Create(float.Parse(data));
        }
        if (key == "shootSpeed")
        {
            if (Billboard.ins)
            {
                Billboard.ins.SetShootSpeedText(data);
            }
        }
    }
    private void AutoSwitchBanUserControlBow()
    {
        // Bans bow and camera logic whenever this client is not the shooter, including before an
        // index is assigned.
        BowCamera.ins.banLogic = ArmBow.ins.banLogic = !IsMyPlayerRunning();
    }
    private static bool IsPlayerIndex(int index)
    {
        return index == 0 || index == 1;
    }
    private static bool IsValidGameLogic(GameLogic logic)
    {
        // Rejects any state whose arrays are null or not exactly two long, whose current player or
        // order entries are not 0 or 1, or whose round or shot limit is below 1.
        if (logic == null || logic.totalScores == null || logic.currentScores == null || logic.shootCount == null
            || logic.appearPlayerIndexes == null || logic.sequencePlayerIndexes == null || logic.gameRes == null)
        {
            return false;
        }
        if (logic.totalScores.Length != 2 || logic.currentScores.Length != 2 || logic.shootCount.Length != 2
            || logic.sequencePlayerIndexes.Length != 2 || logic.gameRes.Length != 2)
        {
            return false;
        }
        if (!IsPlayerIndex(logic.currentPlayerIndex) || logic.round < 1 || logic.maxShootCount < 1)
        {
            return false;
        }
        foreach (int index in logic.sequencePlayerIndexes)
        {
            if (!IsPlayerIndex(index))
            {
                return false;
            }
        }
        foreach (int index in logic.appearPlayerIndexes)
        {
            if (!IsPlayerIndex(index))
            {
                return false;
            }
        }
        return true;
    }
    #endregion
    #region 继承父类
    public override void Start()
    {
        // Update does nothing until this flag is set.
        hasStart = true;

        TargetView.ins.Show(true);
    }
    private void AddReadyView()
    {
        MonoBehaviour.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Views/PKGameReadyView"));
    }
    public override void HitTarget(float score)
    {
        // Records the hit in the shared logic, then queues the score text for the other client.
        gameLogic.HitTarget(score);

        HitTargetNumber.Create(score);

        //同步状态 射中分数
        scoreWillSend = score.ToString();
    }
    public override bool DoNextShoot()
    {
        return gameLogic.DoNextShoot(this);
    }
    public override object[] Settle()
    {
        return gameLogic.gameRes;
    }
    private bool hasStart;
    #region update pkgameData
    public override void Update()
    {
        if (!IsMyPlayerInited())//没有进入 视为不开始
        {
            return;
        }

        if (!hasStart)
        {
            return;
        }
        //没有连上 视为游戏没有开始


        AutoSwitchBanUserControlBow();

        // Only the shooter runs the shot timer and sends its bow pose; both clients still upload
        // logic and arrows and refresh the display.
        if (IsMyPlayerRunning())//当前显示这里
        {
            //每发倒计秒
            gameLogic.Update(this);

            upload1();
        }


        upload2();

        gameDisplay.Update(this);
    }

    private void upload1()//位置 弓仰角
    {

        // This is checked once per frame, and with a 0.033 s interval the pose is sent at most
        // about 30 times a second.
        uploadBowTime -= Time.deltaTime;
        if (uploadBowTime <= 0)
        {
            uploadBowTime = 0.033f;
            Quaternion qua = BowCamera.ins.transform.rotation;
            int g;
            // Sends 0 as the aim scale when scaled aiming is off.
            if(GameAssistUI.ins.scaleAimOn)
            {
                g = GameAssistUI.ins.aimScaleValue;
            }
            else
            {
                g = 0;
            }
            // Six comma-separated fields in invariant culture, matching the parser in the bow
            // branch of onReceivePKGameData.
            socketPlayer.UploadPKGameData("bow", qua.x.ToString(CultureInfo.InvariantCulture) + "," + qua.y.ToString(CultureInfo.InvariantCulture) + "," + qua.z.ToString(CultureInfo.InvariantCulture) + "," + qua.w.ToString(CultureInfo.InvariantCulture) + "," + ArmBow.ins.phase + "," + g);//bow手势
        }
    }
    private void upload2()//射速 射手 飞行箭 射中 时间
    {
        uploadGameDataTime -= Time.deltaTime;

        if (uploadGameDataTime <= 0)
        {
            uploadGameDataTime = 0.033f;

            // Sent every interval, even when nothing has changed.
            socketPlayer.UploadPKGameData("logic", gameLogic);//logic 射速 射手 时间



            //同步箭状态
            List<ArrowSync.SyncData> syncDatas = new List<ArrowSync.SyncData>();
            foreach (Arrow arrow in Arrow.arrowSet)
            {
                // An empty list is still sent, which makes the receiver remove all of its synced
                // arrows.
                if (arrow.outputSyncData != null && arrow.outputSyncData.inited)
                {
                    syncDatas.Add(arrow.outputSyncData);
                }
            }
            socketPlayer.UploadPKGameData("arrow", syncDatas);//arrow 飞行箭

            if (scoreWillSend != null)
            {
                socketPlayer.UploadPKGameData("score", scoreWillSend);//score 射中
                scoreWillSend = null;
            }
            if (shootSpeedWillSend != null)
            {
                socketPlayer.UploadPKGameData("shootSpeed", shootSpeedWillSend);//shootSpeed 射速 
                shootSpeedWillSend = null;
            }

        }




    }
    #endregion

    public override void onBowReady()
    {
        //只射下一次
        if (!IsMyPlayerRunning())
        {
            return;
        }
        // Only the shooter's client starts the countdown; the other client gets the timer state
        // through the synced logic.
        gameLogic.singleShootReadyTime = gameLogic.singleShootReadyMaxTime;
        gameLogic.singleShootTimeRunning = true;
    }
    public override void onBowShoot()
    {
        //只射下一次
        if (!IsMyPlayerRunning())
        {
            return;
        }
        gameLogic.singleShootTimeRunning = false;
    }
    #endregion


    #region 类
    /// <summary>
    /// Holds the plain state and rules of the match, serialized whole with Json.NET, so every
    /// public field travels between clients.
    /// </summary>
    public class GameLogic
    {
        public int currentPlayerIndex;//当前玩家
        public int[] totalScores = new int[] { 0, 0 };//总分
        public float[] currentScores = new float[] { 0, 0 };
        public int round = 1;//轮次
        public int maxRound = 5;//最大轮次5,3,1
        public int[] shootCount = new int[] { 0, 0 };//射击次数，3,4.5,6。结束时清空
        public int maxShootCount = 3;//最大射击次数，3。可变为1
        public float singleShootReadyTime = 20f;//每发计时,准备放箭时初始化
        public float singleShootReadyMaxTime = 20f;//单次最大秒数
        public bool singleShootTimeRunning = false;//单次计时器启动

        public bool gameEnd = false;
        public string[] gameRes = new string[2] { "平局", "平局" };
        /// <summary>
        /// A List here, consumed from the front by SetCurrentPlayerIndexToNext.
        /// </summary>
        public List<int> appearPlayerIndexes = new List<int>();//射箭玩家序列,出队一个
        public int[] sequencePlayerIndexes = new int[2] { 0, 1 };//内容变化02,10
        //发送次数 自增
        public int nextPlayerExcuteID = 0;

        #region 逻辑

        /// <summary>
        /// Uses the same ordering rule as the local mode: from round 2 the lower total shoots
        /// first, and equal totals keep the last order.
        /// </summary>
        public void InitAppearPlayerIndexes()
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
            for (int i = 0; i < maxShootCount; i++)
            {
                // Appends one pair per allowed shot, e.g. 0,1,0,1,0,1 for three shots.
                appearPlayerIndexes.Add(sequencePlayerIndexes[0]);
                appearPlayerIndexes.Add(sequencePlayerIndexes[1]);
            }
        }

        public void SetCurrentPlayerIndexToNext()
        {
            // Assumes the list is not empty; each round's refill supplies one entry per shot.
            currentPlayerIndex = appearPlayerIndexes[0];
            appearPlayerIndexes.RemoveAt(0);

            // Turn counter: receivers use it to rank incoming logic, and GameDisplay uses a change
            // in it to reset the scene for the next shot.
            nextPlayerExcuteID++;
        }



        public void Update(PKGameMode_OnlinePK gm)
        {
            //每发倒计秒
            if (singleShootTimeRunning && !gm.pauseTimeCounting)
            {
                // Runs only on the shooter's client, because the mode calls this Update there
                // alone.
                singleShootReadyTime -= Time.deltaTime;
                if (singleShootReadyTime <= 0)
                {
                    singleShootReadyTime = 0;
                    singleShootTimeRunning = false;

                    //倒计时结束
                    HitTarget(0);

                    // A timeout is a zero-score shot that moves on at once, with no number popup
                    // and no queued score.
                    DoNextShoot(gm);
                }
            }
        }

        public void HitTarget(float score)
        {
            currentScores[currentPlayerIndex] += score;
            shootCount[currentPlayerIndex]++;
        }

        public bool DoNextShoot(PKGameMode_OnlinePK gm)
        {
            if (gm.gameMgr.gameOver)
            {
                return false;
            }

            bool newRound = false;

            // Uses the same round rules as the local mode: a drawn round gives 1 point each, a won
            // round gives 2, the first to 6 with a lead wins, and level totals after round 5 add a
            // one-shot round 6.
            if (shootCount[0] == maxShootCount && shootCount[1] == maxShootCount)
            {
                shootCount = new int[2];//清空为开始下一轮
                newRound = true;

                //每轮分数加减
                if (currentScores[0] == currentScores[1])
                {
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
                    gameEnd = true;
                    gameRes = new string[2] { "胜利", "失败" };
                }
                else if (totalScores[1] >= 6 && totalScores[1] > totalScores[0])
                {
                    gameEnd = true;
                    gameRes = new string[2] { "失败", "胜利" };
                }
            }

            // gameEnd stays true, so every later call also returns false, and GameDisplay picks it
            // up to stop the game and show the settle view.
            if (gameEnd)
            {
                return false;
            }

            if (newRound)
            {
                // Changing the round here is what makes GameDisplay move the target.
                round++;
                currentScores[0] = currentScores[1] = 0;
                InitAppearPlayerIndexes();
            }

            //射下一发箭
            SetCurrentPlayerIndexToNext();

            gm.BanBowReady();
            return true;
        }
        #endregion
    }
    /// <summary>
    /// Runs on each client and compares its own copies of round, turn counter and end flag with the
    /// current logic, applying each scene change once per change.
    /// </summary>
    public class GameDisplay
    {
        private readonly float[] targetDistancesOnRound = new float[] { 10, 20, 30, 50, 70, 70 };//5轮初始距离
        public int showRoundValueOnReadyView = 0;//ReadyView轮次图片显示
        public int[] playerRoleIDs = new int[] { 1, 2 };//默认每次玩家都选1/2
        /// <summary>
        /// Starts at 0, so the first Update sets the round-1 distance of 10.
        /// </summary>
        private int round;//检查round发生变化的标记变量
        private int nextPlayerExcuteID;//箭移除玩家计时视图的标记变量
        private bool gameEnd = false;//同上game结束

        public void Update(PKGameMode_OnlinePK gm)
        {
            if (round != gm.gameLogic.round)
            {
                round = gm.gameLogic.round;
                // Rounds outside 1 to 6 leave the distance unchanged.
                if (round >= 1 && round <= targetDistancesOnRound.Length)
                {
                    gm.targetBody.SetDistance(targetDistancesOnRound[round - 1]);
                }
            }
            //箭链条
            if (nextPlayerExcuteID != gm.gameLogic.nextPlayerExcuteID)
            {
                // The constructor has already raised the counter to 1, so the first Update also
                // bans the bow, adds a ready view and clears arrows.
                nextPlayerExcuteID = gm.gameLogic.nextPlayerExcuteID;
                gm.BanBowReady();
                gm.AddReadyView();
                foreach (Arrow arrow in Arrow.arrowSet)
                {
                    try
                    {
                        GameObject.Destroy(arrow.gameObject);
                    }
                    catch (UnityException e)
                    {
                        Debug.Log("Delete Arrow Error\n" + e.Message);
                    }
                }
            }

            //管理所有视图生命周期

            if (!gameEnd && gm.gameLogic.gameEnd)
            {
                // The local flag makes stopping and the settle view happen once per client.
                gameEnd = true;
                gm.gameMgr.StopGame();//不要写在结算视图里，结算视图有断网重连时会一直执行
                MonoBehaviour.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Views/PKGameSettleView"));
            }


            //射箭玩家显示
            if (!gm.IsMyPlayerRunning() && gm.hasBowTargBtQua)
            {
                // Eases toward the remote rotation; at 60 frames per second each frame closes
                // about a fifth of the gap.
                BowCamera.ins.transform.rotation = Quaternion.Lerp(BowCamera.ins.transform.rotation, gm.bowTargetQua, Time.deltaTime * 12);
            }
        }
    }

    #endregion
}
