using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
#if UNITY_EDITOR
#endif
using zaldarel.Bow;
using System;
using DuckHunter;
using  HyperspaceGame;
using  UnityEngine.UI;

public class AimHandler : MonoBehaviour
{
    /// <summary>
    /// 瞄准设备信息，默认保存在本地一个
    /// </summary>
    public AimDeviceInfos aimDeviceInfos = new AimDeviceInfos();

    /// <summary>
    /// 当前选中的瞄准设备信息，编辑设备信息暂时放到这里，随后赋值到aimDeviceInfo中
    /// </summary>
    public AimDeviceInfo tempAimDeviceInfo;

    /// <summary>
    /// 当前选中的瞄准设备信息
    /// </summary>
    public AimDeviceInfo aimDeviceInfo;

    /// <summary>
    /// 当前选中瞄准设备的index，当前序号为[0,aimDeviceInfos.Count)，当前设备为aimDeviceInfos[deviceSelectIndex]
    /// </summary>
    private int deviceSelectIndex = 0;

    public System.Action aimDeviceInfoChangeEvent;
    /// <summary>
    /// 9轴旋转方式为2，这个是九轴数值获取
    /// </summary>
    private AxisBaseHandler m_axisHandler;

    /// <summary>
    /// 校准陀螺仪完成次数2000
    /// </summary>
    [System.NonSerialized]
    public int gyrCalibrateTotalCount = 2000;
    [System.NonSerialized]
    public int gyrCalibrateCompleteCount = 0;

    public static AimHandler ins;

    [System.NonSerialized]
    private Quaternion newRotation = Quaternion.identity;
    [System.NonSerialized]
    //是否插值，插值能缓冲角速度的大幅变化，但会延迟。
    public bool lerpForRotation = true;
    [System.NonSerialized]
    public float lerpTimeRate = 7f;
    public bool bInitOne = false;

    public delegate void OnCrossBtnEventEvent();
    public OnCrossBtnEventEvent OnCrossBtnEvent;

