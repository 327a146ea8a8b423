/*
 * Drives the magnetometer calibration screen for whichever Bluetooth player is active, first or
 * second. Start sets the button label from whether calibration is already complete and shows one
 * device layout. A button click toggles calibration, records the start time and arms
 * bStartResetMag. Each frame, Update polls completion. While running it shows a percentage over a
 * 20-second window, and on timeout it reports failure with an interference tip. On completion it
 * fires action_MagCalibarateOperateAndFinish once, then either sends a first-time player into the
 * Game scene or closes this view.
 */
using JCEngineCore;
using VelnoVel;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MagGuidanceView : MonoBehaviour
{
    [SerializeField] Button btnMagCalibrate;
    [SerializeField] GameObject prefab_MagInterferenceTipView;

    TextAutoLanguage2 _TextAutoLanguage2;
    [SerializeField] private List<GameObject> layouts;
	/// <summary>
	/// Arms the per-frame polling; set by either click handler and cleared once a success, failure
	/// or idle label has been shown, so Update does nothing between attempts.
	/// </summary>
	bool bStartResetMag = false;
    /// <summary>
    /// True while an attempt is running; a second click flips it back to false.
    /// </summary>
    [NonSerialized] public bool calibrateMagDoing = false;
	float calibrateMagStartTime;
    /// <summary>
    /// -1 before any attempt and 0 once calibration is started here. It becomes 1 after the finish
    /// callback fires, so the success follow-up runs only for an attempt started from this view.
    /// </summary>
    [NonSerialized]
    public int flag_MagCalibarateOperateAndFinish = -1;
    //磁力计校准操作与关闭完成
    public Action action_MagCalibarateOperateAndFinish;
    // 是否拦截磁力计校准操作
    public Func<bool> action_OnClickMagCalibrateInterceptor;

    // Start is called before the first frame update
    void Start()
    {
        // Routes the click to the handler for the active Bluetooth player; any other player value
        // leaves the click without effect.
        btnMagCalibrate.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.FIRST_PLAYER)
            {
                ClickResetMag();
            }
            else
            {
                if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.SECOND_PLAYER)
                {
                    ClickResetMag2P();
                }
            }
        });

        _TextAutoLanguage2 = btnMagCalibrate.transform.Find("Text").GetComponent<TextAutoLanguage2>();
        if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.FIRST_PLAYER)
        {
            // For the first player, the reinitialize label needs both a completed calibration and
            // this user's guide flag already stored as 1; otherwise the initial label is shown.
            if (AimHandler.ins.IsMagCompleted() && PlayerPrefs.GetInt("entry-guider-one-" + LoginMgr.myUserInfo.id, 0) == 1)
            {
                _TextAutoLanguage2.SetTextKey("Mag_Reinitialize");
            }
            else
            {
                _TextAutoLanguage2.SetTextKey("Mag_Initialization");
            }
        }
        else
        {
            if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.SECOND_PLAYER)
            {
                if (BluetoothAim.ins.getValsaNiaHelper2P().IsMagCompleted())
                {
                    _TextAutoLanguage2.SetTextKey("Mag_Reinitialize");
                }
                else
                {
                    _TextAutoLanguage2.SetTextKey("Mag_Initialization");
                }
            }
        }

        //初始化界面显示
        if (AimHandler.ins.aimDeviceInfo.type == 2)
        {
            ShowDeviceLayout(1);
        }
        else
        {
            ShowDeviceLayout(0);
        }
    }
    /// <summary>
    /// Activates only the layout at index and hides the rest; an index outside the list hides them
    /// all.
    /// </summary>
    private void ShowDeviceLayout(int index)
    {
        for (int i = 0; i < layouts.Count; i++)
        {
            layouts[i].SetActive(index == i);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.FIRST_PLAYER)
        {
            UpdateForMag();
        }
        else
        {
            if (BluetoothAim.ins.getBLEPlayer() == BluetoothPlayer.SECOND_PLAYER)
            {
                UpdateForMag2P();
            }
        }
    }

    public void OnClick_Back()
    {
        AudioMgr.ins.PlayBtn();
        ViewManager2.HideView("Home/MagGuidanceView");
    }
	private void ClickResetMag()
	{
        // A registered interceptor that returns true swallows the click before any state changes.
        if(action_OnClickMagCalibrateInterceptor != null && action_OnClickMagCalibrateInterceptor())
        {
            return;
        }
        // The connection check only blocks starting; a running attempt can still be toggled off
        // after a disconnect.
        if (!calibrateMagDoing && BluetoothAim.ins.status != BluetoothStatusEnum.ConnectSuccess)
		{
            PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("device-calibrate_n-connect"));
            return;
        }

		calibrateMagDoing = !calibrateMagDoing;
		if (calibrateMagDoing)
		{
			// Real time since startup is used, so the timeout is unaffected by Time.timeScale.
			calibrateMagStartTime = Time.realtimeSinceStartup;
			AimHandler.ins.ResetMag();
			flag_MagCalibarateOperateAndFinish = 0;
		}
        else
        {
            //操作该值，确保退出磁力计校准后，校准完成仍有效
            Axis9CalibrateRecord.ResumeCalibrateRecord(LoginMgr.myUserInfo.mac);
            Axis9CalibrateRecord.SetCalibrateOkRecord(LoginMgr.myUserInfo.mac, false);
        }
        // Polling is armed on cancel too, so the next frame restores the initial label, or shows
        // success if the device already reports completion.
        bStartResetMag = true;
	}
	void CancelResetMag()
	{
		calibrateMagDoing = false;
	}
	void UpdateForMag()
	{
		if (!bStartResetMag) { return; }
		// Completion reported by AimHandler takes precedence over the timer and the running flag.
		if (!AimHandler.ins.IsMagCompleted())
		{
			if (calibrateMagDoing)
			{
				// Elapsed seconds over a 20-second window, floored to a whole percent: 7.3 s gives
				// 36. At 20 s or more the value reaches 100 and counts as failure.
				float percent = Mathf.FloorToInt((Time.realtimeSinceStartup - calibrateMagStartTime) / 20 * 100.0f);
				if (percent >= 100.0f)
				{
					_TextAutoLanguage2.SetTextKey("Mag_Fail");
					CancelResetMag();
					// The interference tip is sorted one above the new-user guider when that
					// guider is active, otherwise one above this view.
					GameObject go = Instantiate(prefab_MagInterferenceTipView);
					var newUserGuider = FindObjectOfType<NewUserGuider>();
					if (newUserGuider && newUserGuider.gameObject && newUserGuider.gameObject.activeSelf)
					{
						newUserGuider.gameObject.PlusSortOrder(go, 1);
					}
					else
					{
						gameObject.PlusSortOrder(go, 1);
					}
					PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("tip_mag-calibrate_please-leave-interfere"));
					bStartResetMag = false;
				}
				else
				{
                    _TextAutoLanguage2.textFormatArgs = new object[] { percent };
					_TextAutoLanguage2.SetTextKey("Mag_Initializing2");
				}
			}
			else
			{
				_TextAutoLanguage2.SetTextKey("Mag_Initialization");
				bStartResetMag = false;
			}
		}
		else
		{
			_TextAutoLanguage2.SetTextKey("Mag_Success");
            if (calibrateMagDoing)
            {
                CancelResetMag();
            }
            // Only the first completion after a start runs this block; setting the flag to 1 keeps
            // later frames from repeating it.
            if (flag_MagCalibarateOperateAndFinish == 0)
            {
                flag_MagCalibarateOperateAndFinish = 1;
                action_MagCalibarateOperateAndFinish?.Invoke();
                // A user whose guide flag is not yet 1 is sent straight into the Game scene with
                // the settings below. The flag is saved afterwards, so this happens once per user
                // id.
                int isNewUser = PlayerPrefs.GetInt("entry-guider-one-" + LoginMgr.myUserInfo.id, 0);
                if (isNewUser != 1)
                {
                    Debug.Log("-----进入射箭场景！");
                    var newUserGuiderManager = FindObjectOfType<NewUserGuiderManager>();
                    newUserGuiderManager.curConfigKey = "视角归位-触发";
                    newUserGuiderManager.isNewModule = AimHandler.ins.aimDeviceInfo.type == 2;
                    GlobalData.pkMatchType=PKMatchType.None;
                    GameMgr.gameType = 1;
                    GameMgr.bNavBack = true;
                    GameMgr.bShowDistance = false;
                    AimHandler.ins.bInitOne = true;
                    SceneManager.LoadScene("Game");
                    PlayerPrefs.SetInt("entry-guider-one-" + LoginMgr.myUserInfo.id, 1);
                }
                else
                {
                    // Returning users instead get the archery view destroyed and this view hidden.
                    ViewManager<ViewMgr>.Instance.DestroyView<SmartArcheryView>();
                    ViewManager2.HideView("Home/MagGuidanceView");
                }
            }
            bStartResetMag = false;
        }
	}


    private void ClickResetMag2P()
    {
        // The second player's connection state comes from the helper's own status enum, compared
        // by integer value against Connected.
        if ( !calibrateMagDoing&&(int)BluetoothAim.ins.getValsaNiaHelper2P().GetBluetoothStatus() != (int)BelraLio.BluetoothStatusEnum.Connected)
        {
            PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("device-calibrate_n-connect"));
            return;
        }

        // Unlike the first-player path, there is no interceptor and cancelling leaves the stored
        // calibration record untouched.
        calibrateMagDoing = !calibrateMagDoing;
        if (calibrateMagDoing)
        {
            calibrateMagStartTime = Time.realtimeSinceStartup;
            BluetoothAim.ins.OnCalibrateMag2P();
            flag_MagCalibarateOperateAndFinish = 0;
        }
        bStartResetMag = true;
    }
    /// <summary>
    /// Mirrors UpdateForMag using the second player's completion state; on success it always closes
    /// the view and never jumps to the Game scene.
    /// </summary>
    void UpdateForMag2P()
    {
        if (!bStartResetMag) { return; }
        if (!BluetoothAim.ins.getValsaNiaHelper2P().IsMagCompleted())
        {
            if (calibrateMagDoing)
            {
                float percent = Mathf.FloorToInt((Time.realtimeSinceStartup - calibrateMagStartTime) / 20 * 100.0f);
                if (percent >= 100.0f)
                {
                    _TextAutoLanguage2.SetTextKey("Mag_Fail");
                    CancelResetMag();
                    GameObject go = Instantiate(prefab_MagInterferenceTipView);
                    var newUserGuider = FindObjectOfType<NewUserGuider>();
                    if (newUserGuider && newUserGuider.gameObject && newUserGuider.gameObject.activeSelf)
                    {
                        newUserGuider.gameObject.PlusSortOrder(go, 1);
                    }
                    else
                    {
                        gameObject.PlusSortOrder(go, 1);
                    }
                    PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("tip_mag-calibrate_please-leave-interfere"));
                    bStartResetMag = false;
                }
                else
                {
                    _TextAutoLanguage2.textFormatArgs = new object[] { percent };
                    _TextAutoLanguage2.SetTextKey("Mag_Initializing2");
                }
            }
            else
            {
                _TextAutoLanguage2.SetTextKey("Mag_Initialization");
                bStartResetMag = false;
            }
        }
        else
        {
            _TextAutoLanguage2.SetTextKey("Mag_Success");
            if (calibrateMagDoing)
            {
                CancelResetMag();
            }
            if (flag_MagCalibarateOperateAndFinish == 0)
            {
                flag_MagCalibarateOperateAndFinish = 1;
                action_MagCalibarateOperateAndFinish?.Invoke();
                ViewManager<ViewMgr>.Instance.DestroyView<SmartArcheryView>();
                ViewManager2.HideView("Home/MagGuidanceView");
            }
            bStartResetMag = false;
        }
    }

}
