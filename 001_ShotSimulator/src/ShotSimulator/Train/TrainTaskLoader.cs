/*
 * Runs training sessions from a single scene object. Awake loads every training and firearm asset
 * from Resources and picks the firearm for the current device. PrepareTrain builds a handle by
 * reflection from the asset's class name, loads its scene additively and prepares it, after which
 * StartTrainTask must be called. Each frame, Update raycasts from the virtual cursor to feed
 * enter, hover, exit and shot events to the handle, and keys stand in for magazine events. The
 * handle reports back through callbacks registered here, which swap UI views and the cursor.
 */
using BaseData;
using ProjectBase.UI;
using ShotSimulator.Target;
using ShotSimulator.Train.Info;
using ShotSimulator.Train.Metrics;
using ShotSimulator.UI;
using BelraLio;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;

namespace ShotSimulator.Train
{
	public class TrainTaskLoader:MonoSingleton<TrainTaskLoader>
	{
		/// <summary>
		/// Loaded in Awake from a fixed Resources path, replacing any inspector value.
		/// </summary>
		public MetricsTypeConfig m_MetricsTypeConfig;
		BaseTrainInfo[] m_TrainInfos;

		public BaseTrainInfo[] TrainInfos
		{
			get
			{
				return m_TrainInfos;
			}
			private set
			{
				m_TrainInfos = value;
			}
		}

		/// <summary>
		/// The active session; null until PrepareTrain and again after FinishTrain, and every input
		/// path checks it before use.
		/// </summary>
		BaseTrainHandle curTrainHandle;

		BaseFirearmData[] m_FirearmDatas;

		/// <summary>
		/// Visible in the inspector, but Awake overwrites it with the asset matching the current
		/// device.
		/// </summary>
		[SerializeField]
		BaseFirearmData curFirearmData;

		public BaseFirearmData[] FirearmDatas
		{
			get
			{
				return m_FirearmDatas;
			}
			private set
			{
				m_FirearmDatas = value;
			}
		}

		public BaseTrainHandle CurTrainHandle
		{
			get => curTrainHandle;
		}
		public BaseFirearmData CurFirearmData => curFirearmData;

		/// <summary>
		/// Target under the cursor as tracked by Update; it is null while nothing is hit and is
		/// passed to the handle on each shot.
		/// </summary>
		BaseShotTarget curShootingTarget;

		private void Awake()
		{
			// Asks for external storage read access only when it isn't granted yet; loading below
			// goes on without checking the answer.
			if (!Permission.HasUserAuthorizedPermission(Permission.ExternalStorageRead))
			{
				Permission.RequestUserPermission(Permission.ExternalStorageRead);
			}

			// Loads every asset of each type under these Resources folders, in whatever order
			// Resources returns them.
			TrainInfos = Resources.LoadAll<BaseTrainInfo>("ScriptableObjects/TrainInfo");
			FirearmDatas = Resources.LoadAll<BaseFirearmData>("ScriptableObjects/Firearm");

			m_MetricsTypeConfig = Resources.Load<MetricsTypeConfig>("ScriptableObjects/Config/指标类型表");
			// If no asset matches the device chosen in Main, this stays null, and that null is
			// later passed to each new handle's InitGunData.
			curFirearmData = GetFirearmData(Main.GetInstance().CurrentFirearmDevice);

			Debug.Log("[TrainTaskLoader] CurrentFirearmDevice：" + Main.GetInstance().CurrentFirearmDevice.ToString());

			Debug.Log("[TrainTaskLoader] curFirearmData：" + curFirearmData.gunName);
		}

		/// <summary>
		/// Linear scan returning the first asset with the given device type, so with duplicates the
		/// earlier loaded one wins; returns null when none matches.
		/// </summary>
		private BaseFirearmData GetFirearmData(FirearmDeviceType type)
		{
			for (int i = 0; i < FirearmDatas.Length; i++)
			{
				if (FirearmDatas[i].firearmDeviceType == type)
				{
					return FirearmDatas[i];
				}
			}

			return null;
		}

		// 射击
		public void Shoot(float speed)
		{
			// A click landing on a UI element is swallowed so pressing a button doesn't count as a
			// shot.
			if(VirtualMouse.GetInstance().IsSelectUIObject())
			{
				return;
			}

			if (curTrainHandle == null)
				return;
			// Shots only count while a session is running and not paused.
			if (!curTrainHandle.IsRunning || curTrainHandle.IsPause)
				return;

			// The target may be null, so a miss still reaches the handle together with the
			// cursor's screen position.
			curTrainHandle.OnShottedTarget(curShootingTarget, VirtualMouse.GetInstance().screenPos );
		}

