/*
 * Runs the two-player wolf hunt over a socket room. Player 0 is the main host and owns the game
 * logic; any higher index is a copy host that mirrors it. OnlineHelper joins the room, then a
 * realtime coroutine uploads about 30 times a second: the main host sends logic state and wolves,
 * the running player sends bow aim, every client sends arrows and hit events, and a running copy
 * host sends update requests. Incoming packets are dispatched by key in onReceivePKGameData, and
 * copy-host actions such as DoNextShoot are forwarded to the main host to run. Turn changes bump
 * roundID, and each client's OnFrameUpdate watches it to ban the bow, show the ready view and
 * reload hp.
 */
using JCUtils;
using VelnoVel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using o0NetLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class WolfHuntGameMode_OnlinePK : WolfHuntGameMode, ChallengeGameModeLocalPK
{
    public int currentPlayerIndex;
    /// <summary>
    /// Starting hp per player. The active player's hp lives in the base hp field, and on copy hosts
    /// each valid logic packet replaces this whole array.
    /// </summary>
    int[] playerHpList = new int[] { 20, 20 };

    /// <summary>
    /// Sent in logic packets; on copy hosts the received array replaces it.
    /// </summary>
    public bool[] playerDieList = new bool[2];

    // ready 倒计时
    float singleShootReadyTime = 30f;
    /// <summary>
    /// Value the countdown resets to. Only the remaining time is sent in logic packets, so both
    /// clients rely on this local 30-second maximum.
    /// </summary>
    float singleShootReadyTimeMax = 30f;

    // is shoot out
    bool hasShootOut;

    // 玩家得分计数器
    HunterGamePlayerScoreCounter hunterGamePlayerScoreCounter;

    // ---------------------------------------------------

    OnlineHelper onlineHelper;

    public WolfHuntGameMode_OnlinePK(GameMgr gameMgr) : base(gameMgr)
    {
        // Created first because the hurt hook and all role checks reach the socket and
        // myPlayerIndex through it.
        this.onlineHelper = new OnlineHelper(this);

        this.hunterGamePlayerScoreCounter = new HunterGamePlayerScoreCounter(this);
        InitByCurPlayerIndex();

        // 监听发射弓箭
        GameEventCenter.ins.onBowArrowShootOut += (a, b) => {
            hasShootOut = true;
        };

        onHpZero += () => {
            playerDieList[currentPlayerIndex] = true;

            // An arrow is already out, so the main host's DoNextShoot decides what happens after
            // it lands.
            if (hasShootOut)
            {
                return;
            }

            // With no arrow out, the turn switches here, and NextRound bumps roundID so the other
            // client sees the change through the logic sync.
            if (IsOtherPlayerNotDie())
            {
                // 申请切换到下一个玩家
                ArmBow.ins.readyShoot();
                NextPlayerFinal();
                NextRound();
            }
            else
            {
                // 所有玩家死亡, 结束游戏
                AnnounceGameOver();
            }
        };


        onHurtEffect += () => {
            // 同步屏幕特效 - 感染效果
            try
            {
                // Tells the other client to play the hurt tween; its handler for this key calls
                // DoTweenHurt. Exceptions are caught and logged so they do not leave the event
                // callback.
                onlineHelper.socketPlayer.UploadPKGameData("onHurtEffect", "");
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message + "\n" + e.StackTrace);
            }
        };
    }

    /// <summary>
    /// Setup waits for the room: OnStart runs only from the onRoomReadyComplete callback, after
    /// myPlayerIndex is known.
    /// </summary>
    public override void Start()
    {
        // 创建socket玩家对象, 监听游戏准备成功
        onlineHelper.InitSocketPlayer(OnStart);
    }

    void OnStart()
    {
        // Copy hosts set both bans; their wolves are built from the received animals packets
        // instead.
        banCreateAnimal = onlineHelper.IsCopyHost();
        banOnBowArrowShootOut = onlineHelper.IsCopyHost();

        // 初始化狼活动盒子
        GameMgr.ins.transform.Find("WolfActGrid").gameObject.SetActive(true);

        SetLevel(5);

        // No ready view is added here. OnFrameUpdate adds the first one when it sees roundID 0
        // above its initial -1 with player 0 active.
        this.AddHuntGameView();

        // 设置游戏界面
        gameMgr.transform.Find("HunterGameView_LocalPK").gameObject.SetActive(true);
    }

    #region LogicUpdate

    //
    public override void Update()
    {
        if (!onlineHelper.IsMyPlayerInited())
        {
            return;
        }

        // Logic runs here only on the main host during its own turn. During the copy host's turn,
        // that client's RUpdate requests drive OnUpdate on the main host instead.
        if (!onlineHelper.IsMainHost())
        {
            return;
        }

        if (!onlineHelper.IsMyPlayerRunning())
        {
            return;
        }

        OnUpdate(Time.deltaTime, pauseTimeCounting);
    }

    void OnUpdate(float dt, bool pauseTimeCounting)
    {
        // Called before the pause and game-over checks, so animal auto-creation is advanced even
        // while time counting is paused.
        base.CheckAutoCreateAnimalByUpdate(dt);

        if (gameMgr.gameOver || pauseTimeCounting)
        {
            return;
        }

        // 处理时间倒计时
        if (time > 0)
        {
            // Overall match clock; once it reaches zero it is clamped and the game is announced
            // over.
            time -= dt;
        }
        else
        {
            time = 0;
            AnnounceGameOver();
        }

        //
        if (gameMgr.gameOver || pauseTimeCounting)
        {
            // Checked again because the clock step above can announce game over in the same call.
            return;
        }

        // 对手死亡, 不需要倒计时
        if (!IsOtherPlayerNotDie())
        {
            this.singleShootReadyTime = this.singleShootReadyTimeMax;
            return;
        }

        // 处理倒计时
        this.singleShootReadyTime -= dt;
        if (this.singleShootReadyTime <= 0f)
        {
            // 应该切换选手
            ArmBow.ins.readyShoot();
            NextPlayerFinal();
            // A timed-out switch also bumps roundID, and that is what makes each client show the
            // ready view.
            NextRound();
        }
    }

    //
    public override void FrameUpdate()
    {
        // Runs the per-frame sync effects on every client, whatever its role.
        onlineHelper.OnFrameUpdate();
    }

    public override void onBowShoot()
    {
        // Only a copy host forwards its shot, so the main host can raise onBowArrowShootOut for
        // it; on the main host this method does nothing.
        if (onlineHelper.IsCopyHost())
        {
            onlineHelper.socketPlayer.UploadPKGameData("onBowShoot", "");
        }
    }

    // 返回 true 表示确实下一轮了
    public override bool DoNextShoot()
    {
        // 下一轮
        if (onlineHelper.IsCopyHost())
        {
            // copy host，执行主机命令.
            onlineHelper.socketPlayer.UploadPKGameData("DoNextShoot", "");
            // The copy host does not advance the shot itself. The main host runs DoNextShoot when
            // the request arrives, and the result comes back in a later logic packet.
            return false;
        }
        else
        {
            // 主机移除死狼
            foreach (var item in Wolf.wolfSet)
            {
                // Flagged wolves are destroyed here on the main host only; copy hosts drop any
                // mirrored wolf whose id is missing from an animals packet.
                if (item.onlineHandler.onDoNextShootWillDestroy)
                {
                    GameObject.Destroy(item.gameObject);
                }
            }
        }

        hasShootOut = false;

        // 判断 gameover.
        if (IsAllPlayerDie())
        {
            AnnounceGameOver();
            return false;
        }

        if (base.DoNextShoot())
        {
            if (IsOtherPlayerNotDie())
            {
                NextPlayerFinal();
            }

            // roundID advances even when the same player keeps shooting. In that case
            // OnFrameUpdate only lifts the copy host's bow ban instead of showing a ready view.
            this.NextRound();
            return true;
        }

        return false;
    }
    #endregion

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
    void NextRound()
    {
        // roundID travels in logic packets and gates RUpdate requests; OnFrameUpdate reacts to
        // each increase.
        onlineHelper.roundID++;
    }

    /// <summary>
    /// Unlike the local mode, no bow ban or ready view is applied here. OnFrameUpdate applies them
    /// on every client when it sees the new round.
    /// </summary>
    void NextPlayerFinal()
    {
        this.NextPlayer();
    }

    void NextPlayer()
    {
        RecordByCurPlayerIndex();

        this.currentPlayerIndex = GetNextPlayerIndex();
        InitByCurPlayerIndex();

        this.singleShootReadyTime = this.singleShootReadyTimeMax;
    }

    int GetNextPlayerIndex()
    {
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
        // Loads the active player's hp into the shared field. OnFrameUpdate calls this on each
        // player change so the HP display follows the synced index.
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

    // 实体
    public class SyncLogicData
    {
        /// <summary>
        /// Copied both ways so copy hosts follow the main host's rounds and accept the right
        /// RUpdate requests.
        /// </summary>
        public int roundID;

        public int currentPlayerIndex;
        public float singleShootReadyTime;

        public int animalCount;
        public int[] hitScores;

        public int[] hpList;
        public int hp;

        public bool[] dieList;
        public bool gameEnd;

        /// <summary>
        /// Snapshot of the main host's state for the logic packet; the arrays are assigned by
        /// reference, not copied.
        /// </summary>
        public SyncLogicData Input(WolfHuntGameMode_OnlinePK src)
        {
            this.roundID = src.onlineHelper.roundID;

            this.currentPlayerIndex = src.currentPlayerIndex;
            this.singleShootReadyTime = src.singleShootReadyTime;

            this.animalCount = src.animalCount;
            this.hitScores = src.getHunterGamePlayerScoreCounter().hitScores;

            this.hpList = src.playerHpList;
            this.hp = src.hp;

            this.dieList = src.playerDieList;
            this.gameEnd = src.gameMgr.gameOver;
            return this;
        }

        /// <summary>
        /// Writes a received snapshot into a copy host's mode, and the received arrays replace the
        /// local ones. gameEnd goes to the helper flag, which OnFrameUpdate turns into a local game
        /// over.
        /// </summary>
        public void Output(WolfHuntGameMode_OnlinePK dest)
        {
            dest.onlineHelper.roundID = this.roundID;

            dest.currentPlayerIndex = this.currentPlayerIndex;
            dest.singleShootReadyTime = this.singleShootReadyTime;

            dest.animalCount = this.animalCount;
            dest.getHunterGamePlayerScoreCounter().hitScores = this.hitScores;

            dest.playerHpList = this.hpList;
            dest.hp = this.hp;

            dest.playerDieList = this.dieList;
            dest.onlineHelper.gameEnd = this.gameEnd;
        }
    }

    /// <summary>
    /// Holds this client's role, the socket, and the mirrored arrows and wolves, and does all
    /// sending and receiving for the mode.
    /// </summary>
    public class OnlineHelper
    {
        WolfHuntGameMode_OnlinePK gameMode;

        public SocketPlayer socketPlayer;
        /// <summary>
        /// Stays -1 until the room is ready. 0 is the main host and any higher index is a copy
        /// host; comparing it with currentPlayerIndex tells whether it is this client's turn.
        /// </summary>
        public int myPlayerIndex = -1;

        public int roundID;
        public bool gameEnd;

        // 目标弓的朝向
        Quaternion bowTargetQua;
        /// <summary>
        /// Set once a bow packet has arrived, so OnFrameUpdate does not rotate the camera before
        /// any aim has been received.
        /// </summary>
        bool hasBowTargBtQua;

        // 同步的箭和动物
        Dictionary<int, ArrowSync> arrowSyncMap = new Dictionary<int, ArrowSync>();
        /// <summary>
        /// Keyed by the sender's ids. Entries are created, updated and removed so that they match
        /// each received list.
        /// </summary>
        Dictionary<int, Wolf> animalSyncMap = new Dictionary<int, Wolf>();

        public OnlineHelper(WolfHuntGameMode_OnlinePK gameMode)
        {
            this.gameMode = gameMode;
        }

        public bool IsMyPlayerInited()
        {
            return this.myPlayerIndex >= 0;
        }

        public bool IsMyPlayerRunning()
        {
            return this.myPlayerIndex == gameMode.currentPlayerIndex;
        }

        public bool IsMainHost()
        {
            return this.myPlayerIndex == 0;
        }

        public bool IsCopyHost()
        {
            return this.myPlayerIndex > 0;
        }

        public void InitSocketPlayer(Action successCallback)
        {
            // 创建一个socket玩家对象
            this.socketPlayer = SocketPlayer.NewInstance();

            // 监听准备完成协议
            this.socketPlayer.onRoomReadyComplete = () => {
                this.myPlayerIndex = GlobalData.playerIndexInRoom;
                // The room index comes from GlobalData; only after this do the role checks and
                // OnStart proceed.
                successCallback?.Invoke();
            };

            socketPlayer.onReceivePKGameData = this.onReceivePKGameData;

            // Runs before the role is known. With myPlayerIndex -1 and currentPlayerIndex 0,
            // IsMyPlayerRunning is false, so the bow starts banned.
            AutoSwitchBanUserControlBow();
            // The upload loop starts at once, but Upload returns early until myPlayerIndex is set.
            CoroutineStarter.Start(this.CheckAndUpload());
        }

        bool IsCanUpload()
        {
            // Uploads continue only while this mode's GameMgr is the current instance and has not
            // been destroyed; Unity's bool conversion treats a destroyed object as false.
            return GameMgr.ins == gameMode.gameMgr && gameMode.gameMgr;
        }

        IEnumerator CheckAndUpload()
        {
            Debug.Log("协程-同步数据-开始");

            while (IsCanUpload())
            {
                try
                {
                    Upload();
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e.Message);
                    Debug.LogError(e.StackTrace);
                }

                // Realtime wait, so the 0.033-second cadence, about 30 uploads per second, ignores
                // time scale.
                yield return uploadOnceTime;
            }

            Debug.Log("协程-同步数据-停止");
        }

        /// <summary>
        /// Also passed as dt to OnUpdate for each RUpdate request, so every request advances the
        /// timers by one tick of the sender's loop.
        /// </summary>
        WaitForSecondsRealtime uploadOnceTime = new WaitForSecondsRealtime(0.033f);
        void onReceivePKGameData(string key, string data)
        {
            // Packets that arrive before the room is ready are dropped.
            if (!IsMyPlayerInited())
            {
                return;
            }

            // logic，更新屏幕信息，处理敌我双方当前状态，应对游戏切换等
            if (key == "logic")
            {
                var dataObj = JsonConvert.DeserializeObject<SyncLogicData>(data);
                // An invalid snapshot is skipped whole, so Output never installs wrong-sized
                // arrays or an out-of-range player index.
                if (IsValidLogicData(dataObj))
                {
                    dataObj.Output(gameMode);

                    // Re-evaluates the bow ban right away, since currentPlayerIndex may have just
                    // changed.
                    AutoSwitchBanUserControlBow();
                }
            }

            // 所有玩家看到当前玩家准心的位置
            if (key == "bow")
            {
                // The running player drives its own camera, so incoming aim never overwrites it.
                if (!IsMyPlayerRunning())
                {
                    var pos = data.Split(',');
                    // Six fields: quaternion x, y, z and w, bow phase, and aim scale. A packet
                    // with any other count is ignored.
                    if (pos.Length == 6)
                    {
                        bowTargetQua.x = float.Parse(pos[0], CultureInfo.InvariantCulture);
                        bowTargetQua.y = float.Parse(pos[1], CultureInfo.InvariantCulture);
                        bowTargetQua.z = float.Parse(pos[2], CultureInfo.InvariantCulture);
                        bowTargetQua.w = float.Parse(pos[3], CultureInfo.InvariantCulture);
                        hasBowTargBtQua = true;

                        ArmBow.ins.phase = int.Parse(pos[4]);
                        GameAssistUI.ins.playerScaleAimValue_OnlinePK = int.Parse(pos[5]);
                    }
                }
            }

            // 接收玩家射出的箭
            if (key == "arrow")
            {
                var needSyncSet = JsonConvert.DeserializeObject<List<ArrowSync.SyncData>>(data);
                GameObject _arrowPref = ArmBow.ins.arrow;

                // 箭
                foreach (var item in arrowSyncMap)
                {
                    // Mark and sweep: every arrow is unmarked, marked again if its id is in this
                    // packet, and the rest are destroyed. For example, map ids 1 and 2 with packet
                    // ids 2 and 3 updates arrow 2, creates 3 and destroys 1.
                    item.Value.hasSetSyncData = false;
                }

                foreach (var itemData in needSyncSet)
                {
                    ArrowSync arrowSync;
                    arrowSyncMap.TryGetValue(itemData.id, out arrowSync);
                    if (arrowSync == null)
                    {
                        arrowSync = GameObject.Instantiate(_arrowPref).AddComponent<ArrowSync>();
                        arrowSync.SetSyncData(itemData, true); // 初始化
                        arrowSyncMap[itemData.id] = arrowSync;
                    }
                    else
                    {
                        arrowSync.SetSyncData(itemData, false);
                    }
                    arrowSync.hasSetSyncData = true;
                }

                // Keys are gathered first because a Dictionary cannot be changed while it is being
                // enumerated.
                List<int> removeKeyList = null;
                foreach (var item in arrowSyncMap)
                {
                    if (!item.Value.hasSetSyncData)
                    {
                        removeKeyList = removeKeyList ?? new List<int>();
                        removeKeyList.Add(item.Key);
                    }
                }

                if (removeKeyList != null)
                {
                    foreach (var key_ in removeKeyList)
                    {
                        ArrowSync arrowSync = arrowSyncMap[key_];
                        arrowSyncMap.Remove(key_);

                        // 销毁
                        if (arrowSync && arrowSync.gameObject)
                        {
                            GameObject.Destroy(arrowSync.gameObject);
                        }
                    }
                }
            }

            if (key == "onBowShoot")
            {
                // On the main host this replays the copy host's shot event, which sets
                // hasShootOut.
                GameEventCenter.ins.onBowArrowShootOut?.Invoke(null, null);
            }

            if (key == "DoNextShoot")
            {
                // Runs DoNextShoot for a forwarded request; on the main host this takes the path
                // that removes dead wolves and advances the round.
                gameMode.DoNextShoot();
            }

            // 接收同步的 animals
            if (key == "animals")
            {
                var syncDataList = JsonConvert.DeserializeObject<List<WolfSyncData>>(data);

                foreach (var item in animalSyncMap)
                {
                    // Same mark and sweep as the arrows, using isInvalid; wolves created here are
                    // mirrors driven by inputSyncData.
                    item.Value.onlineHandler.isInvalid = true;
                }

                foreach (var syncData in syncDataList)
                {
                    Wolf wolf = null;

                    animalSyncMap.TryGetValue(syncData.id, out wolf);
                    if (wolf == null)
                    {
                        // Spawned at the origin under animalsBaseT, then flagged as a mirror and
                        // given its first sync data before SetActive turns it on.
                        GameObject newObj = GameObject.Instantiate(gameMode.animalPrefab, Vector3.zero, Quaternion.identity, gameMode.animalsBaseT);

                        wolf = newObj.GetComponent<Wolf>();
                        wolf.onlineHandler.isMirror = true;
                        wolf.onlineHandler.inputSyncData = syncData;

                        newObj.SetActive(true);

                        animalSyncMap[syncData.id] = wolf;
                    }
                    else
                    {
                        wolf.onlineHandler.inputSyncData = syncData;
                    }

                    wolf.onlineHandler.isInvalid = false;
                }

                List<int> toRemoveKeyList = null;
                foreach (var item in animalSyncMap)
                {
                    if (item.Value.onlineHandler.isInvalid)
                    {
                        if (toRemoveKeyList == null)
                        {
                            toRemoveKeyList = new List<int>();
                        }

                        toRemoveKeyList.Add(item.Key);
                    }
                }

                if (toRemoveKeyList != null)
                {
                    foreach (var key_ in toRemoveKeyList)
                    {
                        var wolf = animalSyncMap[key_];
                        animalSyncMap.Remove(key_);

                        if (wolf && wolf.gameObject)
                        {
                            GameObject.Destroy(wolf.gameObject);
                        }
                    }
                }
            }

            // update
            if (key == "RUpdate")
            {
                var dataInt = int.Parse(data);

                // Requests from another round are ignored. For example, a request for round 4 that
                // arrives after roundID became 5 cannot run the new turn's countdown.
                if (dataInt == roundID)
                {
                    // Pause is passed as false because the sender stops requesting while paused.
                    gameMode.OnUpdate(uploadOnceTime.waitTime, false);
                }
            }

            // hit
            if (key == "OnHit")
            {
                // Format is uid,bodyType. Only the first wolf with that uid gets the hit logic,
                // with a null first argument.
                var split = data.Split(',');

                var uid = int.Parse(split[0]);
                var bodyType = split[1];

                foreach (var item in Wolf.wolfSet)
                {
                    if (item.onlineHandler.uid == uid)
                    {
                        item.OnHitLogic(null, bodyType);
                        break;
                    }
                }
            }
            if (key == "onHurtEffect")
            {
                gameMode.DoTweenHurt();
            }
        }

        bool IsValidLogicData(SyncLogicData d)
        {
            if (d == null) return false;
            int count = gameMode.playerHpList.Length;
            // Example: with two players the index must be 0 or 1, and both arrays must have length
            // 2. Hit scores are compared only when this side already has a score array.
            if (d.currentPlayerIndex < 0 || d.currentPlayerIndex >= count) return false;
            if (d.hpList == null || d.hpList.Length != count) return false;
            if (d.dieList == null || d.dieList.Length != gameMode.playerDieList.Length) return false;
            var scores = gameMode.getHunterGamePlayerScoreCounter().hitScores;
            if (scores != null && (d.hitScores == null || d.hitScores.Length != scores.Length)) return false;
            return true;
        }

        public void AutoSwitchBanUserControlBow()
        {
            // The camera and the bow logic are both banned whenever it is not this client's turn.
            BowCamera.ins.banLogic = ArmBow.ins.banLogic = !IsMyPlayerRunning();
        }


        // 同步弓箭数据
        int lastRoundID = -1;
        /// <summary>
        /// Starts at -1, so the first frame after init, at roundID 0 with player 0 active, counts
        /// as a player change and shows the first ready view.
        /// </summary>
        int lastRoundTipPlayerIndex = -1;
        public void OnFrameUpdate()
        {
            if (!IsMyPlayerInited())
            {
                return;
            }

            //------弓-同步--执行--------

            // 自动切换禁用状态
            AutoSwitchBanUserControlBow();

            // 目标弓
            if (!IsMyPlayerRunning() && hasBowTargBtQua)
            {
                // Smooths the camera toward the received aim. At 60 frames per second the blend
                // factor is 1/60 × 12 = 0.2 per frame.
                BowCamera.ins.transform.rotation = Quaternion.Lerp(
                    BowCamera.ins.transform.rotation,
                    bowTargetQua,
                    Time.deltaTime * 12
                    );
            }

            //------同步轮次--------
            if (roundID > lastRoundID) // 切换到了下一轮
            {
                lastRoundID = roundID;

                // Only a real change of player shows the ready view and reloads hp.
                if (lastRoundTipPlayerIndex != gameMode.currentPlayerIndex)
                {
                    lastRoundTipPlayerIndex = gameMode.currentPlayerIndex;

                    // 执行切换到下一个
                    gameMode.BanBowReady();
                    gameMode.AddReadyView();
                    gameMode.InitByCurPlayerIndex();
                }
                else
                {
                    if (IsCopyHost())
                    {
                        gameMode.UnbanBowReady();
                    }
                }
            }

            if (gameEnd && !gameMode.gameMgr.gameOver)
            {
                // Ends the game locally once the main host's snapshot says so; the gameOver check
                // keeps this to a single call.
                gameMode.AnnounceGameOver();
            }
        }

        // ------ 上传数据 ----------

        void Upload()
        {
            if (!IsMyPlayerInited())
            {
                return;
            }

            // Each uploader checks the role itself: logic and animals come from the main host, bow
            // from the running player, requests from a running copy host, and arrows and hits from
            // every client.
            UploadLogic();
            UploadBow();
            UploadArrows();
            UploadAnimals();
            UploadRequestUpdate();

            UploadOnHit();
        }

        void UploadLogic()
        {
            if (!IsMainHost())
            {
                return;
            }

            var data = new SyncLogicData().Input(gameMode);
            this.socketPlayer.UploadPKGameData("logic", data);
        }

        void UploadBow()
        {
            if (!IsMyPlayerRunning())
            {
                return;
            }

            var bowCameraQua = BowCamera.ins.transform.rotation;

            var scaleAimValue = GameAssistUI.ins.aimScaleValue;

            // 简单处理, 略过开始计数错误
            if (!GameAssistUI.ins.scaleAimOn)
            {
                // Aim scale is sent as 0 while scaled aim is off.
                scaleAimValue = 0;
            }

            // Floats are written and read back with the invariant culture, so the decimal
            // separator never clashes with the field separator.
            this.socketPlayer.UploadPKGameData("bow",
                bowCameraQua.x.ToString(CultureInfo.InvariantCulture) + "," + bowCameraQua.y.ToString(CultureInfo.InvariantCulture) + "," + bowCameraQua.z.ToString(CultureInfo.InvariantCulture) + "," + bowCameraQua.w.ToString(CultureInfo.InvariantCulture) + "," + ArmBow.ins.phase + "," + scaleAimValue
                );
        }

        // 上传有效的箭
        void UploadArrows()
        {
            var syncDataList = new List<ArrowSync.SyncData>();
            foreach (var arrow in Arrow.arrowSet)
            {
                // Only arrows with initialized sync data are sent. An empty list makes receivers
                // destroy all their mirrored arrows.
                if (arrow.outputSyncData != null && arrow.outputSyncData.inited)
                {
                    syncDataList.Add(arrow.outputSyncData);
                }
            }
            socketPlayer.UploadPKGameData("arrow", syncDataList);
        }

        void UploadAnimals()
        {
            // 只允许主机执行
            if (!IsMainHost())
            {
                return;
            }

            var syncDataList = new List<WolfSyncData>();
            foreach (var wolf in Wolf.wolfSet)
            {
                if (wolf.onlineHandler.outputSyncData != null)
                {
                    syncDataList.Add(wolf.onlineHandler.outputSyncData);
                }
            }
            socketPlayer.UploadPKGameData("animals", syncDataList);
        }

        void UploadRequestUpdate()
        {
            if (!IsCopyHost())
            {
                return;
            }

            if (!IsMyPlayerRunning())
            {
                return;
            }

            // No requests go out while paused, so the main host's countdowns stand still during
            // the copy host's turn.
            if (gameMode.pauseTimeCounting) // 游戏暂停，闪电等
            {
                return;
            }

            socketPlayer.UploadPKGameData("RUpdate", roundID.ToString());
        }

        void UploadOnHit()
        {
            foreach (var wolf in Wolf.wolfSet)
            {
                if (wolf.onlineHandler.onHitData != null)
                {
                    socketPlayer.UploadPKGameData("OnHit", wolf.onlineHandler.onHitData);
                    // Cleared after sending so each hit is uploaded once.
                    wolf.onlineHandler.onHitData = null;
                }
            }
        }
    }
}
