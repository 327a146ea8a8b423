using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Online duel of the pheasant hunt: player 0 is the main host and runs the clock, the birds and
/// the scores; player 1 mirrors that state and sends its shots and hits back over the socket. The
/// turn passes after every shot, as in the local duel.
/// </summary>
public class YejiHuntGameMode_OnlinePK : YejiHuntGameMode, ChallengeGameModeLocalPK
{
    /// <summary>
    /// The turn state that the main host uploads under the "logic" key and the other device
    /// applies whole.
    /// </summary>
    public class SyncLogicData
    {
        public int roundID;
        public int currentPlayerIndex;
        public float singleShootReadyTime;
        public int animalCount;
        public int arrowCount;
        public float time;
        public int[] hitScores;
        public bool gameEnd;

        public SyncLogicData Input(YejiHuntGameMode_OnlinePK src)
        {
            roundID = src.onlineHelper.roundID;
            currentPlayerIndex = src.currentPlayerIndex;
            singleShootReadyTime = src.singleShootReadyTime;
            animalCount = src.animalCount;
            arrowCount = src.arrowCount;
            time = src.time;
            hitScores = src.hunterGamePlayerScoreCounter.hitScores;
            gameEnd = src.gameMgr.gameOver;
            return this;
        }

        /// <summary>
        /// gameEnd goes to the helper, so the game-over announcement happens on the next frame
        /// update.
        /// </summary>
        public void Output(YejiHuntGameMode_OnlinePK dest)
        {
            dest.onlineHelper.roundID = roundID;
            dest.currentPlayerIndex = currentPlayerIndex;
            dest.singleShootReadyTime = singleShootReadyTime;
            dest.animalCount = animalCount;
            dest.arrowCount = arrowCount;
            dest.time = time;
            dest.hunterGamePlayerScoreCounter.hitScores = hitScores;
            dest.onlineHelper.gameEnd = gameEnd;
        }
    }

    /// <summary>
    /// Owns the socket link: every device uploads on a 33 ms real-time loop and reacts to the
    /// messages by key.
    /// </summary>
    public class OnlineHelper
    {
        YejiHuntGameMode_OnlinePK gameMode;
        public SocketPlayer socketPlayer;
        public int roundID;
        /// <summary>Stays -1 until the room is ready; until then nothing is sent or applied.</summary>
        public int myPlayerIndex = -1;
        public bool gameEnd;

        WaitForSecondsRealtime uploadOnceTime = new WaitForSecondsRealtime(0.033f);
        Quaternion bowTargetQua;
        bool hasBowTargBtQua;
        int lastRoundID = -1;
        Dictionary<int, ArrowSync> arrowSyncMap = new Dictionary<int, ArrowSync>();
        Dictionary<int, Yeji> animalSyncMap = new Dictionary<int, Yeji>();

        public OnlineHelper(YejiHuntGameMode_OnlinePK gameMode)
        {
            this.gameMode = gameMode;
        }

        public bool IsMyPlayerInited()
        {
            return myPlayerIndex >= 0;
        }

        public bool IsMyPlayerRunning()
        {
            return myPlayerIndex == gameMode.currentPlayerIndex;
        }

        public bool IsMainHost()
        {
            return myPlayerIndex == 0;
        }

        public bool IsCopyHost()
        {
            return myPlayerIndex > 0;
        }

        public void InitSocketPlayer(Action successCallback)
        {
            socketPlayer = SocketPlayer.NewInstance();
            socketPlayer.onRoomReadyComplete = () =>
            {
                myPlayerIndex = GlobalData.playerIndexInRoom;
                successCallback?.Invoke();
            };
            socketPlayer.onReceivePKGameData = onReceivePKGameData;
            AutoSwitchBanUserControlBow();
            VelnoVel.CoroutineStarter.Start(CheckAndUpload());
        }

        /// <summary>
        /// The loop ends once this mode's GameMgr is no longer the active one.
        /// </summary>
        bool IsCanUpload()
        {
            return GameMgr.ins == gameMode.gameMgr && gameMode.gameMgr;
        }