		//弹夹状态变化
		public void ChangedMagazineStatus(BluetoothDeviceType bleDeviceType, BluetoothDeviceStatus gunStatusEnum)
		{
			if (curTrainHandle == null)
				return;
			if (!curTrainHandle.IsRunning || curTrainHandle.IsPause)
				return;

			// Separation removes the magazine, loading reloads it and chambered sets the handle's
			// flag; any other status falls through and is ignored.
			switch(gunStatusEnum)
			{
				case BluetoothDeviceStatus.MagazineSeparation:
					curTrainHandle.SeparationMagazine();
					break;
				case BluetoothDeviceStatus.MagazineLoading:
					curTrainHandle.ReloadMagazine();
					break;
				case BluetoothDeviceStatus.Chambered:
					curTrainHandle.IsChambered = true;
					break;
			}
		}

		void Update()
		{
			// Nothing is tracked or forwarded unless a session is running and unpaused.
			if (curTrainHandle == null)
				return;
			if (!curTrainHandle.IsRunning || curTrainHandle.IsPause)
				return;

			RaycastHit hit;
			// Casts up to 100 units from the main camera through the virtual cursor, hitting only
			// the ShotTarget layer; the target comes from the hit collider's parent chain.
			if (Physics.Raycast(Camera.main.ScreenPointToRay(VirtualMouse.GetInstance().screenPos), out hit, 100, 1 << LayerMask.NameToLayer("ShotTarget")))
			{
				BaseShotTarget target = hit.transform.GetComponentInParent<BaseShotTarget>();
				// Hover transitions: the first hit enters, the same target hovers, and a different
				// one exits the old target then enters the new. Example: moving from A straight
				// onto B in one frame gives exit A, then enter B.
				if (curShootingTarget == null)
				{
					curShootingTarget = target;
					curTrainHandle.OnEnteredTarget(curShootingTarget);
				}
				else if (curShootingTarget == target)
				{
					curTrainHandle.OnHoveringTarget(curShootingTarget);
				}
				else
				{
					curTrainHandle.OnExitedTarget(curShootingTarget);
					curShootingTarget = target;
					curTrainHandle.OnEnteredTarget(curShootingTarget);
				}
			}
			else
			{
				// With no hit, the previous target gets a single exit, while the not-entering
				// event fires on every such frame.
				if (curShootingTarget != null)
				{
					curTrainHandle.OnExitedTarget(curShootingTarget);
					curShootingTarget = null;
				}

				curTrainHandle.OnNotEnteringTarget(null);
			}


			// Mouse clicks go through Shoot, which repeats the state checks and adds the UI check.
			if (Input.GetMouseButtonDown(0))
			{
				Shoot(0);
			}

			if(Input.GetKeyDown(KeyCode.R))
			{
				ChangedMagazineStatus(BluetoothDeviceType.Project_Gun, BluetoothDeviceStatus.MagazineLoading);
			}
			else if(Input.GetKeyDown(KeyCode.S))
			{
				if (curTrainHandle == null)
					return;
				if (!curTrainHandle.IsRunning || curTrainHandle.IsPause)
					return;

				curTrainHandle.SeparationMagazine();
			}

			if(Input.GetKeyDown(KeyCode.C))
			{
				ChangedMagazineStatus(BluetoothDeviceType.Project_Gun, BluetoothDeviceStatus.Chambered);
			}
		}

		// 准备训练
		public void PrepareTrain(BaseTrainInfo info,DifficultyType type)
		{
			// The handle is built and stored before the scene loads, but its PrepareTrain runs
			// only in the load callback, or at once when the scene is already loaded.
			BaseTrainCallBack callBack = NewTrainCallBack();
			curTrainHandle = ConstructorTrainHandle(info.trainHandleClassName, info, callBack,type);
			LoadEnvironmentScene(info.environmentScene, () =>
			{
				curTrainHandle.PrepareTrain();
			});
		}

		/// <summary>
		/// Name of the additive environment scene currently loaded; empty until the first
		/// PrepareTrain.
		/// </summary>
		private string current_EnvScene = string.Empty;
		private void LoadEnvironmentScene(string sceneName, UnityEngine.Events.UnityAction action)
		{
			// Switching scenes unloads the old one first, while asking again for the same scene
			// skips loading and invokes the action directly. Example: A then B unloads A and loads
			// B; B then B just runs the action.
			if (current_EnvScene != string.Empty && current_EnvScene != sceneName)
			{
				BaseManager<ScenesManager>.GetInstance().UnloadSceneAsyn(current_EnvScene, null);
			}

			if (current_EnvScene != sceneName)
			{
				current_EnvScene = sceneName;
				BaseManager<ScenesManager>.GetInstance().LoadSceneAsyn(sceneName, action, LoadSceneMode.Additive);
			}
			else
			{
				action?.Invoke();
			}
		}