    private float _lastShootTime;
    public void InvokeOnCrossBtnEvent()
    {
        try
        {
            this.OnCrossBtnEvent?.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    private CameraToLook m_controlObj
    {
        get
        {
            return CameraToLook.ins;
        }
    }

    public int DeviceType
    {
        get
        {
            if (m_axisHandler.GetType() == typeof(Axis9Handler))
            {
                return 9;
            }
            if (m_axisHandler.GetType() == typeof(Axis663Handler))
            {
                return 663;
            }
            return 0;
        }
    }

    void Start()
    {
        ins = this;
        BluetoothDispatcher.aim = OnDataReceived;
        m_axisHandler = new Axis9Handler(this);
        m_axisHandler.Init();
    }
    /// <summary>
    /// 清除所有设备信息
    /// </summary>
    public void onClearAimDeviceInfosNew()
    {
        PlayerPrefs.DeleteKey("aim-device-info-" + LoginMgr.myUserInfo.id);

        aimDeviceInfos.arry.Clear();
        return;
    }
    public void onClear2PAimDeviceInfosNew()
    {
        OnGetAimDeviceInfos();
        if (aimDeviceInfos.arry.Count > 1)
        {
            aimDeviceInfos.arry.RemoveRange(1, aimDeviceInfos.arry.Count - 1);

        }
        OnSaveAimDeviceInfos();
    }
    /// <summary>
    /// 获取所有设备信息，临时：从本地读取，后期（已登录默认用服务器，没有从本地读取）
    /// </summary>
    public void OnGetAimDeviceInfos()
    {
        string jsonStr = PlayerPrefs.GetString("aim-device-info-" + LoginMgr.myUserInfo.id, "");
        if (jsonStr != "")
        {
            aimDeviceInfos = JsonUtility.FromJson<AimDeviceInfos>(jsonStr);
        }

        aimDeviceInfoChangeEvent?.Invoke();
    }

    /// <summary>
    /// 保存设备信息
    /// </summary>
    public void OnSaveAimDeviceInfos()
    {
        aimDeviceInfoChangeEvent?.Invoke();
        PlayerPrefs.SetString("aim-device-info-" + LoginMgr.myUserInfo.id , JsonUtility.ToJson(aimDeviceInfos));
    }
    /// <summary>
    /// 新创建一个tempAimDeviceInfo
    /// </summary>
    public void onCreateTempAimDeviceInfo()
    {
        tempAimDeviceInfo = new AimDeviceInfo(deviceSelectIndex);
        Debug.Log("onCreateTempAimDeviceInfo deviceSelectIndex:" + deviceSelectIndex);
    }

    /// <summary>
    /// 新建一个设备 或 获取一个设备 来设置接下来操作
    /// </summary>
    public void onCreateAimDeviceInfoById()
    {
        OnGetAimDeviceInfos();

        bool bNew = true;
        foreach (var item in aimDeviceInfos.arry)
        {
            if (deviceSelectIndex == item.id)
            {
                aimDeviceInfo = item;
                bNew = false;
            }
        }
        if (bNew == true)
        {
            aimDeviceInfo = new AimDeviceInfo(deviceSelectIndex);
            aimDeviceInfos.arry.Add(aimDeviceInfo);
        }

        OnSaveAimDeviceInfos();
    }
    /// <summary>
    /// 设置当前操作的设备id
    /// </summary>
    /// <param name="selectIndex"></param>
    public void SetAimDeviceSelectIndex(int selectIndex)
    {
        if (selectIndex < 0)
        {
            Debug.LogWarning("selectIndex不能小于0:" + selectIndex);
            return;
        }
        deviceSelectIndex = selectIndex;
    }
    /// <summary>
    /// 修改当前操作tempAimDeviceInfo的类型:
    /// </summary>
    /// <param name="_aimDeviceType"></param>
    public void SetTempAimDeviceType(AimDeviceType _aimDeviceType)
    {
        if (tempAimDeviceInfo == null) return;
        tempAimDeviceInfo.type = (int)_aimDeviceType;
    }
    
    /// <summary>
    /// 修改当前操作aimDeviceInfo的类型:
    /// </summary>
    /// <param name="_aimDeviceType"></param>
    public void SetAimDeviceType(AimDeviceType _aimDeviceType)
    {
        if (aimDeviceInfo == null) return;
        aimDeviceInfo.type = (int)_aimDeviceType;
        _AimDeviceInfosUpdate();
        OnSaveAimDeviceInfos();
    }
    /// <summary>
    /// 修改当前操作aimDeviceInfo的类型:
    /// </summary>
    /// <param name="_aimDeviceType"></param>
    public void SetAimDeviceType(int _aimDeviceType)
    {
        if (aimDeviceInfo == null) return;

        aimDeviceInfo.type = _aimDeviceType;
        _AimDeviceInfosUpdate();
        OnSaveAimDeviceInfos();
    }    
    /// <summary>
    /// 修改初始物理地址:
    /// </summary>
    /// <param name="_mac"></param>
    public void SetAimDeviceMac(String _mac)
    {
        if (aimDeviceInfo == null) return;
        aimDeviceInfo.setInitMac(_mac);
        _AimDeviceInfosUpdate();
        OnSaveAimDeviceInfos();
    }
    public void ResetAimDeviceMac()
    {
        if (aimDeviceInfo == null) return;
        aimDeviceInfo.resetInitMac();
        _AimDeviceInfosUpdate();
        OnSaveAimDeviceInfos();
    }
    void _AimDeviceInfosUpdate()
    {
        for (int i = 0; i < aimDeviceInfos.arry.Count; i++)
        {
            if (aimDeviceInfo.id == aimDeviceInfos.arry[i].id)
            {
                aimDeviceInfos.arry[i] = aimDeviceInfo;
            }
        }
    }
    /// <summary>
    /// 通过BluetoothPlayer获取AimDeviceInfo,这个函数要多次尝试确认固定
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public AimDeviceInfo GetAimDeviceInfo(BluetoothPlayer player)
    {
        foreach (var item in ins.aimDeviceInfos.arry)
        {
            if ((int)player == item.id)
            {
                return item;
            }
        }

        Debug.LogWarning($"未找到 {player} 的 AimDeviceInfo");
        return null;
    }
    public bool isHOUYIPRO(BluetoothPlayer bluetoothPlayer)
    {
        var bHOUYI = false;
        var infos = ins.aimDeviceInfos;
        foreach (var item in infos.arry)
        {
            if ((int)bluetoothPlayer == item.id && item.type == (int)(AimDeviceType.HOUYIPRO))
            {
                bHOUYI = true;
            }
        }
        return bHOUYI;
    }
    public bool isARTEMISPro(BluetoothPlayer bluetoothPlayer)
    {
        var bArtemis = false;
        var infos = ins.aimDeviceInfos;
        foreach (var item in infos.arry)
        {
            if ((int)bluetoothPlayer == item.id && item.type == (int)(AimDeviceType.ARTEMISPRO))
            {
                bArtemis = true;
            }
        }
        return bArtemis;
    }
    public void ReinitAxisHandler()
    {
        Debug.Log("ReinitAxisHandler");
        m_axisHandler.Init();
    }

    public void SetNewRotation(Quaternion quat)
    {
        this.newRotation = quat;
    }

    public void SetNewRotation(zaldarel.Geometry.Quaternion o0Quat)
    {
        var quat = o0Quat.ToUnityQuaternion();
        // 检查是否存在Nan值
        if (float.IsNaN(quat.x) || float.IsNaN(quat.y) || float.IsNaN(quat.z) || float.IsNaN(quat.w))
        {
            Debug.LogError("九轴Rotation存在Nan值,double:" + o0Quat.ToString() + ",float:" + quat.ToString());
            return;
        }
        // 检查是否存在Infinity值
        if (float.IsInfinity(quat.x) || float.IsInfinity(quat.y) || float.IsInfinity(quat.z) || float.IsInfinity(quat.w))
        {
            Debug.LogError("九轴Rotation存在Infinity值,double:" + o0Quat.ToString() + ",float:" + quat.ToString());
            return;
        }
        this.newRotation = quat;
    }
    public void Update()
    {
        if (m_controlObj && !m_ban9AxisCalculate && bRuning9Axis())
        {
            if (lerpForRotation)
            {
                m_controlObj.localRotation = Quaternion.Lerp(m_controlObj.localRotation, this.newRotation, Time.deltaTime * lerpTimeRate);
            }
            else
            {
                m_controlObj.localRotation = this.newRotation;
            }
        }
        //校正m_magCompleted
        if (this.IsMagCompleted())
        {
            if (!this.m_magCompleted)
            {
                StartCoroutine(this.SaveMag());
                PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("tip_mag-calibrate_success"));
            }
            this.m_magCompleted = true;
        }
        else
        {
            this.m_magCompleted = false;
        }
    }
    /// <summary>
    /// 通过接收过来的数据，更新陀螺仪校准信息和磁力计校准信息
    /// </summary>
    /// <param name="bytes"></param>
    public void OnDataReceived(byte[] bytes)
    {
        if (bytes.Length == 27 || bytes.Length == 39)
        {
            if (!bRuning9Axis()) return;
            m_axisHandler.Update(bytes);
            if (BowQuatDebug.ins) BowQuatDebug.ins.ShowModuleQuat(newRotation.eulerAngles);
            if (SB_EventSystem.ins && SB_EventSystem.ins.simulateMouseIsAwaked)
            {
                SB_EventSystem.ins.MoveSimulateMouse(this.newRotation);
            }
        }
        else if (bytes.Length == 2)
        {
            if (bytes[0] == 'f' && bytes[1] == '1')
            {
                //按下的是十字按键强制做归中标定
                if (this.bInitOne)
                {
                    this.bInitOne = false;
                    if (aimDeviceInfo.type == (int)(AimDeviceType.N_NULL) || aimDeviceInfo.type == (int)(AimDeviceType.Iris) || aimDeviceInfo.type == (int)(AimDeviceType.Quest3) || aimDeviceInfo.type == (int)(AimDeviceType.HOUYI) || aimDeviceInfo.type == (int)(AimDeviceType.Gun))
                    {
                        AutoResetView.DoIdentity();
                    }
                    else
                    {
                        CrossBtnEvent();
                    }
                }
                else if (SB_EventSystem.ins && SB_EventSystem.ins.simulateMouseIsAwaked)
                {
                    if (FindObjectOfType<InfraredGuider>() == null)
                    {
                        this.DoIdentity();
                    }
                    if (FindObjectOfType<InfraredScreenPositioningView>())
                    {
                        InvokeOnCrossBtnEvent();
                        return;
                    }
                }
                else
                {
                    //在电脑上，按下的是十志键则是归中
                    if (aimDeviceInfo.type == (int)(AimDeviceType.N_NULL) || aimDeviceInfo.type == (int)(AimDeviceType.Iris) || aimDeviceInfo.type == (int)(AimDeviceType.Quest3) || aimDeviceInfo.type == (int)(AimDeviceType.HOUYI) || aimDeviceInfo.type == (int)(AimDeviceType.Gun))
                    {
                        AutoResetView.DoIdentity();
                    }
                    else
                    {
                        CrossBtnEvent();
                        return;
                    }

                }
            }
            else if (bytes[0] == 'f' && bytes[1] == '2')
            {
                if (GlobalData.MyDeviceMode == DeviceMode.Gun || (BluetoothAim.ins && BluetoothAim.ins.isMainConnectToInfraredDevice()))//红外
                {
                    var infraredGuider = FindObjectOfType<InfraredGuider>();
                    if (infraredGuider == null)
                    {
                        AutoResetView.DoIdentity();
                    }
                    else
                    {
                        infraredGuider.onLongClickDevice();
                        return;
                    }
                }
                else
                {
                    //在电脑上，按下两个按钮则是唤醒手柄控制鼠标
                    if (SB_EventSystem.ins)
                    {
                        SB_EventSystem.ins.AwakenSimulateMouse();
                        return;
                    }
                }
            }
            else if (bytes[1] == 10)
            {
                DeviceBatteryView.ins.RenderBattery(1, bytes[0]);
                return;
            }
        }
        else
        {
            if (bytes[0] == ('[' - 0))//91
            {
                //射击的时候手动校正；处理射击偏移：将（1S内重复的射击间隔忽略）改成：（跳过红外状态切换另作处理）
                if (GlobalData.MyDeviceMode == DeviceMode.Gun && (Time.realtimeSinceStartup - _lastShootTime) >= 1)
                {
                    _lastShootTime = Time.realtimeSinceStartup;
                    if (FindObjectOfType<InfraredScreenPositioningView>())
                    {
                        InvokeOnCrossBtnEvent();
                    }
                 }
                   ShootCheck.ins.ShootByInfrared(bytes);
            }
            else if (bytes[0] == ('\\' - 0))//92
            {
                ShootCheck.ins.UpdateTheMagazine(bytes);
            }
            else if (bytes[0] == ('`' - 0))//96
            {
                ShootCheck.ins.UpdateChamberState(bytes);
            }
            else if (bytes[0] == ('^' - 0))//94
            {
                switch (bytes[1])
                {
                    case 1:
                        UserSettings.ins.selectDevicesName = "HOUYI Pro";
                        UserSettings.ins.Save();
                        if (FindObjectOfType<CustomUIView.BoxUserSettings>())
                        {
                            FindObjectOfType<CustomUIView.BoxUserSettings>().OnUpdateClickInfoByName();
                        }
                        break;
                    case 2:
                        UserSettings.ins.selectDevicesName = "ARTEMIS Pro";
                        UserSettings.ins.Save();
                        if (FindObjectOfType<CustomUIView.BoxUserSettings>())
                        {
                            FindObjectOfType<CustomUIView.BoxUserSettings>().OnUpdateClickInfoByName();
                        }
                            break;
                    case 3:
                        UserSettings.ins.selectDevicesName = "Pistol M9";
                        UserSettings.ins.Save();
                        if (FindObjectOfType<CustomUIView.BoxUserSettings>())
                        {
                            FindObjectOfType<CustomUIView.BoxUserSettings>().OnUpdateClickInfoByName();
                        }
                        break;
                    default:
                        break;
                }
                ShootCheck.ins.UpdateDeviceAndSysInfo(bytes);
            }
        }
    }

    public byte[] InsertByteAtBeginning(byte[] originalArray, byte newByte)
    {
        byte[] newArray = new byte[originalArray.Length + 1];

        newArray[0] = newByte;

        Array.Copy(originalArray, 0, newArray, 1, originalArray.Length);

        return newArray;
    }

    private bool m_magCompleted;//磁力计校准是否已完成
    private bool m_ban9AxisCalculate;

    public void CorrectMagCompleted(bool value)
    {
        this.m_magCompleted = value;
    }
    public void Ban9AxisCalculate(bool ban)
    {
    }
    public void SetMsOldDefault()
    {
        if (m_axisHandler.GetType() == typeof(Axis9NopackHandler))
        {
            (m_axisHandler as Axis9NopackHandler).msOld = 0;
        }
    }
    /// <summary>
    /// 数九轴归零
    /// </summary>
    public void DoIdentity()
    {
        m_axisHandler.DoIdentity();
        if (!bRuning9Axis()) return;
        if (m_controlObj)
        {
            m_controlObj.localRotation = this.newRotation;
        }
    }
    #region 九轴校准机制

    /// <summary>
    /// 手动通知九轴射击，用于算法的补偿和漂移抑制
    /// </summary>
    public void NotifyAxisOnShot()
    {
        m_axisHandler.NotifyAxisOnShot();
    }
    /// <summary>
    /// 校准陀螺仪
    /// </summary>
    /// <param name="calibration"></param>
    public void CalibrateGyr(bool calibration)
    {
        m_axisHandler.CalibrateGyr(calibration);
    }
    /// <summary>
    /// 陀螺仪初始化校准
    /// </summary>
    public void InitGyr(string record)
    {
        m_axisHandler.InitGyr(record);
    }
    /// <summary>
    /// 磁力计初始化校准
    /// </summary>
    public void InitMag(string record)
    {
        m_axisHandler.InitMag(record);
    }
    /// <summary>
    /// 重置陀螺仪为非校准状态
    /// </summary>
    public void ResetGyr()
    {
        m_axisHandler.ResetGyr();
    }
    /// <summary>
    /// 重置磁力计为非校准状态
    /// </summary>
    public void ResetMag()
    {
        m_axisHandler.ResetMag();
    }
    /// <summary>
    /// 手动使用非常不精准的磁力校准记录（可能会导致长时间的瞄准偏移）
    /// </summary> 
    public void ApplyImpreciseMag()
    {
        m_axisHandler.ApplyImpreciseMag();
    }
    /// <summary>
    /// 陀螺仪是否校准完成
    /// </summary>
    /// <returns></returns>
    public bool IsGyrCompleted()
    {
        return m_axisHandler.IsGyrCompleted();
    }
    /// <summary>
    /// 磁力是否校准完成
    /// </summary>
    /// <returns></returns>
    public bool IsMagCompleted()
    {
        return m_axisHandler.IsMagCompleted();
    }
    /// <summary>
    /// 保存陀螺仪的校准信息
    /// </summary>
    /// <returns></returns>
    public IEnumerator SaveGyr()
    {
        return this.m_axisHandler.SaveGyr();
    }
    /// <summary>
    /// 保存磁力计的校准信息
    /// </summary>
    /// <returns></returns>
    public IEnumerator SaveMag()
    {
        return this.m_axisHandler.SaveMag();
    }
    /// <summary>
    /// 通过校准记录，测试使用
    /// </summary>
    /// <param name="record"></param>
    public void ResumeCalibrateRecord(string record)
    {
        m_axisHandler.ResumeCalibrateRecord(record);
    }
    #endregion

    public bool bRuning9Axis()
    {
        return (int)GlobalData.MyDeviceMode == (int)DeviceMode.Stan && !BluetoothAim.ins.isMainConnectToInfraredDevice();
    }
    private void CrossBtnEvent()
    {
        Debug.Log("CrossBtnEvent");

        InvokeOnCrossBtnEvent();
        //平台B 或 单机版：红外瞄点
        if (CommonConfig.StandaloneModeOrPlatformB)
        {
            //第二种做法适合所有场景
            var infraredGuider = FindObjectOfType<InfraredGuider>();
            if (infraredGuider)
            {
                infraredGuider.onClickDevice();
            }
            return;
        }

        //猎鸭
        if (GameAssistUI.ins)
        {
            //这里需要判断 猎鸭 是否正在选瞄点 如果不是 则模拟点击十字星
            var guider = FindObjectOfType<InfraredGuider>();
            if (guider == null)
            {
                //根据X的显示状态 同步猎鸭的提示以及显示状态
                Transform trans = GameAssistUI.ins.transform.Find("Button5");
                if (trans.gameObject.activeSelf == true)
                {
                    trans.GetComponent<Button>().onClick.Invoke();
                }
                else
                {
                    var _onlyShow = !CrossHair.ins.GetOnlyShow();
                    CrossHair.ins.SetOnlyShow(_onlyShow);
                    if (InfraredDemo._ins)
                    {
                        InfraredDemo._ins.setCrosshairValue(_onlyShow);
                    }
                }
            }
            else 
            {
                guider.onClickDevice();
            }
        }

        //猎鸭 or 猎鸟
        else if (DuckHunter.GameUI.Instance)
        {
            Transform trans = DuckHunter.GameUI.Instance.transform.Find("BtnCrosshair");
            if (trans.gameObject.activeSelf == true)
            {
                trans.GetComponent<Button>().onClick.Invoke();
            }
            else
            {
                var _onlyShow = !DuckHunter.CrossHair.Instance.GetOnlyShow();
                DuckHunter.CrossHair.Instance.SetOnlyShow(_onlyShow);
                if (InfraredDemo._ins)
                {
                    InfraredDemo._ins.setCrosshairValue(_onlyShow);
                }
            }
        }
        //高空射击
        else if (HyperspaceGame.UIManager._ins)
        {
            var transBtnCrosshair = HyperspaceGame.UIManager._ins.transform.Find("BtnCrosshair");
            if (transBtnCrosshair.gameObject.activeSelf == true)
            {
                
                transBtnCrosshair.GetComponent<Button>().onClick.Invoke();
            }
            else
            {
                var _onlyShow = !HyperspaceGame.UIManager._ins.GetOnlyShow();
                HyperspaceGame.UIManager._ins.SetOnlyShow(_onlyShow);
                if (InfraredDemo._ins)
                {
                    InfraredDemo._ins.setCrosshairValue(_onlyShow);
                }
            }

        }
        //射击的芝士水果
         else if (SceneManager.GetActiveScene().name.StartsWith("FruitMaster"))
        {
            var transBtn = GameObject.Find("PermanentCanvas/CrossHair_Btn");
            if (transBtn.gameObject.activeSelf == true)
            {

                transBtn.GetComponent<Button>().onClick.Invoke();
            }
            else
            {
                var _onlyShow = !JCFruitMaster.ins.GetOnlyShow();
                JCFruitMaster.ins.SetOnlyShow(_onlyShow);
                if (InfraredDemo._ins)
                {
                    InfraredDemo._ins.setCrosshairValue(_onlyShow);
                }
            }
        }
    }
}
