/*
 * Turns packets from a Bluetooth bow device into shot events and mirrors diagnostic text to an
 * optional WebSocket log server. Acceleration packets arrive in OnDataReceived and are split into
 * fixed-size records according to transportMode. Each sample then goes through check, which
 * buffers a burst of high Y values, integrates the burst into shootSpeed when it ends, and then
 * ignores samples for 1.8 seconds. Infrared packets go to ShootByInfrared instead, which derives a
 * speed from two timing bytes and hands the shot to the first game receiver that exists. Magazine,
 * chamber and device-info packets update the device status and type and pass them on through
 * BluetoothAim, and every WebSocket send is skipped while webSocket is null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using BelraLio;
using UnityEngine.UI;

public class ShootCheck : MonoBehaviour
{
    /// <summary>
    /// Holds the threshold that check reads through getAcc, both to start a burst and to end it.
    /// </summary>
    public CMD cmd = new CMD();
    [SerializeField]
    private Text text;
    /// <summary>
    /// These two queues run in parallel: the k-th sample and the k-th time label are added and
    /// cleared together, so check can pair them by index.
    /// </summary>
    Queue<Vector3> keyAccList = new Queue<Vector3>();
    Queue<string> keyTimeList = new Queue<string>();
    /// <summary>
    /// Set when a burst finishes and cleared by Unlock 1.8 s later; while it is set, check ignores
    /// every sample.
    /// </summary>
    bool locked = false;
    /// <summary>
    /// Peak Y of the current burst; a non-zero value is what tells check that a burst is open and
    /// may be closed.
    /// </summary>
    float maxAcc = 0f;
    public float shootSpeed = 0f;

    /// <summary>
    /// Starts at -1, so the first infrared packet can never match it, because a byte id is always 0
    /// to 255.
    /// </summary>
    int _lastHandledId = -1;
    public BluetoothDeviceStatus bluetoothDeviceStatus = BluetoothDeviceStatus.MagazineLoading;//弹夹状态
    private BluetoothDeviceType bluetoothDeviceType = BluetoothDeviceType.NONE;
    private ConnectPlatform connectPlatform;


    public static ShootCheck ins;
    void Awake()
    {
        // The last instance to wake becomes the static entry point. OnDataReceived calls check
        // through it, so Awake must run before any packet arrives.
        ins = this;
    }


    [SerializeField]
    private InputField ipInputField;
    public void ChangedValue(string value)
    {
        // Re-activates the field on every change so that it keeps focus while the user types.
        ipInputField.ActivateInputField();
        Debug.Log("输入了" + value);
    }

    public void EndValue(string value)
    {
        Debug.Log("最终内容" + value);
    }

    public WebSocket webSocket;
    public void StartSocket()
    {
        string ip = ipInputField.text;
        // An empty field falls back to a fixed default host.
        if (ip.Length == 0)
        {
            ip = "192.168.101.14";
        }
        // Only the host part is configurable; port 8088 and path /Ble/ are fixed.
        string _webAdress = "ws://" + ip + ":8088/Ble/";

        webSocket = new WebSocket(new Uri(_webAdress));
        webSocket.StartPingThread = true;

        // Subscribe to the WS events
        webSocket.OnOpen += OnOpen;
        webSocket.OnMessage += OnMessageRecv;
        webSocket.OnBinary +=  OnBinaryRecv;
        webSocket.OnClosed += OnClosed;
        webSocket.OnError += OnError;

        // Start connecting to the server
        webSocket.Open();

 
    }

    /// <summary>
    /// This is a plain public method, not a Unity lifecycle message, so it runs only when something
    /// calls it. Setting the field to null afterwards stops every later send in this class.
    /// </summary>
    public void Destroy()
    {
        if (webSocket != null)
        {
            // Close
            webSocket.Close();

            webSocket = null;
        }
    }


    #region WebSocketEvents

    /// <summary>
    /// 成功连接WS服务器时触发
    /// </summary>
    /// <param name="ws"></param>
    void OnOpen(WebSocket ws)
    {
        Debug.Log("OnOpen: ");
        // Identifies this client to the server as soon as the socket opens.
        webSocket.Send("unity");

    }

    void OnMessageRecv(WebSocket ws, string message)
    {
        Debug.LogFormat("OnMessageRecv: msg={0}", message);

    }

    /// <summary>
    /// 收到WS服务器信息时触发
    /// </summary>
    /// <param name="ws"></param>
    /// <param name="data"></param>
    void OnBinaryRecv(WebSocket ws, byte[] data)
    {
        Debug.LogFormat("OnBinaryRecv: len={0}", data.Length);
    }

    /// <summary>
    /// 关闭与WS服务器连接时触发
    /// </summary>
    /// <param name="ws"></param>
    /// <param name="code"></param>
    /// <param name="message"></param>
    void OnClosed(WebSocket ws, UInt16 code, string message)
    {
        Debug.LogFormat("OnClosed: code={0}, msg={1}", code, message);
        // Dropping the reference turns all later sends into no-ops until StartSocket opens a new
        // socket.
        webSocket = null;

    }

    /// <summary>
    /// 与WS服务器连接发生异常时触发
    /// </summary>
    /// <param name="ws"></param>
    /// <param name="ex"></param>
    void OnError(WebSocket ws, Exception ex)
    {
        string errorMsg = string.Empty;
        // The server status is only available when an HTTP response came back; otherwise errorMsg
        // stays empty, and it is printed only when ex is null.
        if (ws.InternalRequest.Response != null)
            errorMsg = string.Format("Status Code from Server: {0} and Message: {1}", ws.InternalRequest.Response.StatusCode, ws.InternalRequest.Response.Message);

        Debug.LogFormat("OnError: error occured: {0}\n", ex != null ? ex.Message : "Unknown Error " + errorMsg);
        webSocket = null;
    }
    #endregion

    public void SetShootBackTime()
    {
        // int.Parse throws on empty or non-numeric text, so the field must hold a whole number
        // when this is called.
        ArmBow.ins.shootBackTime = int.Parse(ArmBowInputField.text);
    }

    public void OnBluetoothReady(BluetoothShoot bluetoothShoot)
    {

    }

    [SerializeField]
    private InputField ArmBowInputField;
    public bool canAdjustNormalOrHightMode;
    public int transportMode ;
    public void AdjustNormalOrHightMode()
    {
        if (!canAdjustNormalOrHightMode)
        {
            return;
        }

        try
        {
            // Switches local parsing to the 6-byte record layout and then sends the mode command
            // to the device.
            transportMode = 0;
            BluetoothShoot.ins.WriteData("NA");
        }
        catch (Exception e)
        {

        }

    }

    /// <summary>
    /// 收到蓝牙设备发来的指令
    /// </summary>
    /// <param name="bytes"></param>
    public void OnDataReceived(byte[] bytes)
    {
        string sendString = "byte=";
        // The raw dump is built only while a socket exists. It joins decimal byte values with no
        // separator and stops before the last byte, so bytes 1, 20, 3 give byte=120.
        if (webSocket != null)
        {
            for (int i = 0; i < bytes.Length - 1; i++)
            {
                sendString += bytes[i];
            }
        }

        string newsendString = "";
        int newseconds;
        if (transportMode == 0)
        {
            // Mode 0 records are 6 bytes long: minute, second, two millisecond bytes, then two Y
            // bytes, and X and Z are passed as 0. Integer division drops a trailing partial
            // record, so 20 bytes give 3 records and 2 unread bytes.
            for (newseconds = 0; newseconds < bytes.Length / 6; newseconds++)
            {
                float adc = ToAcceleratedSpeed(bytes[newseconds * 6 + 4], bytes[newseconds * 6 + 5]);
                string ttttime = "（采样时间：" + (bytes[newseconds * 6]).ToString() + "分" + (bytes[newseconds * 6 + 1]).ToString() + "秒" + TwoByteToInt(bytes[newseconds * 6 + 2], bytes[newseconds * 6 + 3]) + "毫秒)";
                newsendString += "加速度：" + adc.ToString() + ttttime + "\n";
                // Samples reach check in arrival order. Only the sample that closes a burst can
                // return true, and the shot also needs an ArmBow instance to exist.
                if (ShootCheck.ins.check(0, adc, 0, ttttime) && ArmBow.ins)
                {
                    ArmBow.ins.ADS_fire(true);
                }
            }
        }
        else if (transportMode == 1)
        {
            // Mode 1 records are 11 bytes long: byte 0 is not read, bytes 1-2 hold milliseconds,
            // byte 3 the minute, byte 4 the second, and then come X, Y and Z as byte pairs. A
            // 22-byte packet therefore yields 2 records.
            for (int i = 0; i < bytes.Length / 11; i++)
            {

                float ax = ToAcceleratedSpeed(bytes[i * 11 + 5], bytes[i * 11 + 6]);
                float ay = ToAcceleratedSpeed(bytes[i * 11 + 7], bytes[i * 11 + 8]);
                float az = ToAcceleratedSpeed(bytes[i * 11 + 9], bytes[i * 11 + 10]);
                string ttime = "（采样时间：" + (bytes[i * 11 + 3]).ToString() + "分" + (bytes[i * 11 + 4]).ToString() + "秒" + TwoByteToInt(bytes[i * 11 + 1], bytes[i * 11 + 2]) + "毫秒)";
                newsendString += "加速度：" + ay.ToString() + ttime + "\n";
                if (ShootCheck.ins.check(ax, ay, az, ttime) && ArmBow.ins )
                {
                    ArmBow.ins.ADS_fire(true);
                }
            }
        }
        if (webSocket != null)
        {
            // Sends the raw dump and the decoded lines together as one message.
            string sendString2 = sendString + "\n" + newsendString;
            webSocket.Send(sendString2);
        }
    }

    /// <summary>
    /// Scales a signed 16-bit reading by 32768, so the result lies in [-1, 1); bytes 0x40, 0x00
    /// give 16384 / 32768 = 0.5.
    /// </summary>
    float ToAcceleratedSpeed(byte b1, byte b2)//处理例程
    {
        float fi1 = 0F;
        fi1 = TwoByteToInt(b1, b2);
        return fi1 / 32768.0F;
    }
    //两个byte转int16
    int TwoByteToInt(byte b1, byte b2)
    {
        // The first byte is the high byte, and the short cast turns sums above 32767 negative:
        // 0xFF, 0x38 give 65336, which becomes -200.
        return (short)(256 * b1 + b2);
    }

    /// <summary>
    /// Last receiver of infrared shots, used only when none of the known game objects is present.
    /// </summary>
    public System.Action<float> OnGameShoot;
    /// <summary>
    /// 检测Y的加速度大于设定值就开始记录数据
    /// y轴的加速度小于3时开始停止记录
    /// </summary>
    /// <param name="ax"></param>
    /// <param name="ay"></param>
    /// <param name="az"></param>
    bool check(float ax, float ay, float az, string t)
    {
        // Only Y drives the burst; X and Z are kept just for the direction test when the burst
        // closes.
        float acc = ay;
        // The plot call comes before the lock test, so samples are still shown during the lockout.
        DebugLine.show(acc);
        if (locked)
            return false;

        // A sample above the threshold extends the burst, and the method waits; it never fires
        // while values are still above the threshold.
        if (acc > cmd.getAcc())
        {
            if (acc > maxAcc)
            {
                maxAcc = acc;
            }

            Vector3 key = new Vector3(ax, acc, az);
            keyAccList.Enqueue(key);
            keyTimeList.Enqueue(t);
            return false;
        }
        else if (acc < cmd.getAcc() && maxAcc != 0)
        {//acc<3 结束

            // A sample below the threshold after a burst closes that burst. A sample exactly equal
            // to the threshold matches neither branch and is ignored.
            shootSpeed = 0;
            float acc2 = 0;
            int i = 0;
            //这是保存数据和计算速度的代码，不需要的话可以屏蔽
            float interval = 0.002f; //500Hz  1/500 = 0.002f
            float allxAcc = 0;
            float allyAcc = 0;
            float allzAcc = 0;

            foreach (Vector3 item in keyAccList)
            {
                //计算所有记录范围内的加速度的轴向
                allxAcc += Mathf.Abs(item.x);
                allyAcc += Mathf.Abs(item.y);
                allzAcc += Mathf.Abs(item.z);

                // This is trapezoid integration: adding y*dt and subtracting (y-prev)*dt/2 equals
                // (y+prev)/2*dt. For samples 4 and 6 the second step adds 0.012 - 0.002 = 0.010. A
                // burst of a single sample is counted as y*dt instead.
                if (i > 0)
                {
                    shootSpeed += item.y * interval;
                    shootSpeed -= (item.y - acc2) * interval / 2;
                }
                else if (i == 0 && keyAccList.Count == 1)
                {
                    shootSpeed = item.y * interval;
                }

                acc2 = item.y;
                i++;
            }

            // The burst counts only when the summed absolute Y exceeds both X and Z, so a burst
            // that lies mostly along another axis is discarded.
            bool b = allyAcc > allxAcc && allyAcc > allzAcc;

            if (b)
            {
                // Multiplies by standard gravity, so a sum of 0.010 becomes about 0.098.
                shootSpeed = shootSpeed * 9.80665f;

                string str = "弓轨速度: " + shootSpeed.ToString() + " 帧数: " + keyAccList.Count.ToString() + "\n";//输出目前弓轨速度
                str += "箭的速度: " + shootSpeed.ToString() + "\n";//输出目前箭的速度
                str += "/////////检测到射出的数据////////////：\n";
                // Pairs each Y value with its time label by index, which relies on both queues
                // having the same length.
                for (int k = 0; k < keyAccList.Count; k++)
                {
                    float value = keyAccList.ElementAt(k).y;
                    string time = keyTimeList.ElementAt(k);
                    str += "加速度：" + value.ToString() + time + "\n";
                }
                Debug.LogWarning(str);
                if (webSocket != null)
                {
                    webSocket.Send(str + "/////////检测到射出的数据////////////：\n");
                }

            }

            // The reset runs whether or not the burst counted, so the next burst always starts
            // empty.
            keyAccList.Clear();
            keyTimeList.Clear();
            maxAcc = 0;
            Dolock();
            // Invoke finds Unlock by its name string, so renaming the method would leave the lock
            // set for good.
            Invoke("Unlock", 1.8f);


            return b;

        }

        return false;
    }
    private float _lastHandledTime = 0;
    /// <summary>
    /// Used twice: as the duplicate window in seconds and as the per-unit scale of the timing
    /// bytes.
    /// </summary>
    private const float duplicateIgnoreWindow = 0.1f;
    public void ShootByInfrared(byte[] bytes)
    {
        var id = bytes[1];
        var now = Time.time;
        // The same id within 0.1 s of Time.time is treated as a repeated packet and dropped; a
        // different id always passes.
        if (id == _lastHandledId && now -_lastHandledTime < duplicateIgnoreWindow)
        {
            return;
        }
        _lastHandledId = id;
        _lastHandledTime = now;

        byteTime1 = bytes[2];
        byteTime2 = bytes[3];
        // Each byte times 0.1 is logged as milliseconds, so bytes 10 and 5 give 1.0 + 0.5 = 1.5.
        float time1 = bytes[2] * duplicateIgnoreWindow ;
        float time2 = bytes[3] * duplicateIgnoreWindow;
        float totalTime = time1 + time2;
        // The low byte of the sum of bytes 0-3 must equal byte 4. The result is only logged and
        // does not stop the shot.
        var isCorrect = ((bytes[0] + bytes[1] + bytes[2] + bytes[3]) & 0xff) == bytes[4];
        // Divides 0.05 by the time in seconds: 1.5 ms gives 0.05 / 0.0015 ≈ 33.3 m/s. If both
        // bytes are 0, the float division yields infinity rather than throwing.
        var xiexianSpeed =( 0.05f / (totalTime / 1000));

        // Keeps the kinetic energy equal between the configured and the actual arrow weight, v2 =
        // v·sqrt(m1/m2), so an actual arrow four times heavier halves the speed.
        shootSpeed = Mathf.Sqrt(xiexianSpeed * xiexianSpeed * CommonConfig.arrowWeight/ UserSettings.ins.actualArrowWeight);
        //1/2 *m * v^2=G
        //m * xiexianSpeed^2 = m2 * shootSpeed^2
        string logStr = string.Format("序号{0}，时区1：{1}毫秒，时区2：{2}毫秒，校验：{3}，弓轨速度：{4}m/s，箭的速度：{5}m/s",id,time1,time2,isCorrect, xiexianSpeed,  shootSpeed);
        if(DebugForDevice.ins)
        {
            DebugForDevice.ins.LogInfrared(logStr);
        }
        try
        {
            if(webSocket!=null)
            {
                webSocket.Send(logStr);
            }
            
        }
        catch(Exception e)
        {

        }

        // Always notified first, whichever receiver then takes the shot.
        AimHandler.ins.NotifyAxisOnShot();
        // Receivers are tried in a fixed order and only the first one present gets the shot.
        if (SB_EventSystem.ins && SB_EventSystem.ins.simulateMouseIsAwaked)
        {
            SB_EventSystem.ins.ClickMouse();
        }
        else if (ArmBow.ins)
            ArmBow.ins.ADS_fire(true);
        else if(DuckHunter.ValsaNiaController.Instance)
        {
            DuckHunter.ValsaNiaController.Instance.OnShooting(shootSpeed);
        }
        else if(WildAttack.ValsaNiaController.Instance)
        {
            WildAttack.ValsaNiaController.Instance.OnShooting(shootSpeed);
        }
        else if (GameController.ins && GameController.ins.GetArmBowDoublePlayer(PlayerType.FirstPlayer)!=null)
        {
            GameController.ins.GetArmBowDoublePlayer(PlayerType.FirstPlayer).ADS_fire(true, shootSpeed);
        }
        else if (GeneratingTarget.gm != null)
            GeneratingTarget.gm.Shooting(true);
        else
            OnGameShoot?.Invoke(shootSpeed);

    }


    public void UpdateTheMagazine(byte[] bytes)
    {
        // Falls back to Project_Bow until UpdateDeviceAndSysInfo has reported a device type.
        var t = bluetoothDeviceType == BluetoothDeviceType.NONE? BluetoothDeviceType.Project_Bow  : bluetoothDeviceType ;
        // bytes[1] set to 0 means separation and 1 means loading; any other value is ignored.
        if (bytes[1] == 0)
        {
            BluetoothAim.ins.InvokeOnBleDevice(t, BluetoothDeviceStatus.MagazineSeparation);
            Debug.Log("弹夹分离：" + System.BitConverter.ToString(bytes));
            bluetoothDeviceStatus = BluetoothDeviceStatus.MagazineSeparation;
            if (GeneratingTarget.gm)
            {
                GeneratingTarget.gm.OnSeparation();
            }

        }
        else if (bytes[1] == 1)
        {
            BluetoothAim.ins.InvokeOnBleDevice(t, BluetoothDeviceStatus.MagazineLoading);
            AudioMgr.ins.PlayBeLoaded();
            Debug.Log("弹夹上膛：" + System.BitConverter.ToString(bytes));
            bluetoothDeviceStatus = BluetoothDeviceStatus.MagazineLoading;

            // The reload goes to the first one present of Billboard, GeneratingTarget and the
            // OnGameUpdateTheMagazine event.
            if (Billboard.ins)
            {
                Billboard.ins.bulletManager.ResetBullets();
            }
            else if (GeneratingTarget.gm)
            {
                GeneratingTarget.gm.OnLoading();
            }
            else
                OnGameUpdateTheMagazine?.Invoke();
        }
    }

    /// <summary>
    /// 成功射击以后锁定一段时间射击的状态
    /// </summary>
    void Dolock()
    {
        locked = true;
    }

    void Unlock()
    {
        locked = false;
    }

    public Action OnGameUpdateTheMagazine;
    /// <summary>
    /// These hold the raw timing bytes of the last infrared shot. They are excluded from Unity
    /// serialization, so every run starts at 0.
    /// </summary>
    [NonSerialized]
    public byte byteTime1;
    [NonSerialized]
    public byte byteTime2;
    public void UpdateChamberState(byte[] bytes)
    {

        Debug.Log("操作上膛状态：" + System.BitConverter.ToString(bytes));
        // Uses the same Project_Bow fallback; values other than 0 and 1 send nothing.
        var t = bluetoothDeviceType == BluetoothDeviceType.NONE ? BluetoothDeviceType.Project_Bow : bluetoothDeviceType;
        // 1，上膛成功, 0，上膛失败
        if (bytes[1] == 0)
        {
            BluetoothAim.ins.InvokeOnBleDevice(t, BluetoothDeviceStatus.ChamberEmpty);
        }
        else if (bytes[1] == 1)
        {
            BluetoothAim.ins.InvokeOnBleDevice(t, BluetoothDeviceStatus.Chambered);
        }
    }

    public void UpdateDeviceAndSysInfo(byte[] bytes)
    {
        // bytes[1] selects the device type and bytes[2] the platform. An unknown code leaves the
        // earlier value unchanged, but the event below fires anyway.
        switch (bytes[1])
        {
            case 0x01:
                bluetoothDeviceType = BluetoothDeviceType.Project_Bow;
                break;
            case 0x02:
                bluetoothDeviceType = BluetoothDeviceType.Project_Arrow;
                break;
            case 0x03:
                bluetoothDeviceType = BluetoothDeviceType.Project_SB;
                break;
            case 0x04:
                bluetoothDeviceType = BluetoothDeviceType.Development_Box_Change_Cap;
                break;
            case 0x05:
                bluetoothDeviceType = BluetoothDeviceType.Project_Gun;
                break;
            case 0x06:
                bluetoothDeviceType = BluetoothDeviceType.Project_Duck;
                break;
            default:
                break;
        }

        switch (bytes[2])
        {
            case 0x01:
                connectPlatform = ConnectPlatform.AndroidConnectPlatform;
                break;
            case 0x02:
                connectPlatform = ConnectPlatform.IPhoneConnectPlatform;
                break;
            case 0x03:
                connectPlatform = ConnectPlatform.PC;
                break;
            default:
                break;
        }

        Debug.Log("设备类型:" + bluetoothDeviceType.ToString());
        Debug.Log("系统类型:" + connectPlatform.ToString());

        BluetoothAim.ins.InvokeOnDeviceAndSystemInfoEvent(connectPlatform, bluetoothDeviceType);
    }

    void Log(string text)
    {
        // Writes to the assigned Text if there is one, and to the console otherwise.
        if (this.text)
            this.text.text = text;
        else Debug.Log(text);
    }

}

/// <summary>
/// Serializable, so its values can be edited on the ShootCheck component.
/// </summary>
[Serializable]
public class CMD
{
    public string a = "y";
    public int a1 = 3;//箭处于打开弓的射击启动
    public int a2 = -3;
    public int r = 2;



    /// <summary>
    /// Returns a1 as a float; a, a2 and r are not read by this method.
    /// </summary>
    public float getAcc()
    {
        return a1;
    }
}