        IEnumerator CheckAndUpload()
        {
            while (IsCanUpload())
            {
                // One bad frame is logged and the loop goes on.
                try
                {
                    Upload();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message + "\n" + e.StackTrace);
                }
                yield return uploadOnceTime;
            }
        }

        void onReceivePKGameData(string key, string data)
        {
            if (!IsMyPlayerInited())
            {
                return;
            }
            if (key == "logic")
            {
                JsonConvert.DeserializeObject<SyncLogicData>(data).Output(gameMode);
                AutoSwitchBanUserControlBow();
            }
            // Only the watching side applies the shooter's aim: quaternion x, y, z, w, bow phase and
            // aim scale.
            if (key == "bow" && !IsMyPlayerRunning())
            {
                string[] strs = data.Split(',');
                if (strs.Length == 6)
                {
                    bowTargetQua = new Quaternion(float.Parse(strs[0], CultureInfo.InvariantCulture), float.Parse(strs[1], CultureInfo.InvariantCulture), float.Parse(strs[2], CultureInfo.InvariantCulture), float.Parse(strs[3], CultureInfo.InvariantCulture));
                    hasBowTargBtQua = true;
                    ArmBow.ins.phase = int.Parse(strs[4]);
                    GameAssistUI.ins.playerScaleAimValue_OnlinePK = int.Parse(strs[5]);
                }
            }
            if (key == "arrow")
            {
                ApplyArrows(JsonConvert.DeserializeObject<List<ArrowSync.SyncData>>(data));
            }
            if (key == "onBowShoot")
            {
                GameEventCenter.ins.onBowArrowShootOut?.Invoke(null, null);
            }
            if (key == "DoNextShoot")
            {
                gameMode.DoNextShoot();
            }
            if (key == "animals")
            {
                ApplyAnimals(JsonConvert.DeserializeObject<List<YejiSyncData>>(data));
            }
            // The copy host's clock steps count only for the turn they were sent in.
            if (key == "RUpdate" && int.Parse(data) == roundID)
            {
                gameMode.OnUpdate(uploadOnceTime.waitTime, false);
            }
            // "uid,part": the hit is replayed on the host's bird of that uid.
            if (key == "OnHit")
            {
                string[] strs = data.Split(',');
                int uid = int.Parse(strs[0]);
                foreach (Yeji yeji in UnityEngine.Object.FindObjectsOfType<Yeji>())
                {
                    if (yeji.onlineHandler.uid == uid)
                    {
                        yeji.OnHitLogic(null, strs[1]);
                        break;
                    }
                }
            }
        }

        // The other side's live arrows: new ones are copied from the bow's arrow, gone ones removed.
        void ApplyArrows(List<ArrowSync.SyncData> syncDatas)
        {
            foreach (var pair in arrowSyncMap)
            {
                pair.Value.hasSetSyncData = false;
            }
            foreach (var syncData in syncDatas)
            {
                arrowSyncMap.TryGetValue(syncData.id, out ArrowSync arrowSync);
                if (arrowSync == null)
                {
                    arrowSync = GameObject.Instantiate(ArmBow.ins.arrow).AddComponent<ArrowSync>();
                    arrowSync.SetSyncData(syncData, true);
                    arrowSyncMap[syncData.id] = arrowSync;
                }
                else
                {
                    arrowSync.SetSyncData(syncData, false);
                }
                arrowSync.hasSetSyncData = true;
            }
            RemoveStale(arrowSyncMap, arrowSync => !arrowSync.hasSetSyncData);
        }

        // The host's birds: new ones are mirrored from the template, gone ones removed.
        void ApplyAnimals(List<YejiSyncData> syncDatas)
        {
            foreach (var pair in animalSyncMap)
            {
                pair.Value.onlineHandler.isInvalid = true;
            }
            foreach (var syncData in syncDatas)
            {
                animalSyncMap.TryGetValue(syncData.id, out Yeji yeji);
                if (yeji == null)
                {
                    GameObject go = GameObject.Instantiate(gameMode.animalPrefab, Vector3.zero, Quaternion.identity, gameMode.animalsBaseT);
                    yeji = go.GetComponent<Yeji>();
                    yeji.onlineHandler.isMirror = true;
                    go.SetActive(true);
                    animalSyncMap[syncData.id] = yeji;
                }
                yeji.onlineHandler.inputSyncData = syncData;
                yeji.onlineHandler.isInvalid = false;
            }
            RemoveStale(animalSyncMap, yeji => yeji.onlineHandler.isInvalid);
        }

