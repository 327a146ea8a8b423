using VelnoVel;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设备校准View
/// </summary>
public class DeviceCalibrateView : MonoBehaviour, MenuBackInterface
{
    /// <summary>
    /// 陀螺仪校准按钮
    /// </summary>
    [SerializeField]
    private Button btnGyrCalibrate;
    /// <summary>
    /// 陀螺仪进度
    /// </summary>
    [SerializeField]
    private Text progressGyrCalibrate;
    /// <summary>
    /// 地磁进度
    /// </summary>
    [SerializeField]
    private Text progressMagCalibrate;
    /// <summary>
    /// 地磁校准检测到干扰的View
    /// </summary>
    [SerializeField]
    private GameObject prefab_MagInterferenceTipView;

    /// <summary>
    /// 地磁校准-恢复按钮
    /// </summary>
    [SerializeField]
    private GameObject magReset;

    /// <summary>
    /// 地磁校准-校准结果OK
    /// </summary>
    [SerializeField]
    private GameObject magTipOk;
    /// <summary>
    /// 地磁校准-校准结果OK2
    /// </summary>
    [SerializeField]
    private GameObject magTipOk2;

    /// <summary>
    /// 向后按钮
    /// </summary>
    [SerializeField]
    private Button btnBack;

    /// <summary>
    /// 向前按钮
    /// </summary>
    [SerializeField]
    private Button btnNext;

    /// <summary>
    /// 完成按钮
    /// </summary>
    [SerializeField]
    private Button btnFinish;

    /// <summary>
    /// 界面销毁时的回调
    /// </summary>
    public Action action_OnDestroy;

    /// <summary>
    /// 要校准的设备
    /// </summary>
    public DeviceCalibrateItem deviceCalibrateItem;
    /// <summary>
    /// 引导索引
    /// </summary>
    private int guideIndex;

    public static DeviceCalibrateView ins;


    [NonSerialized]
    public bool calibrateMagDoing = false;
    /// <summary>
    /// 开始校准地磁时间
    /// </summary>
    private float calibrateMagStartTime;
    public Action action_MagCalibarateOperateAndFinish;
    /// <summary>
    /// 校准【磁】完成1次(注意：不是重置磁)
    /// </summary>
    [NonSerialized]
    public int flag_MagCalibarateOperateAndFinish = -1;
    public Func<bool> action_OnClickMagCalibrateInterceptor;

    public Action action_GyrCalibarateOperateAndFinish;
    /// <summary>
    /// 校准【陀螺】完成1次
    /// </summary>
    [NonSerialized]
    public int flag_GyrCalibarateOperateAndFinish = -1;
    public Func<bool> action_OnClickGyrCalibrateInterceptor;

    [NonSerialized]
    public bool gyrCalibrating = false;
    private bool canUpdateGyrCalibrateProgress;
    /// <summary>
    /// 需要校准的设备
    /// </summary>
    private DeviceCalibrateItem[] deviceCalibrateItemForGuide = new DeviceCalibrateItem[] {
        DeviceCalibrateItem.Gyr,
        DeviceCalibrateItem.Mag,
    };

    public bool guide = true;

    /// <summary>
    /// 创建
    /// </summary>
    public static void Create(DeviceCalibrateItem itemType = DeviceCalibrateItem.Guide)
    {
        // Loads and spawns the prefab; the item and guide mode are set right after Instantiate,
        // before the new view's Start runs, so Start sees them.
        GameObject deviceCalibrateView = Instantiate(Resources.Load<GameObject>("Prefabs/Views/DeviceCalibrateView"));
        deviceCalibrateView.GetComponent<DeviceCalibrateView>().deviceCalibrateItem = itemType;
        // Guide mode is on only when opened with the Guide item; any other item shows that single
        // page with just the finish button.
        deviceCalibrateView.GetComponent<DeviceCalibrateView>().guide = itemType == DeviceCalibrateItem.Guide;

    }

