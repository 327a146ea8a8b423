/*
 * Runs a two-player online rabbit hunt in which player index 0 (main host) owns the game logic and
 * animals and broadcasts them, while the other player (copy host) mirrors what it receives.
 * OnlineHelper starts a coroutine that calls Upload about every 0.033 s of real time and sends
 * keyed messages through SocketPlayer. onReceivePKGameData applies each incoming key to the local
 * scene. Only the player whose index equals currentPlayerIndex can use the bow; the other follows
 * the received bow rotation. The main host advances the clocks, either every frame on its own turn
 * or on "RUpdate" requests from the copy host. Nothing syncs until the room-ready callback sets
 * myPlayerIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

public class RabbitHuntGameMode_OnlinePK : RabbitHuntGameMode, ChallengeGameModeLocalPK {
	/// <summary>
	/// Snapshot of shared round state, sent by the main host as JSON under the "logic" key. Input
	/// copies state out of a game mode and Output writes it back into one.
	/// </summary>
	public class SyncLogicData {
		public int roundID;
		public int currentPlayerIndex;
		public float singleShootReadyTime;
		public int animalCount;
		public int arrowCount;
		public float time = 60;
		public int[] hitScores;
		public bool gameEnd;
		public SyncLogicData Input(RabbitHuntGameMode_OnlinePK src) {
			roundID = src.onlineHelper.roundID;
			currentPlayerIndex = src.currentPlayerIndex;
			singleShootReadyTime = src.singleShootReadyTime;
			animalCount = src.animalCount;
			arrowCount = src.arrowCount;
			time = src.time;
			hitScores = src.getHunterGamePlayerScoreCounter().hitScores;
			gameEnd = src.gameMgr.gameOver;
			return this;
		}

		public void Output(RabbitHuntGameMode_OnlinePK dest) {
			dest.onlineHelper.roundID = roundID;
			dest.currentPlayerIndex = currentPlayerIndex;
			dest.singleShootReadyTime = singleShootReadyTime;
			dest.animalCount= animalCount;
			dest.arrowCount = this.arrowCount;
			dest.time = this.time;
			dest.getHunterGamePlayerScoreCounter().hitScores = this.hitScores;
			// gameEnd goes to the helper instead of straight into gameMgr, so that OnFrameUpdate
			// can call AnnounceGameOver once on the receiving side.
			dest.onlineHelper.gameEnd = this.gameEnd;
		}
	}

	public class OnlineHelper {

		private RabbitHuntGameMode_OnlinePK gameMode;
		public SocketPlayer socketPlayer;
		public int roundID = 0;
		public int myPlayerIndex = -1;
		public bool gameEnd = false;

		/// <summary>
		/// A 0.033 s real-time wait gives roughly 30 uploads per second. Its waitTime is also the
		/// dt applied per "RUpdate", so each remote tick moves the clocks by 0.033 s.
		/// </summary>
		private WaitForSecondsRealtime uploadOnceTime = new WaitForSecondsRealtime(0.033f);

		private Quaternion bowTargetQua;
		private bool hasBowTargBtQua;
		/// <summary>
		/// Starts at -1 so that roundID 0 counts as a new round on the first frame and shows the
		/// ready view.
		/// </summary>
		private int lastRoundID = -1;
		/// <summary>
		/// Mirrored objects keyed by the sender's sync id, so repeated snapshots update the same
		/// instance instead of spawning new ones.
		/// </summary>
		private Dictionary<int, ArrowSync> arrowSyncMap = new Dictionary<int, ArrowSync>();
		private Dictionary<int, Rabbit> animalSyncMap = new Dictionary<int, Rabbit>();

		public OnlineHelper(RabbitHuntGameMode_OnlinePK gameMode) {
			this.gameMode = gameMode;
		}

		/// <summary>
		/// myPlayerIndex stays -1 until the room reports ready. After that it is the room slot,
		/// where 0 is the main host and anything higher is a copy host.
		/// </summary>
		public bool IsMyPlayerInited() {
			return myPlayerIndex >= 0;
		}
		public bool IsMyPlayerRunning() {
			return myPlayerIndex == gameMode.currentPlayerIndex;
		}
		public bool IsMainHost() {
			return (myPlayerIndex == 0);
		}
		public bool IsCopyHost() {
			return (myPlayerIndex > 0);
		}

		/// <summary>
		/// The upload coroutine starts at once, but Upload returns early until onRoomReadyComplete
		/// sets myPlayerIndex. The success callback runs only after that assignment.
		/// </summary>
		public void InitSocketPlayer(Action successCallback) {
			socketPlayer = SocketPlayer.NewInstance();
			socketPlayer.onRoomReadyComplete = () => {
				myPlayerIndex = GlobalData.playerIndexInRoom;
				successCallback?.Invoke();
			};
			socketPlayer.onReceivePKGameData = onReceivePKGameData;
			AutoSwitchBanUserControlBow();
			VelnoVel.CoroutineStarter.Start(CheckAndUpload());
		}

		/// <summary>
		/// The loop keeps going only while the global GameMgr.ins is still this mode's manager and
		/// that manager hasn't been destroyed (Unity's bool conversion on objects), so a scene
		/// change stops the uploads.
		/// </summary>
		bool IsCanUpload() {
			return GameMgr.ins == gameMode.gameMgr && gameMode.gameMgr;
		}

		IEnumerator CheckAndUpload() {
			Debug.Log("协程-同步数据-开始");
			while (IsCanUpload()) {
				// A failing upload is logged and swallowed, so one bad frame doesn't end the
				// coroutine.
				try {
					Upload();
				}
				catch(Exception e) {
					Debug.LogError(e.Message);
					Debug.LogError(e.StackTrace);
				}
				yield return uploadOnceTime;
			}
			Debug.Log("协程-同步数据-停止");
		}

		/// <summary>
		/// Every key is tested separately, and messages that arrive before the local player index
		/// is known are dropped.
		/// </summary>
		void onReceivePKGameData(string key,string data) {
			if (!IsMyPlayerInited()) {
				return;
			}
			if (key == "logic") {
				// The host's state overwrites local turn, timers, counts and scores, so the bow
				// ban is re-evaluated straight away in case the turn changed.
				JsonConvert.DeserializeObject<SyncLogicData>(data).Output(gameMode);
				AutoSwitchBanUserControlBow();
			}
			// Expected format is "x,y,z,w,phase,scale". It is applied only by the player who is
			// not shooting, and any other field count is ignored.
			if (key == "bow" && !IsMyPlayerRunning()) {
				var strs = data.Split(',');
				if (strs.Length == 6) {
					bowTargetQua.x = float.Parse(strs[0], CultureInfo.InvariantCulture);
					bowTargetQua.y = float.Parse(strs[1], CultureInfo.InvariantCulture);
					bowTargetQua.z = float.Parse(strs[2], CultureInfo.InvariantCulture);
					bowTargetQua.w = float.Parse(strs[3], CultureInfo.InvariantCulture);
					hasBowTargBtQua = true;
					ArmBow.ins.phase = int.Parse(strs[4]);
					GameAssistUI.ins.playerScaleAimValue_OnlinePK = int.Parse(strs[5]);
				}
			}
			if (key == "arrow") {
				List<ArrowSync.SyncData> syncDatas = JsonConvert.DeserializeObject<List<ArrowSync.SyncData>>(data);
				//清理无效数据
				foreach(var pair in arrowSyncMap) {
					pair.Value.hasSetSyncData = false;
				}

				GameObject arrow = ArmBow.ins.arrow;
				foreach (var syncData in syncDatas) {
					ArrowSync arrowSync;
					arrowSyncMap.TryGetValue(syncData.id, out arrowSync);
					if (arrowSync == null) {
						// An unseen id clones the local bow's arrow object and adds an ArrowSync.
						// The true flag marks this first assignment.
						arrowSync = GameObject.Instantiate(arrow).AddComponent<ArrowSync>();
						arrowSync.SetSyncData(syncData,true);
						arrowSyncMap[syncData.id] = arrowSync;
					}
					else {
						arrowSync.SetSyncData(syncData, false);
                    }
					arrowSync.hasSetSyncData = true;
				}

				//清楚没有更新的箭
				List<int> toDeleteUids = null;
				// Ids are collected first, because removing from a Dictionary while enumerating it
				// throws.
				foreach (var pair in arrowSyncMap) {
					if (!pair.Value.hasSetSyncData) {
						if (toDeleteUids == null) {
							toDeleteUids = new List<int>();
						}
						toDeleteUids.Add(pair.Key);
					}
				}
				if (toDeleteUids != null) {
					foreach (var uid in toDeleteUids) {
						var arrowToRemove = arrowSyncMap[uid];
						arrowSyncMap.Remove(uid);
						// Unity's overloaded null check skips objects that are already destroyed.
						if (arrowToRemove && arrowToRemove.gameObject) {
							GameObject.Destroy(arrowToRemove.gameObject);
						}
					}
				}



			}
			if (key == "onBowShoot") {

				// Replays the shooter's shoot event locally with null arguments.
				GameEventCenter.ins.onBowArrowShootOut?.Invoke(null,null);
			}

			if (key == "DoNextShoot") {
				// The role checks inside the DoNextShoot override decide whether this advances the
				// round or forwards the request.
				gameMode.DoNextShoot();
			}
			if (key == "animals") {
				// Same mark-and-sweep as for arrows. New ids spawn the animal prefab at the origin
				// under animalsBaseT, flagged isMirror and fed the received sync data.
				List<RabbitSyncData> syncDatas = JsonConvert.DeserializeObject<List<RabbitSyncData>>(data);
				//清理无效数据
				foreach (var pair in animalSyncMap) {
					pair.Value.isInvalid = true;
				}

				foreach (var syncData in syncDatas) {
					Rabbit animal;
					animalSyncMap.TryGetValue(syncData.id, out animal);
					if (animal == null) {
						GameObject go = GameObject.Instantiate(gameMode.animalPrefab, Vector3.zero, Quaternion.identity, gameMode.animalsBaseT);
						animal = go.GetComponent<Rabbit>();
						animal.isMirror = true;
						animal.inputSyncData = syncData;
						go.SetActive(true);
						animalSyncMap[syncData.id] = animal;
					}
					else {
						animal.inputSyncData = syncData;
					}
					animal.isInvalid = false;
				}

				//清楚没有更新的
				List<int> toDeleteUids = null;
				foreach (var pair in animalSyncMap) {
					if (pair.Value.isInvalid) {
						if (toDeleteUids == null) {
							toDeleteUids = new List<int>();
						}
						toDeleteUids.Add(pair.Key);
					}
				}
				if (toDeleteUids != null) {
					foreach (var uid in toDeleteUids) {
						var objToRemove = animalSyncMap[uid];
						animalSyncMap.Remove(uid);
						if (objToRemove && objToRemove.gameObject) {
							GameObject.Destroy(objToRemove.gameObject);
						}
					}
				}
			}


			// The request counts only if its round matches the local roundID. For example, a "3"
			// that arrives after the turn has moved to round 4 is ignored, so a late request can't
			// drain the next player's timer.
			if (key == "RUpdate" && int.Parse(data) == roundID) {
				gameMode.OnUpdate(uploadOnceTime.waitTime, false);
			}

			// Format is "uid,data". The first rabbit with that uid runs its hit logic with the
			// received data.
			if (key == "OnHit") {
				var strs = data.Split(',');
				int uid = int.Parse(strs[0]);
				string onHitData = strs[1];
				foreach(var rabbit in Rabbit.rabbitSet) {
					if (rabbit.uid == uid) {
						rabbit.OnHitLogic(null, onHitData);
						break;
					}
				}
			}
		}

		public void AutoSwitchBanUserControlBow() {
			// The camera and the bow are both locked whenever it is not the local player's turn.
			BowCamera.ins.banLogic = ArmBow.ins.banLogic = !IsMyPlayerRunning();
		}

		public void OnFrameUpdate() {
			if (!IsMyPlayerInited()) {
				return;
			}

			AutoSwitchBanUserControlBow(); 

			// The lerp factor is deltaTime*12, so at 60 fps each frame covers about 0.2 of the
			// remaining rotation toward the received target.
			if(!IsMyPlayerRunning()&&hasBowTargBtQua) {
				BowCamera.ins.transform.rotation = Quaternion.Lerp(BowCamera.ins.transform.rotation, bowTargetQua,Time.deltaTime * 12f);
			}

			// roundID rises on each player switch (locally on the host, via "logic" on the copy).
			// This runs once per new round: it bans the bow and shows the ready view.
			if(roundID > lastRoundID) {
				lastRoundID = roundID;
				gameMode.BanBowReady();
				gameMode.AddReadyView();
			}

			
			// The copy host learns of game end only through the "logic" flag.
			if(gameEnd && !gameMode.gameMgr.gameOver) {
				gameMode.AnnounceGameOver();
            }

		}


		/// <summary>
		/// Each upload checks its own role condition, so a single call may send anywhere from zero
		/// to all six kinds of message.
		/// </summary>
		void Upload() {
			if (!IsMyPlayerInited()) {
				return;
			}

			UploadLogic();
			UploadBow();
			UploadArrows();
			UploadAnimals();
			UploadRequestUpdate();
			UploadOnHit();
		}

		private void UploadLogic() {
			if (!IsMainHost()) {
				return;
			}
			SyncLogicData syncLogicData = new SyncLogicData().Input(gameMode);
			socketPlayer.UploadPKGameData("logic", syncLogicData);
		}

		/// <summary>
		/// Only the shooting player sends its aim, and the zoom value is sent as 0 whenever zoom
		/// aiming is off.
		/// </summary>
		void UploadBow() {
			if (!IsMyPlayerRunning()) {
				return;
			}

			Quaternion ca = BowCamera.ins.transform.rotation;
			int scaleV = GameAssistUI.ins.aimScaleValue;
			if (!GameAssistUI.ins.scaleAimOn) {
				scaleV = 0;
			}
			socketPlayer.UploadPKGameData("bow", "" + ca.x.ToString(CultureInfo.InvariantCulture) + "," + 
												   ca.y.ToString(CultureInfo.InvariantCulture) + "," +
												   ca.z.ToString(CultureInfo.InvariantCulture) + "," +
												   ca.w.ToString(CultureInfo.InvariantCulture) + "," +
												   ArmBow.ins.phase + "," +
												   scaleV);
		}


		/// <summary>
		/// Every player sends this, even when the list is empty. An empty list makes the receiver
		/// destroy all of its mirrored arrows.
		/// </summary>
		void UploadArrows() {
			List<ArrowSync.SyncData> arrowSyncDatas = new List<ArrowSync.SyncData>();
			foreach (var arrow in Arrow.arrowSet) {
				if(arrow.outputSyncData!= null&&arrow.outputSyncData.inited)
					arrowSyncDatas.Add(arrow.outputSyncData);
			}
			socketPlayer.UploadPKGameData("arrow", arrowSyncDatas);
		}

		void UploadAnimals() {
			if (!IsMainHost()) {
				return;
			}
			List<RabbitSyncData> animalSyncDatas = new List<RabbitSyncData>();
			foreach (var animal in Rabbit.rabbitSet) {
				if (animal.outputSyncData != null)
					animalSyncDatas.Add(animal.outputSyncData);
			}
			socketPlayer.UploadPKGameData("animals", animalSyncDatas);
		}

		/// <summary>
		/// Sent only by the copy host on its own turn while time is running, so the main host keeps
		/// ticking the clocks during that turn.
		/// </summary>
		void UploadRequestUpdate() {
			if (!IsCopyHost()) {
				return;
			}
			if (!IsMyPlayerRunning()) {
				return;
			}

			if (gameMode.pauseTimeCounting) {
				return;
			}

			socketPlayer.UploadPKGameData("RUpdate", "" + roundID);
		}

		/// <summary>
		/// onHitData is cleared after sending, so each hit goes out once.
		/// </summary>
		void UploadOnHit() {
			foreach(var rabbit in Rabbit.rabbitSet) {
				if(rabbit.onHitData!=null) {
					socketPlayer.UploadPKGameData("OnHit", rabbit.onHitData);
					rabbit.onHitData = null;
				}
			}
		}

	}

	/// <summary>
	/// Index of the player whose turn it is, alternating between 0 and 1.
	/// </summary>
	public int currentPlayerIndex;

	HunterGamePlayerScoreCounter hunterGamePlayerScoreCounter;
	OnlineHelper onlineHelper;
	public RabbitHuntGameMode_OnlinePK(GameMgr gameMgr) : base(gameMgr) {
		onlineHelper = new OnlineHelper(this);
		hunterGamePlayerScoreCounter = new HunterGamePlayerScoreCounter(this);
	}
	/// <summary>
	/// Setup waits for the room; OnStart runs only from the room-ready callback.
	/// </summary>
	public override void Start() {
		onlineHelper.InitSocketPlayer(OnStart);
	}
	/// <summary>
	/// The copy host turns off its own animal spawning and shoot-out handling and relies on the
	/// host's animals. The level is fixed at 5.
	/// </summary>
	void OnStart() {
		banCreateAnimal = onlineHelper.IsCopyHost();
		banOnBowArrowShootOut = onlineHelper.IsCopyHost();
        SetLevel(5);
		AddHuntGameView();
		gameMgr.transform.Find("HunterGameView_LocalPK").gameObject.SetActive(true);

	}

	/// <summary>
	/// Only the copy host forwards the shot; on the main host this override does nothing.
	/// </summary>
	public override void onBowShoot() {
		if (onlineHelper.IsCopyHost()) {
			onlineHelper.socketPlayer.UploadPKGameData("onBowShoot", "");
		}
	}

	/// <summary>
	/// The copy host forwards the request and reports false. The main host destroys animals flagged
	/// for removal, runs the base logic, and switches player only when that logic returns true.
	/// </summary>
	public override bool DoNextShoot() {
		if (onlineHelper.IsCopyHost()) {
			onlineHelper.socketPlayer.UploadPKGameData("DoNextShoot", "");
			return false;
		}
		else {
			foreach(var animal in Rabbit.rabbitSet) {
				if (animal.onDoNextShootWillDestroy) {
					GameObject.Destroy(animal.gameObject);
				}
			}
			
			var ret = base.DoNextShoot();
			if (ret)
				NextPlayerFinal();
			return ret;
		}
	}

	void AddReadyView() {
		var go = GameObject.Instantiate(
			Resources.Load<GameObject>("Prefabs/Views/PKGameReadyView_Challenge")
		);
		var comp = go.GetComponent<PKGameReadyView_Challenge>();
		comp.currentPlayerIndex = currentPlayerIndex;
	}

	/// <summary>
	/// Per-turn shot countdown in seconds, refilled from the max on every player switch.
	/// </summary>
	float singleShootReadyTime = 30;
	float singleShootReadyTimeMax = 30;
	void NextPlayerFinal() {
		NextPlayer();
	}

	public int GetCurrentPlayIndex() {
		return currentPlayerIndex;
	}

	public (float,float) GetSingleShootReadyTime() {
		return (singleShootReadyTime,singleShootReadyTimeMax);
	}

	/// <summary>
	/// Toggles 0→1→0. Bumping roundID is what triggers the ready view on both sides.
	/// </summary>
	private void NextPlayer() {
		currentPlayerIndex++;
		currentPlayerIndex %= 2;
		singleShootReadyTime = singleShootReadyTimeMax;
		onlineHelper.roundID++;
	}

	/// <summary>
	/// Only the main host ticks with frame time, and only during its own turn. During the copy
	/// host's turn, ticks arrive as "RUpdate" messages.
	/// </summary>
	public override void Update() {
		if (!onlineHelper.IsMyPlayerInited()) {
			return;
		}

		if (!onlineHelper.IsMainHost()) {
			return;
		}

		if (!onlineHelper.IsMyPlayerRunning()) {
			return;
		}
		OnUpdate(Time.deltaTime, pauseTimeCounting);
	}

	/// <summary>
	/// Once the match clock drops to 0 or below, the next call clamps it and announces game over,
	/// and the second check stops the turn timer. When the turn timer runs out, the bow is forced
	/// ready and the turn passes. For example, at 0.033 s per remote tick, 30 s lasts about 910
	/// ticks.
	/// </summary>
	private void OnUpdate(float dt,bool _pauseTimeCounting) {
		if (gameMgr.gameOver || _pauseTimeCounting) {
			return;
		}

		if (time > 0) {
			time -= dt;
		}
		else {
			time = 0;
			AnnounceGameOver();
		}

		if (gameMgr.gameOver || _pauseTimeCounting) {
			return;
		}

		singleShootReadyTime -= dt;
		if (singleShootReadyTime <= 0) {
			ArmBow.ins.readyShoot();
			NextPlayerFinal();
		}
	}


	public override void FrameUpdate() {
		onlineHelper.OnFrameUpdate();
	}

	public HunterGamePlayerScoreCounter getHunterGamePlayerScoreCounter() {
		return hunterGamePlayerScoreCounter;
	}
}