        // Removes and destroys what the last sync left out.
        static void RemoveStale<T>(Dictionary<int, T> map, Func<T, bool> stale) where T : Component
        {
            foreach (int uid in map.Where(pair => stale(pair.Value)).Select(pair => pair.Key).ToList())
            {
                T objToRemove = map[uid];
                map.Remove(uid);
                // Unity's null check: the object may already be gone.
                if (objToRemove && objToRemove.gameObject)
                {
                    GameObject.Destroy(objToRemove.gameObject);
                }
            }
        }

        public void AutoSwitchBanUserControlBow()
        {
            // Only the device whose turn it is can move the bow camera and shoot.
            BowCamera.ins.banLogic = ArmBow.ins.banLogic = !IsMyPlayerRunning();
        }

        public void OnFrameUpdate()
        {
            if (!IsMyPlayerInited())
            {
                return;
            }
            AutoSwitchBanUserControlBow();
            if (!IsMyPlayerRunning() && hasBowTargBtQua)
            {
                // Eases toward the last received aim, hiding the gaps between updates.
                BowCamera.ins.transform.rotation = Quaternion.Lerp(BowCamera.ins.transform.rotation, bowTargetQua, Time.deltaTime * 12f);
            }
            // A new turn, local or synced, locks the bow and shows the ready view once per device.
            if (roundID > lastRoundID)
            {
                lastRoundID = roundID;
                gameMode.BanBowReady();
                gameMode.AddReadyView();
            }
            if (gameEnd && !gameMode.gameMgr.gameOver)
            {
                gameMode.AnnounceGameOver();
            }
        }