    /// <summary>
    /// 在Awake进行资源的加载
    /// </summary>
    private void Awake()
    {
        // Only one live view is tracked; OnDestroy clears this only if it still points to this
        // instance, so a newer view is not unset.
        ins = this;
        try { GlobalEventCenter.ins.onDeviceCalibrateViewAwakeChanged?.Invoke(true); }
        catch (Exception e) { Debug.LogError(e.Message); }

        // Paired with Unload in OnDestroy; each Awake must be matched by exactly one destroy.
        RenderModuleCamera.Load();
    }

    private void Start()
    {
        btnGyrCalibrate.GetComponent<Button>().onClick.AddListener(this.ClickGyrCalibrate);
        magReset.GetComponent<Button>().onClick.AddListener(ClickResetMag);
        btnBack.GetComponent<Button>().onClick.AddListener(() =>
        {
            this.guideIndex--;
            this.RefreshPage();
        });
        btnNext.GetComponent<Button>().onClick.AddListener(() =>
        {
            this.guideIndex++;
            this.RefreshPage();
        });
        btnFinish.GetComponent<Button>().onClick.AddListener(() =>
        {
            Destroy(gameObject);

            // Finishing the guide is reported only when the player reached the last page; when
            // nothing needed calibrating guideIndex is -1, so nothing is reported.
            if (guide && guideIndex == deviceCalibrateItemForGuide.Length - 1)
            {
                GameMgr.ins.FinishDeviceCalibrateGuide();
            }
        });

        //如果是引导模式, 则只校准没有校准过的。
        if (this.guide)
        {
            // In guide mode the default list is replaced by only the steps not yet completed; on a
            // device not running 9-axis the list stays empty.
            List<DeviceCalibrateItem> deviceCalibrateItemForGuideList = new List<DeviceCalibrateItem>();
            //如果【AIM设备是9轴的设备】
            if (AimHandler.ins.bRuning9Axis())
            {
                //陀螺仪没校准，加入校准列表
                if (!AimHandler.ins.IsGyrCompleted()) deviceCalibrateItemForGuideList.Add(DeviceCalibrateItem.Gyr);
                //地磁没校准，加入校准列表
                if (!AimHandler.ins.IsMagCompleted()) deviceCalibrateItemForGuideList.Add(DeviceCalibrateItem.Mag);
            }
            this.deviceCalibrateItemForGuide = deviceCalibrateItemForGuideList.ToArray();

            //没有需要校准的东西,则直接点击关闭按钮
            if (deviceCalibrateItemForGuide.Length == 0)
            {
                // Set to -1 so the finish handler's last-page check fails, then the view closes
                // itself without showing a page.
                this.guideIndex = -1;
                btnFinish.GetComponent<Button>().onClick.Invoke();
                // Returning skips RefreshPage, which would index an empty array.
                return;
            }
        }
        this.RefreshPage();

        // Guide views are never registered for menu back, so the back key cannot close a guide.
        if (!this.guide)
            PersistenHandler.ins?.menuBackCtr.views.Add(this);
    }

    private void OnDestroy()
    {
        if (ins == this) ins = null;

        PersistenHandler.ins?.menuBackCtr.views.Remove(this);

        try { GlobalEventCenter.ins.onDeviceCalibrateViewAwakeChanged?.Invoke(false); }
        catch (Exception e) { Debug.LogError(e.Message); }

        RenderModuleCamera.Unload();

        this.action_OnDestroy?.Invoke();
    }

    public bool OnMenuBack()
    {
        // The finish button is non-interactable while a calibration runs, so back is refused
        // (returns false) until it stops.
        bool noInteractable = btnFinish.interactable;
        if (noInteractable) Destroy(gameObject);
        return noInteractable;
    }

    /// <summary>
    /// 在update中对数据进行刷新
    /// </summary>
    private void Update()
    {
        this.UpdateForGyr();
        this.UpdateForMag();
    }

