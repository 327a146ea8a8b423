/*
 * Drives the gyro calibration screen for whichever Bluetooth player slot is active, first or
 * second. The calibrate button toggles a run, and Update polls progress every frame. Once progress
 * reaches 100, finishing runs a single time, guarded by flag_GyrCalibarateOperateAndFinish: it
 * fires the completion callback and, for runs started from the button, tries OnClick_Next.
 * Separately, Update watches for a completed gyro state; one second after it first sees one
 * outside a running session, the Next button may move from this view to MagGuidanceView. Any other
 * player value leaves the calibrate button and per-frame updates with nothing to do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GyrGuidanceView : MonoBehaviour
{
    #region 陀螺校准相关属性的方法

    [SerializeField]
    private Button btnGyrCalibrate; // 陀螺校准按钮

    private TextAutoLanguage2 _TextAutoLanguage2;

    /// <summary>
    /// One layout per device variant; ShowDeviceLayout keeps only the one at the chosen index
    /// active.
    /// </summary>
    [SerializeField]
    private List<GameObject> layouts;


    [NonSerialized]
    public bool gyrCalibrating; // 正在陀螺校准中标志

    private bool bAutoNext; // 是否自动跳到下一界面标记
    private bool bGyrCompleted; // 陀螺校准完成标志

    /// <summary>
    /// Values seen here: -1 before any run from this view, 0 while a run is in progress, and 1 once
    /// its finish has been handled. Update only unlocks navigation while the flag is not 0.
    /// </summary>
    [NonSerialized]
    public int flag_GyrCalibarateOperateAndFinish = -1; // 以AimHandler的gyrCalibrateCompleteCount判断正在进行陀螺校准，会出现多次完成情况，设置此标志，使得标定完成只执行一次操作
    public Action action_GyrCalibarateOperateAndFinish; // 陀螺校准完成回调
    /// <summary>
    /// Consulted first on a 1P calibrate click; returning true swallows the click before any
    /// connection check or state change. The 2P path never calls it.
    /// </summary>
    public Func<bool> action_OnClickGyrCalibrateInterceptor;

    private bool canUpdateGyrCalibrateProgress; // 是否可以更新陀螺校准进度标志
    /// <summary>
    /// Set only by SetCanNavTo, one second after Update first sees a completed gyro. OnClick_Next
    /// does nothing until then, and nothing here clears the flag again.
    /// </summary>
    private bool bCanNavTo; // 可以跳转到下一个界面的标志

    #endregion

    IEnumerator SetCanNavTo()
    {
        yield return new WaitForSeconds(1.0f);
        bCanNavTo = true;

    }
    void Start()
    {
        // 按钮监听
        btnGyrCalibrate.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.FIRST_PLAYER)
            {
                ClickGyrCalibrate();
            }
            else
            {
                if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.SECOND_PLAYER)
                {
                    ClickGyroCalibrate2P();
                }
            }
        });

        transform.Find("BtnNext").GetComponent<Button>().onClick.AddListener(OnClick_Next);
        _TextAutoLanguage2 = btnGyrCalibrate.transform.Find("Text").GetComponent<TextAutoLanguage2>();

        // The label starts as the first-run or the rerun prompt, depending on whether the active
        // slot already holds a completed gyro calibration.
        if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.FIRST_PLAYER)
        {
            if (!AimHandler.ins.IsGyrCompleted())
            {
                _TextAutoLanguage2.SetTextKey("Gyro_Initialization");
            }
            else
            {
                _TextAutoLanguage2.SetTextKey("Gyro_Reinitialize");
            }
        }
        else
        {
            if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.SECOND_PLAYER)
            {
                if (!BluetoothAim.ins.getValsaNiaHelper2P().IsGyrCompleted())
                {
                    _TextAutoLanguage2.SetTextKey("Gyro_Initialization");
                }
                else
                {
                    _TextAutoLanguage2.SetTextKey("Gyro_Reinitialize");
                }
            }
        }

        // A device type of 2 selects the second layout; every other type shows the first.
        if (AimHandler.ins.aimDeviceInfo.type == 2)
        {
            ShowDeviceLayout(1);
        }
        else
        {
            ShowDeviceLayout(0);
        }
    }

    void ShowDeviceLayout(int index)
    {
        // An index outside the list hides all layouts.
        for (int i = 0; i < layouts.Count; i++)
        {
            layouts[i].SetActive(index == i);
        }
    }

    void Update()
    {
        if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.FIRST_PLAYER)
        {
            // Requiring the flag to be non-zero ignores a completed state seen mid-run until
            // UpdateForGyr has set the flag to 1. bGyrCompleted makes the coroutine start at most
            // once per view instance.
            if (AimHandler.ins.IsGyrCompleted() && !bGyrCompleted && flag_GyrCalibarateOperateAndFinish != 0)
            {
                bGyrCompleted = true;
                StartCoroutine(SetCanNavTo());
            }
            UpdateForGyr(); // 1P 陀螺校准进度活动
        }
        else
        {
            if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.SECOND_PLAYER)
            {
                if (BluetoothAim.ins.getValsaNiaHelper2P().IsGyrCompleted() && !bGyrCompleted &&
                    flag_GyrCalibarateOperateAndFinish != 0)
                {
                    bGyrCompleted = true;
                    StartCoroutine(SetCanNavTo());
                }
                UpdateCalibrateGyr2P(); // 2P 陀螺校准进度更新
            }
        }
    }


    #region 界面跳转操作

    private void OnClick_Next()
    {
        // Both the one-second delay and a finished, non-running calibration are required. If
        // either is missing, the click is silently ignored, and so is the automatic call from the
        // update methods.
        if (!bCanNavTo)
        {
            return;
        }
        if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.FIRST_PLAYER)
        {
            if (AimHandler.ins.IsGyrCompleted() && !gyrCalibrating)
            {
                ViewManager2.HideView("Home/GyrGuidanceView");
                ViewManager2.ShowView("Home/MagGuidanceView");
            }
        }
        else
        {
            if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.SECOND_PLAYER)
            {
                if (BluetoothAim.ins.getValsaNiaHelper2P().IsGyrCompleted() && !gyrCalibrating)
                {
                    ViewManager2.HideView("Home/GyrGuidanceView");
                    ViewManager2.ShowView("Home/MagGuidanceView");
                }
            }
        }
    }

    // 返回上一界面按钮 
    public void OnClick_Back()
    {
        AudioMgr.ins.PlayBtn();
        ViewManager2.HideView("Home/GyrGuidanceView");
    }

    #endregion

    #region 陀螺校准（1P 普通手机蓝牙连接）

    //陀螺手动一键校正
    void ClickGyrCalibrate()
    {
        if (action_OnClickGyrCalibrateInterceptor != null && action_OnClickGyrCalibrateInterceptor())
        {
            return;
        }
        // The not-connected check applies only to starting a run; a cancel click always goes
        // through.
        if (!gyrCalibrating)
        {
            if (BluetoothAim.ins.status != BluetoothStatusEnum.ConnectSuccess)
            {
                PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("device-calibrate_n-connect"));
                return;
            }
        }

        // Toggling means the same button both starts and cancels a run.
        gyrCalibrating = !gyrCalibrating;

        if (gyrCalibrating)
        {
            bAutoNext = true;
            AimHandler.ins.gyrCalibrateCompleteCount = 0; // 陀螺校准进度清0
            canUpdateGyrCalibrateProgress = true; // 可以更新陀螺校准进度状态标志
            flag_GyrCalibarateOperateAndFinish = 0; // 陀螺校准完成变量置0
        }
        else
        {
            bAutoNext = false;
            canUpdateGyrCalibrateProgress = false;
            _TextAutoLanguage2.SetTextKey("Gyro_Reinitialize");
        }

        // ResetGyr runs on both start and cancel, before CalibrateGyr passes the new state to the
        // device.
        AimHandler.ins.ResetGyr(); // 清零陀螺校准参数
        AimHandler.ins.CalibrateGyr(gyrCalibrating); // 设备设置陀螺校准标志

    }

    // 完成陀螺校准
    void FinishGyrCalibrate()
    {
        gyrCalibrating = false; // 标记为非陀螺校准中
        canUpdateGyrCalibrateProgress = false; // 标记为不更新陀螺校准进度状态
        AimHandler.ins.CalibrateGyr(false); // 设备操作关闭陀螺校准标志


        // SaveGyr is run as a coroutine, so saving may continue over later frames after this
        // method returns.
        StartCoroutine(AimHandler.ins.SaveGyr()); // 保存陀螺校准参数
    }

    void UpdateForGyr()
    {
        if (canUpdateGyrCalibrateProgress)
        {
            // Multiplies before dividing so integer maths keeps precision: 150 of 600 samples
            // gives 15000 / 600 = 25, whereas dividing first would give 150/600 = 0.
            int progress = AimHandler.ins.gyrCalibrateCompleteCount * 100 / AimHandler.ins.gyrCalibrateTotalCount;
            _TextAutoLanguage2.textFormatArgs = new object[] { progress };
            _TextAutoLanguage2.SetTextKey("Gyro_Initializing");
            // This branch is entered while updates are allowed, but FinishGyrCalibrate clears
            // canUpdateGyrCalibrateProgress, so it runs once per run.
            if (progress >= 100)
            {
                FinishGyrCalibrate();

                // Completion side effects run only for a run started here, which set the flag to
                // 0.
                if (flag_GyrCalibarateOperateAndFinish == 0)
                {
                    flag_GyrCalibarateOperateAndFinish = 1;

                    if (action_GyrCalibarateOperateAndFinish != null)
                    {
                        action_GyrCalibarateOperateAndFinish();
                    }

                    // A run can reach 100 percent without IsGyrCompleted being true; the label
                    // then falls back to the first-run prompt.
                    if (AimHandler.ins.IsGyrCompleted())
                    {
                        _TextAutoLanguage2.SetTextKey("Gyro_Success");
                        if (bAutoNext)
                        {
                            bAutoNext = false;
                            OnClick_Next();
                        }
                    }
                    else
                    {
                        _TextAutoLanguage2.SetTextKey("Gyro_Initialization");
                    }
                }
            }
        }
    }

    #endregion

    #region 陀螺校准（另一个2P手机蓝牙连接）

    // 陀螺校准
    void ClickGyroCalibrate2P()
    {
        // Unlike 1P, the 2P toggle has no interceptor or connection check, and it sends
        // OnCalibrateGyr2P for both start and cancel.
        gyrCalibrating = !gyrCalibrating;

        if (gyrCalibrating)
        {
            bAutoNext = true;
            canUpdateGyrCalibrateProgress = true; // 可以更新陀螺校准进度状态标志
            flag_GyrCalibarateOperateAndFinish = 0; // 陀螺校准完成变量置0
        }
        else
        {
            bAutoNext = false;
            canUpdateGyrCalibrateProgress = false;
            _TextAutoLanguage2.SetTextKey("Gyro_Reinitialize");
        }

        BluetoothAim.ins.OnCalibrateGyr2P(); // 设备设置陀螺校准标志

    }


    void UpdateCalibrateGyr2P()
    {
        if (canUpdateGyrCalibrateProgress)
        {
            // Progress arrives as a ready-made percentage from BluetoothAim rather than from
            // sample counts.
            int progress = BluetoothAim.ins.valsaNiaHelper2_Progress;
            _TextAutoLanguage2.textFormatArgs = new object[] { progress };
            _TextAutoLanguage2.SetTextKey("Gyro_Initializing");
            if (progress >= 100)
            {
                // Finishing a 2P run changes only this view's flags.
                gyrCalibrating = false; // 标记为非陀螺校准中
                canUpdateGyrCalibrateProgress = false; // 标记为不更新陀螺校准进度状态


                if (flag_GyrCalibarateOperateAndFinish == 0)
                {
                    flag_GyrCalibarateOperateAndFinish = 1;

                    if (action_GyrCalibarateOperateAndFinish != null)
                    {
                        action_GyrCalibarateOperateAndFinish();
                    }

                    if (BluetoothAim.ins.getValsaNiaHelper2P().IsGyrCompleted())
                    {
                        _TextAutoLanguage2.SetTextKey("Gyro_Success");
                        if (bAutoNext)
                        {
                            bAutoNext = false;
                            OnClick_Next();
                        }
                    }
                    else
                    {
                        _TextAutoLanguage2.SetTextKey("Gyro_Initialization");
                    }
                }
            }
        }
    }

    #endregion
}