		BaseTrainHandle ConstructorTrainHandle(string typeName, BaseTrainInfo info, BaseTrainCallBack callback, DifficultyType type)
		{
			// typeName must resolve through Type.GetType, so it has to be namespace-qualified (and
			// assembly-qualified outside the calling assembly), and the type needs a constructor
			// taking callback, info and difficulty in that order.
			var obj = System.Activator.CreateInstance(System.Type.GetType(typeName), new object[] { callback, info, type });
			(obj as BaseTrainHandle).InitGunData( curFirearmData );
			return obj as BaseTrainHandle;
		}

		// 开始训练
		public void StartTrainTask()
		{
			// Precondition: PrepareTrain has run, since the handle is used here without a null
			// check.
			curTrainHandle.StartTrain();
		}

		// 构造回调事件
		BaseTrainCallBack NewTrainCallBack()
		{
			BaseTrainCallBack callBack = new BaseTrainCallBack();
			callBack.AddTrainCallBack(TrainEventType.OnPrepare, OnPrepareTrainCallBack);
			callBack.AddTrainCallBack(TrainEventType.OnStartTrain, OnStartTrainCallBack);
			// Pause and continue share one handler, which tells them apart by reading
			// handle.IsPause.
			callBack.AddTrainCallBack(TrainEventType.OnPauseTrain, OnContinueOrPauseTrainCallBack);
			callBack.AddTrainCallBack(TrainEventType.OnContinueTrain, OnContinueOrPauseTrainCallBack);
			callBack.AddTrainCallBack(TrainEventType.OnExitTrain, OnExitTrainCallBack);
			callBack.AddTrainCallBack(TrainEventType.OnCompleteTrain, OnCompleteTrainCallBack);
			return callBack;
		}

		// 继续或暂停训练
		public void SetContinueOrPauseTrain(bool pause)
		{
			if (curTrainHandle != null)
			{
				if (pause)
					curTrainHandle.PauseTrain();
				else
					curTrainHandle.ContinueTrain();
			}
		}

		// 退出训练
		public void FinishTrain()
		{
			if (curTrainHandle != null)
			{
				curTrainHandle.ExitTrain();
				// Clearing the handle after ExitTrain stops Update and device input from driving
				// the finished session.
				curTrainHandle = null;
			}
		}

		// 重新开始训练
		public void ReStartTrain()
		{
			if (curTrainHandle != null)
			{
				// Restart reuses the same handle and scene and prepares again, rather than
				// building a new handle.
				curTrainHandle.PrepareTrain();
			}
		}


		// 准备训练回调
		public void OnPrepareTrainCallBack(BaseTrainHandle handle)
		{
			// Replaces all views with the execution view and the UI cursor; the task's own cursor
			// is applied only once training starts.
			UIManager.GetInstance().HideAllUIView();
			UIManager.GetInstance().ShowUIView("ExecuteTrainUIView", handle);
			UIManager.GetInstance().ShowUIView("CursorUIView",CursorType.UICursor);
		}
		
		// 开始训练回调
		public void OnStartTrainCallBack(BaseTrainHandle handle)
		{
			((CursorUIView)UIManager.GetInstance().GetOnShowUIView("CursorUIView")).SetArguments(handle.TrainInfo.cursorType);
		}

		// 结束训练回调
		public void OnCompleteTrainCallBack(BaseTrainHandle handle)
		{
			UIManager.GetInstance().HideAllUIView();
			// The finished handle is passed to the settlement view.
			UIManager.GetInstance().ShowUIView("TrainSettlementUIView", handle);
			UIManager.GetInstance().ShowUIView("CursorUIView",CursorType.UICursor);
		}

		// 继续或暂停训练回调
		public void OnContinueOrPauseTrainCallBack(BaseTrainHandle handle)
		{
			// Relies on the cursor view already showing, as the prepare callback opened it.
			CursorUIView cursorUIView = ((CursorUIView)UIManager.GetInstance().GetOnShowUIView("CursorUIView"));
			// A paused session shows the UI cursor, and resuming restores the task's configured
			// cursor type.
			if (handle.IsPause)
			{
				cursorUIView.SetArguments(CursorType.UICursor);
			}
			else
			{
				cursorUIView.SetArguments(handle.TrainInfo.cursorType);
			}
		}

		// 退出训练回调
		public void OnExitTrainCallBack(BaseTrainHandle handle)
		{
			// Exiting returns to the task info view with the UI cursor.
			UIManager.GetInstance().HideAllUIView();
			UIManager.GetInstance().ShowUIView("TrainTaskInfoUIView");
			UIManager.GetInstance().ShowUIView("CursorUIView",CursorType.UICursor);
		}
	}
}