    /// <summary>
    /// 刷新页面
    /// </summary>
    private void RefreshPage()
    {
        //如果是引导, 点击下一步直到结束; 非引导过来时，点击完成直接结束
        if (guide)
        {
            // guideIndex must stay within the list; the back/next buttons shown below only allow
            // moves inside 0..Length-1.
            deviceCalibrateItem = deviceCalibrateItemForGuide[guideIndex];
            if (deviceCalibrateItemForGuide.Length == 1)
            {
                btnBack.gameObject.SetActive(false);
                btnNext.gameObject.SetActive(false);
                btnFinish.gameObject.SetActive(true);
            }
            else if (guideIndex == 0)
            {
                btnBack.gameObject.SetActive(false);
                btnNext.gameObject.SetActive(true);
                btnFinish.gameObject.SetActive(false);
            }
            else if (guideIndex == deviceCalibrateItemForGuide.Length - 1)
            {
                btnBack.gameObject.SetActive(true);
                btnNext.gameObject.SetActive(false);
                btnFinish.gameObject.SetActive(true);
            }
            else
            {
                btnBack.gameObject.SetActive(true);
                btnNext.gameObject.SetActive(true);
                btnFinish.gameObject.SetActive(false);
            }
        }
        else
        {
            btnBack.gameObject.SetActive(false);
            btnNext.gameObject.SetActive(false);
            btnFinish.gameObject.SetActive(true);
        }

        // Child objects named "Gyr" and "Mag" must exist under this view; Find returns null
        // otherwise.
        this.transform.Find("Gyr").gameObject.SetActive(this.deviceCalibrateItem == DeviceCalibrateItem.Gyr);
        this.transform.Find("Mag").gameObject.SetActive(this.deviceCalibrateItem == DeviceCalibrateItem.Mag);
        this.RefreshResetMagBtn();
        this.RefreshGyrBtn();

        if (deviceCalibrateItem == DeviceCalibrateItem.Gyr)
        {
            // Every item other than Gyr, including Mag, uses the 9-axis render mode.
            RenderModuleCamera.ins?.SetMode(RenderModuleMode.forCalibrateGyr);
        }
        else
        {
            RenderModuleCamera.ins?.SetMode(RenderModuleMode.forCalibrate9Axis);
        }
    }


    /// <summary>
    /// 更新重置按钮为实心的蓝色或红色
    /// </summary>
    private void RefreshResetMagBtn()
    {
        if (this.calibrateMagDoing)
        {
            this.magReset.GetComponentInChildren<Text>().color = Color.red;
            // 121, 116 and 85 are text keys for the button label; the same keys are used for the
            // gyroscope button.
            this.magReset.GetComponentInChildren<TextAutoLanguage>().SetText(121);
        }
        else
        {
            Color color;
            ColorUtility.TryParseHtmlString("#005AB6", out color);
            this.magReset.GetComponentInChildren<Text>(true).color = color;
            //如果磁校准已经完成
            if (AimHandler.ins.IsMagCompleted())
            {
                this.magReset.GetComponentInChildren<TextAutoLanguage>(true).SetText(116);
            }
            //如果磁校准未完成
            else
            {
                this.magReset.GetComponentInChildren<TextAutoLanguage>(true).SetText(85);
            }
        }
    }

    private void ClickResetMag()
    {
        // An interceptor returning true swallows the click entirely, including stopping a running
        // calibration.
        if (action_OnClickMagCalibrateInterceptor != null && action_OnClickMagCalibrateInterceptor())
        {
            //执行完拦截器，终止操作
            return;
        }

        // Starting requires a Bluetooth connection; stopping is always allowed so a run can be
        // cancelled after a disconnect.
        if (!calibrateMagDoing && BluetoothAim.ins.status != BluetoothStatusEnum.ConnectSuccess)
        {
            PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("device-calibrate_n-connect"));
            return;
        }

        calibrateMagDoing = !calibrateMagDoing;
        if (calibrateMagDoing)
        {
            this.calibrateMagStartTime = Time.realtimeSinceStartup;
            AimHandler.ins.ResetMag();
            // 0 arms the one-shot completion callback; UpdateForMag sets it to 1 when it fires, so
            // it runs once per started run.
            flag_MagCalibarateOperateAndFinish = 0;
        }
        else
        {
            // Manual stop restores the previous calibration record and marks it as not OK.
            Axis9CalibrateRecord.ResumeCalibrateRecord(LoginMgr.myUserInfo.mac);
            Axis9CalibrateRecord.SetCalibrateOkRecord(LoginMgr.myUserInfo.mac, false);
        }