        void Upload()
        {
            if (!IsMyPlayerInited())
            {
                return;
            }
            if (IsMainHost())
            {
                socketPlayer.UploadPKGameData("logic", new SyncLogicData().Input(gameMode));
                List<YejiSyncData> animalSyncDatas = new List<YejiSyncData>();
                foreach (Yeji yeji in UnityEngine.Object.FindObjectsOfType<Yeji>())
                {
                    if (yeji.onlineHandler.outputSyncData != null)
                    {
                        animalSyncDatas.Add(yeji.onlineHandler.outputSyncData);
                    }
                }
                socketPlayer.UploadPKGameData("animals", animalSyncDatas);
            }
            if (IsMyPlayerRunning())
            {
                Quaternion ca = BowCamera.ins.transform.rotation;
                // An aim scale of 0 is sent when scaled aiming is off.
                int scaleV = GameAssistUI.ins.scaleAimOn ? GameAssistUI.ins.aimScaleValue : 0;
                socketPlayer.UploadPKGameData("bow", ca.x.ToString(CultureInfo.InvariantCulture) + "," + ca.y.ToString(CultureInfo.InvariantCulture) + "," + ca.z.ToString(CultureInfo.InvariantCulture) + "," + ca.w.ToString(CultureInfo.InvariantCulture) + "," + ArmBow.ins.phase + "," + scaleV);
            }
            List<ArrowSync.SyncData> arrowSyncDatas = new List<ArrowSync.SyncData>();
            foreach (Arrow arrow in Arrow.arrowSet)
            {
                if (arrow.outputSyncData != null && arrow.outputSyncData.inited)
                {
                    arrowSyncDatas.Add(arrow.outputSyncData);
                }
            }
            socketPlayer.UploadPKGameData("arrow", arrowSyncDatas);
            // The copy host drives the host's clock during its own turn, unless paused.
            if (IsCopyHost() && IsMyPlayerRunning() && !gameMode.pauseTimeCounting)
            {
                socketPlayer.UploadPKGameData("RUpdate", roundID.ToString());
            }
            foreach (Yeji yeji in UnityEngine.Object.FindObjectsOfType<Yeji>())
            {
                if (yeji.onlineHandler.onHitData != null)
                {
                    socketPlayer.UploadPKGameData("OnHit", yeji.onlineHandler.onHitData);
                    // Cleared after sending so each hit goes out once.
                    yeji.onlineHandler.onHitData = null;
                }
            }
        }
    }

    public int currentPlayerIndex;

    HunterGamePlayerScoreCounter hunterGamePlayerScoreCounter;
    OnlineHelper onlineHelper;

    float singleShootReadyTime = 30;
    float singleShootReadyTimeMax = 30;

    public YejiHuntGameMode_OnlinePK(GameMgr gameMgr) : base(gameMgr)
    {
        onlineHelper = new OnlineHelper(this);
        hunterGamePlayerScoreCounter = new HunterGamePlayerScoreCounter(this);
    }

    public override void Start()
    {
        onlineHelper.InitSocketPlayer(OnStart);
    }

    /// <summary>
    /// Player 1 neither makes birds nor counts its own arrows; it mirrors them from the host.
    /// </summary>
    void OnStart()
    {
        banCreateAnimal = onlineHelper.IsCopyHost();
        banOnBowArrowShootOut = onlineHelper.IsCopyHost();
        Yeji.InitPreHeights();
        SetLevel(5);
        AddHuntGameView();
        gameMgr.transform.Find("HunterGameView_LocalPK").gameObject.SetActive(true);
    }

    public override void onBowShoot()
    {
        if (onlineHelper.IsCopyHost())
        {
            onlineHelper.socketPlayer.UploadPKGameData("onBowShoot", "");
        }
    }

    /// <summary>
    /// On player 1 this only forwards the request; the host removes the birds brought down by a
    /// hit it replayed, and decides whether the turn passes.
    /// </summary>
    public override bool DoNextShoot()
    {
        if (onlineHelper.IsCopyHost())
        {
            onlineHelper.socketPlayer.UploadPKGameData("DoNextShoot", "");
            return false;
        }
        foreach (Yeji yeji in UnityEngine.Object.FindObjectsOfType<Yeji>())
        {
            if (yeji.onlineHandler.onDoNextShootWillDestroy)
            {
                GameObject.Destroy(yeji.gameObject);
            }
        }
        bool ret = base.DoNextShoot();
        if (ret)
        {
            NextPlayer();
        }
        return ret;
    }

    void AddReadyView()
    {
        var go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Views/PKGameReadyView_Challenge"));
        go.GetComponent<PKGameReadyView_Challenge>().currentPlayerIndex = currentPlayerIndex;
    }

    /// <summary>
    /// The other player's turn, with a full shot clock; the new round id starts the ready view on
    /// both devices.
    /// </summary>
    void NextPlayer()
    {
        currentPlayerIndex = (currentPlayerIndex + 1) % 2;
        singleShootReadyTime = singleShootReadyTimeMax;
        onlineHelper.roundID++;
    }

    public override void Update()
    {
        // The host runs the clock in its own turn; in player 1's turn RUpdate steps it.
        if (!onlineHelper.IsMyPlayerInited() || !onlineHelper.IsMainHost() || !onlineHelper.IsMyPlayerRunning())
        {
            return;
        }
        OnUpdate(Time.deltaTime, pauseTimeCounting);
    }

    /// <summary>
    /// The match clock ends the game at 0; the shot clock passes the turn at 0.
    /// </summary>
    void OnUpdate(float dt, bool _pauseTimeCounting)
    {
        if (gameMgr.gameOver || _pauseTimeCounting)
        {
            return;
        }
        if (time > 0)
        {
            time -= dt;
        }
        else
        {
            time = 0;
            AnnounceGameOver();
            return;
        }
        singleShootReadyTime -= dt;
        if (singleShootReadyTime <= 0)
        {
            ArmBow.ins.readyShoot();
            NextPlayer();
        }
    }

    public override void FrameUpdate()
    {
        onlineHelper.OnFrameUpdate();
    }

    public int GetCurrentPlayIndex()
    {
        return currentPlayerIndex;
    }

    public (float, float) GetSingleShootReadyTime()
    {
        return (singleShootReadyTime, singleShootReadyTimeMax);
    }

    public HunterGamePlayerScoreCounter getHunterGamePlayerScoreCounter()
    {
        return hunterGamePlayerScoreCounter;
    }
}