        // Navigation and finish stay disabled for as long as a run is active.
        this.interactableAllSkipBtns(!calibrateMagDoing);
        this.RefreshResetMagBtn();
    }

    private void CancelResetMag()
    {
        // Ends the run without restoring any record, unlike a manual stop in ClickResetMag.
        calibrateMagDoing = false;
        this.interactableAllSkipBtns(!calibrateMagDoing);
        this.RefreshResetMagBtn();
    }

    /// <summary>
    /// 更新地磁校准进度
    /// </summary>
    private void UpdateForMag()
    {
        if (this.deviceCalibrateItem == DeviceCalibrateItem.Mag)
        {
            //地磁没校准完成
            if (!AimHandler.ins.IsMagCompleted())
            {
                this.progressMagCalibrate.gameObject.SetActive(true);
                magTipOk.SetActive(false);
                magTipOk2.SetActive(false);
                //如果地磁是刷新状态
                if (calibrateMagDoing)
                {
                    // Progress is pure elapsed time over a 20 s window, e.g. 5 s gives 25%;
                    // reaching 100% without completion is treated as interference.
                    int showProcess = Mathf.FloorToInt(((Time.realtimeSinceStartup - calibrateMagStartTime) / 20f) * 100);
                    if (showProcess >= 100)
                    {
                        CancelResetMag();
                        GameObject magTipView = Instantiate(prefab_MagInterferenceTipView);
                        NewUserGuider newUserGuiderInstance = GameObject.FindObjectOfType<NewUserGuider>();
                        //如果存在引导界面, 且引导界面激活中
                        if (newUserGuiderInstance && newUserGuiderInstance.gameObject && newUserGuiderInstance.gameObject.activeSelf)
                        {
                            // The tip is raised one sort order above the active new-user guide if
                            // present, otherwise above this view, so it is not hidden.
                            CanvasUtils.PlusSortOrder(newUserGuiderInstance.gameObject, magTipView, 1);
                        }
                        else
                        {
                            CanvasUtils.PlusSortOrder(this.gameObject, magTipView, 1);
                        }
                        PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("tip_mag-calibrate_please-leave-interfere"));
                    }
                    else
                    {
                        progressMagCalibrate.text = showProcess.ToString() + "%";
                    }
                }
                else
                {
                    progressMagCalibrate.text = "0%";
                }
            }
            //地磁校准完成
            else
            {
                this.progressMagCalibrate.gameObject.SetActive(false);
                magTipOk.SetActive(true);

                //地磁校准完成后，停掉刷新状态
                if (calibrateMagDoing)
                {
                    this.CancelResetMag();
                }

                // Fires only when the completion follows a run started from this view, not when
                // the magnetometer was already calibrated.
                if (flag_MagCalibarateOperateAndFinish == 0)
                {
                    flag_MagCalibarateOperateAndFinish = 1;
                    action_MagCalibarateOperateAndFinish?.Invoke();
                }
            }
        }
    }

    #region 陀螺仪相关
    /// <summary>
    /// 点击校准陀螺仪
    /// </summary>
    private void ClickGyrCalibrate()
    {
        // An interceptor returning true swallows the click, including a stop.
        if (action_OnClickGyrCalibrateInterceptor != null && action_OnClickGyrCalibrateInterceptor())
        {
            //执行完拦截器，终止操作
            return;
        }
        if (!this.gyrCalibrating && BluetoothAim.ins.status != BluetoothStatusEnum.ConnectSuccess)
        {
            PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("device-calibrate_n-connect"));
            return;
        }

        // The same button both starts and stops; skip buttons are disabled while running.
        this.gyrCalibrating = !this.gyrCalibrating;
        this.interactableAllSkipBtns(!this.gyrCalibrating);

        if (this.gyrCalibrating)
        {
            AimHandler.ins.gyrCalibrateCompleteCount = 0;
            canUpdateGyrCalibrateProgress = true;
            flag_GyrCalibarateOperateAndFinish = 0;
        }
        else
        {
            canUpdateGyrCalibrateProgress = false;
        }

        // Gyroscope data is reset on both start and stop before calibration mode is switched.
        AimHandler.ins.ResetGyr();
        AimHandler.ins.CalibrateGyr(this.gyrCalibrating);
        this.RefreshGyrBtn();
    }

    /// <summary>
    /// 校准陀螺仪完成
    /// </summary>
    private void FinishGyrCalibrate()
    {
        this.gyrCalibrating = false;
        this.interactableAllSkipBtns(true);
        canUpdateGyrCalibrateProgress = false;    //停止更新校准进度

        AimHandler.ins.CalibrateGyr(false);
        // Saving runs as a coroutine on this view, so destroying the view stops it.
        StartCoroutine(AimHandler.ins.SaveGyr());

        this.RefreshGyrBtn();
    }

    /// <summary>
    /// 更新陀螺仪校准进度
    /// </summary>
    private void UpdateForGyr()
    {
        if (this.deviceCalibrateItem != DeviceCalibrateItem.Gyr) return;

        if (canUpdateGyrCalibrateProgress)
        {
            // Integer division, e.g. 30 of 200 samples gives 15%; gyrCalibrateTotalCount must be
            // non-zero.
            int progress = AimHandler.ins.gyrCalibrateCompleteCount * 100 / AimHandler.ins.gyrCalibrateTotalCount;
            progressGyrCalibrate.text = progress.ToString() + "%";

            if (progress >= 100)
            {
                FinishGyrCalibrate();
                // The callback fires only for a run started here, once per run.
                if (flag_GyrCalibarateOperateAndFinish == 0)
                {
                    flag_GyrCalibarateOperateAndFinish = 1;
                    action_GyrCalibarateOperateAndFinish?.Invoke();
                }

            }
        }
        else
        {
            //如果是【陀螺仪没有校准完成】
            if (!AimHandler.ins.IsGyrCompleted())
            {
                progressGyrCalibrate.text = 0 + "%";
            }
            //如果是【陀螺仪校准完成】
            else
            {
                progressGyrCalibrate.text = "100%";
            }
        }

    }

    /// <summary>
    /// 刷新陀螺仪校准按钮
    /// </summary>
    private void RefreshGyrBtn()
    {
        Button btnCalibrate = btnGyrCalibrate.GetComponent<Button>();
        // In guide mode the button is only greyed out once done; its label and colour are never
        // switched, and the greying is not undone.
        if (this.guide)
        {
            //如果陀螺仪已经校准完成, 则禁用按钮
            if (AimHandler.ins.IsGyrCompleted())
            {
                btnCalibrate.enabled = false;
                btnCalibrate.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Common/ButtonGray");
                btnCalibrate.GetComponentInChildren<Text>(true).color = Color.gray;
            }
        }
        else
        {
            if (this.gyrCalibrating)
            {
                btnCalibrate.GetComponentInChildren<TextAutoLanguage>().SetText(121);
                btnCalibrate.GetComponentInChildren<Text>().color = Color.red;
            }
            else
            {
                btnCalibrate.GetComponentInChildren<TextAutoLanguage>(true).SetText(AimHandler.ins.IsGyrCompleted() ? 116 : 85);

                Color color;
                ColorUtility.TryParseHtmlString("#005AB6", out color);
                btnCalibrate.GetComponentInChildren<Text>(true).color = color;
            }
        }
    }

    #endregion 陀螺仪相关

    /// <summary>
    /// 将所有跳过相关按钮(包括完成按钮)设置为可用或不可用
    /// </summary>
    /// <param name="value"></param>
    private void interactableAllSkipBtns(bool value)
    {
        btnBack.interactable = value;
        btnNext.interactable = value;
        btnFinish.interactable = value;
    }
}
