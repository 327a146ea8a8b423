/*
 * A Unity list item that shows one Bluetooth player's aiming device, either the first or the
 * second player. Awake hooks onShowDeviceInfo to the AimHandler device-info event, and
 * onShowDeviceInfo sets the title, background sprite and bShowInfo. Each frame, Update reads the
 * connection status from BluetoothAim (directly for the first player, through the 2P helper for
 * the second). It refreshes the battery bar and status text, then swaps the connected and
 * unconnected panels to match bShowInfo. Selecting an item closes every item through
 * DeviceViewInfrared and then enables this one. The connect and disconnect handlers act only on an
 * item that was already selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DeviceView_ItemShow : MonoBehaviour
{
    [Tooltip("当前选择的用户设备")]
    [SerializeField] private BluetoothPlayer bluetoothPlayer;


    [SerializeField] Image selectPanel;
    [SerializeField] Button btnBg;
    [SerializeField] Button btnConnectBow;
    [SerializeField] Button ConnectButton;
    [SerializeField] Image ConnectButtonImage;
    [SerializeField] Sprite[] ConnectButtonImages;
    [SerializeField] GameObject process;
    [SerializeField] GameObject connected;
    [SerializeField] GameObject unConnected;
    [SerializeField] Text titleText;
    [SerializeField] Text statusText;
    [SerializeField] GameObject initStatus;
    [SerializeField] GameObject bettery;
    [SerializeField] GameObject betteryBar;
    [SerializeField] GameObject betteryValue;
    [SerializeField] Image pointImage;
    [SerializeField] Sprite[] pointImages;
    [SerializeField] Image rectangle;
    [SerializeField] Sprite[] rectangles;
    [SerializeField] Text initStatusText;
    [SerializeField] Image bowBg;
    [SerializeField] Sprite[] bowBgs;
    [SerializeField] Sprite[] gunBgs;
    private BluetoothStatusEnum bowStatus = BluetoothStatusEnum.Default;

    /// <summary>
    /// Matched against AimDeviceInfo.id in AimHandler's list, and passed to SetAimDeviceSelectIndex
    /// whenever this item becomes the selected one.
    /// </summary>
    [SerializeField] private int deviceIndex;
    /// <summary>
    /// True only while the record for deviceIndex exists, has a known type and an initialized MAC;
    /// Update uses it to choose between the connected and unconnected panels.
    /// </summary>
    bool bShowInfo;
    /// <summary>
    /// Starts at 5 so the first connected frame renders the battery at once; after that it counts
    /// up from 0 to 5 seconds between renders.
    /// </summary>
    float countingTime1 = 5;

    [SerializeField] private Text curConnectStatus;

    /// <summary>
    /// Dots appended to the status text while connecting; dotCount cycles 0 to 3, advancing once
    /// every interval seconds.
    /// </summary>
    private string omitText;
    private int dotCount = 0;
    private float interval = 0.5f;
    private float timer = 0f;
    private void Awake()
    {
        // Unsubscribed in OnDestroy, so the handler lives as long as this object; AimHandler.ins
        // must already exist when Awake runs.
        AimHandler.ins.aimDeviceInfoChangeEvent += onShowDeviceInfo;
    }
    
    // Start is called before the first frame update
    void Start()
    {
        btnBg.onClick.AddListener(OnSelectEvent);

        // Only an already-connected device gets its battery drawn here; the other states are left
        // for Update to handle.
        if (BluetoothAim.ins)
        {
            if (bluetoothPlayer == BluetoothPlayer.FIRST_PLAYER)
            {
                if (BluetoothAim.ins.status == BluetoothStatusEnum.ConnectSuccess)
                {
                    // The first player's battery comes from the device ID and value cached by
                    // DeviceBatteryView.
                    RenderBattery(DeviceBatteryView.ins.batteryDeviceID, DeviceBatteryView.ins.batteryValue);
                    if (unConnected.activeSelf)
                    {
                        unConnected.SetActive(false);
                    }
                }
            }
            else
            {
                // The second player has no device ID, so -1 is passed, and the battery is drawn
                // only when the helper exists, is Connected and reports more than 0.
                var valsaNiaHelperX = BluetoothAim.ins.getValsaNiaHelper2P();
                if (valsaNiaHelperX != null && valsaNiaHelperX.GetBluetoothStatus() == BelraLio.BluetoothStatusEnum.Connected
                        && BluetoothAim.ins.get2PBattery() > 0)
                {
                    RenderBattery(-1, BluetoothAim.ins.get2PBattery());
                }
            }
        }
        onUpdateStatusInfo();
    }

    private void OnDestroy()
    {
        AimHandler.ins.aimDeviceInfoChangeEvent -= onShowDeviceInfo;
    }


    // Update is called once per frame
    void Update()
    {
        if (BluetoothAim.ins)
        {
            if (bluetoothPlayer == BluetoothPlayer.FIRST_PLAYER)
            {
                if (BluetoothAim.ins.status == BluetoothStatusEnum.ConnectSuccess)
                {
                    // With countingTime1 reset to 0 at 60 frames per second, about 300 frames pass
                    // before the next battery render.
                    if (countingTime1 < 5)
                    {
                        countingTime1 += Time.deltaTime;
                    }
                    else
                    {
                        countingTime1 = 0;
                        RenderBattery(DeviceBatteryView.ins.batteryDeviceID, DeviceBatteryView.ins.batteryValue);
                    }
                }
                else if (BluetoothAim.ins.status != BluetoothStatusEnum.Connecting)
                {
                    onShowDeviceInfo();
                    RenderBattery(-1, 0);
                }
                else//状态等于Connecting
                {
                    RenderBattery(-1, 0);
                    onShowDeviceInfo();
                }
            }
            else if (bluetoothPlayer == BluetoothPlayer.SECOND_PLAYER)
            {
                var valsaNiaHelper2P = BluetoothAim.ins.getValsaNiaHelper2P();
                if (valsaNiaHelper2P == null)
                {
                    // Returning here also skips the panel toggling at the end of Update for this
                    // frame.
                    return;
                }
                BelraLio.BluetoothStatusEnum statusXX = valsaNiaHelper2P.GetBluetoothStatus();
                if (statusXX == BelraLio.BluetoothStatusEnum.Connected)
                {
                    if (countingTime1 < 5)
                    {
                        countingTime1 += Time.deltaTime;
                    }
                    else
                    {
                        countingTime1 = 0;
                        RenderBattery(-1, BluetoothAim.ins.getValsaNiaHelper2P().GetBattery());//2P没有设备Id 传-1
                    }
                }
                else if (statusXX != BelraLio.BluetoothStatusEnum.Connecting)
                {
                    onShowDeviceInfo();
                    RenderBattery(-1, 0);
                }
                else
                {
                    RenderBattery(-1, 0);
                    onShowDeviceInfo();
                }
            }
            
            // Status text, and with it the dot animation, advances only while the connected panel
            // is visible.
            if (connected.activeSelf)//更新的是连接弓箭时且在连接状态下才更新状态信息
                onUpdateStatusInfo();
        }
        // SetActive is called only when a panel's state differs from the wanted state.
        if (bShowInfo)
        {
            if (unConnected.activeSelf)
            {
                unConnected.SetActive(false);
            }

            if (!connected.activeSelf)
            {
                connected.SetActive(true);
            }
        }
        else
        {
            if (!unConnected.activeSelf)
            {
                unConnected.SetActive(true);
            }

            if (connected.activeSelf)
            {
                connected.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each call adds the frame time; once 0.5 s has built up, dotCount steps 0→1→2→3→0, giving "",
    /// ".", "..", "..." in turn.
    /// </summary>
    private void UpdateLoadingText()
    {
        timer += Time.deltaTime;
        if (timer >= interval)
        {
            this.dotCount = (this.dotCount + 1) % 4;
            this.omitText = new string('.', this.dotCount);
            this.timer = 0f;
        }
    }

    /// <summary>
    /// The timer is not reset here, so the next connecting phase may add its first dot early.
    /// </summary>
    public void StopLoading()
    {
        this.dotCount = 0;
        this.omitText = "";
    }

    /// <summary>
    /// Asks for the battery only when BluetoothAim has data and the timestamp difference since
    /// hasDataTime exceeds 5000; any exception is swallowed.
    /// </summary>
    private void RequestBatteryForBow()
    {
        try
        {
            if (BluetoothAim.ins.hasData && VelnoVel.TimeUtils.GetTimestamp() - BluetoothAim.ins.hasDataTime > 5000)
            {
                BluetoothAim.ins.RequestBattery();
            }
        }catch (Exception) { }
    }

    /// <summary>
    /// value is a percentage: 75 gives fillAmount 0.75 and the text "75%". deviceID is not read in
    /// this body.
    /// </summary>
    public void RenderBattery(int deviceID, int value)
    {
        Image _betteryBar = betteryBar.GetComponent<Image>();
        Text _betteryValue = betteryValue.GetComponent<Text>();
        _betteryBar.fillAmount = value / 100f;
        _betteryValue.text = value + "%" ;
    }

    public void onShowDeviceInfo()
    {
        // A missing record, type -1 or an uninitialized MAC all count as having no device to show.
        AimDeviceInfo curAimDInfo = AimHandler.ins.aimDeviceInfos.arry.Find(obj => obj.id == deviceIndex);
        if (curAimDInfo == null || curAimDInfo.type == -1 || curAimDInfo.bInitMac == false)
        {
            bShowInfo = false;
            if (!unConnected.activeSelf)
            {
                unConnected.SetActive(true);
            }

            if (connected.activeSelf)
            {
                connected.SetActive(false);
            }
            
            return;
        }
        // Set before the switch so every known type shows the info panel; the default branch
        // clears it again for unknown types. It is also cleared on the early-return path above, so
        // a missing or reset record stops showing the info panel.
        bShowInfo = true;
        // The int type is cast to AimDeviceType; bow types use bowBgs index 0 or 1 and gun types
        // use gunBgs index 0 to 2, so those arrays need at least that many sprites.
        switch ((AimDeviceType)curAimDInfo.type)
        {
            case AimDeviceType.HOUYI:
                titleText.text = "HOUYI";
                bowBg.sprite = bowBgs[0];
                break;
            case AimDeviceType.HOUYI2:
                titleText.text = "HOUYI 2";
                bowBg.sprite = bowBgs[0];
                break;
            case AimDeviceType.HOUYI3:
                titleText.text = "HOUYI 3";
                bowBg.sprite = bowBgs[0];
                break;
            case AimDeviceType.ARTEMIS:
                titleText.text = "ARTEMIS";
                bowBg.sprite = bowBgs[1];
                break;
            case AimDeviceType.HOUYIPRO:
                titleText.text = "HOUYI Pro";
                bowBg.sprite = bowBgs[0];
                break;
            case AimDeviceType.Gun:
                titleText.text = "Pistol M9";
                bowBg.sprite = gunBgs[0];
                break;
            case AimDeviceType.ARTEMISPRO:
                titleText.text = "ARTEMIS Pro";
                bowBg.sprite = bowBgs[1];
                break;
            case AimDeviceType.PistolM17:
                titleText.text = "Pistol M17";
                bowBg.sprite = gunBgs[1];
                break;
            case AimDeviceType.RifleM416:
                titleText.text = "Rifle M416";
                bowBg.sprite = gunBgs[2];
                break;
            default:
                bShowInfo = false;
                break;
        }
    }

    public void onUpdateStatusInfo()
    {
        // The status text is the localized string for the status key, followed by the loading
        // dots.
        if (bluetoothPlayer == BluetoothPlayer.FIRST_PLAYER)
        {
            if (BluetoothAim.ins.status == BluetoothStatusEnum.Connecting)
            {
                UpdateLoadingText();
            }
            else
            {
                StopLoading();
            }
            string content = BluetoothStatus.GetStatusTextKey(BluetoothAim.ins.status);
            curConnectStatus.text = TextAutoLanguage2.GetTextByKey(content) + omitText;
        }
        else if (bluetoothPlayer == BluetoothPlayer.SECOND_PLAYER)
        {
            // The second player has its own status enum and its own key lookup; without a helper
            // the text is left unchanged.
            var valsaNiaHelperX = BluetoothAim.ins.getValsaNiaHelper2P();
            if (valsaNiaHelperX == null)
            {
                return;
            }
            if (valsaNiaHelperX.GetBluetoothStatus() == BelraLio.BluetoothStatusEnum.Connecting)
            {
                UpdateLoadingText();
            }
            else
            {
                StopLoading();
            }
            string keyX = BluetoothStatus.GetBLE2StatusTextKey(valsaNiaHelperX.GetBluetoothStatus());
            curConnectStatus.text = TextAutoLanguage2.GetTextByKey(keyX) + omitText;
        }
    }

    /// <summary>
    /// Passing false only hides the highlight, while true also records this item as the selection
    /// and sets the BLE player and aim device index.
    /// </summary>
    public void setPanelStatus(bool _active)
    {
        selectPanel.enabled = _active;

        if (_active)
        {
            DeviceViewInfrared.ins.selectDeviceViewItem = this;

            BluetoothAim.ins.setBLEPlayer(bluetoothPlayer);
            Debug.Log("当前选择的操作蓝牙用户：" + BluetoothAim.ins.getBLEPlayer().ToString());

            AimHandler.ins.SetAimDeviceSelectIndex(deviceIndex);
            Debug.Log("当前选择的操作蓝牙用户 deviceSelectIndex：" + deviceIndex.ToString());
        }
    }

    /// <summary>
    /// Returns the selection state from before the call, then closes all items and selects this
    /// one. A connect or disconnect click on an unselected item therefore only selects it.
    /// </summary>
    public bool getPanelStatus()
    {
        bool isactive = selectPanel.enabled;

        DeviceViewInfrared.ins.OnCloseAllPanelStatus();

        setPanelStatus(true);

        return isactive;
    }

    public bool getCurrentPanelEnable()
    {
        return selectPanel.enabled;
    }

    /// <summary>
    /// The first player counts as connected on ConnectSuccess, and the second player on a Connected
    /// helper; a missing helper or any other player gives false.
    /// </summary>
    public bool getBLEConnectState()
    {
        if (bluetoothPlayer == BluetoothPlayer.FIRST_PLAYER)
        {
            return BluetoothAim.ins.status == BluetoothStatusEnum.ConnectSuccess;
        }
        else if (bluetoothPlayer == BluetoothPlayer.SECOND_PLAYER)
        {
            var valsaNiaHelperX = BluetoothAim.ins.getValsaNiaHelper2P();
            if (valsaNiaHelperX == null)
            {
                return false;
            }
            return valsaNiaHelperX.GetBluetoothStatus() == BelraLio.BluetoothStatusEnum.Connected;
        }

        return false;
    }

    public void OnConnectedEvent()//处理连接弓箭的时候只传connectAimId
    {
        // The first click on an unselected item just selects it; the actions below run only on a
        // later click.
        if (!getPanelStatus())
            return;
        
        AimHandler.ins.SetAimDeviceSelectIndex(deviceIndex);
        // The aim index is set again before onCreateAimDeviceInfoById so that the info is created
        // for this item's deviceIndex.
        AimHandler.ins.onCreateAimDeviceInfoById();//创建并初始化当前选择的弓的数据

        Debug.Log("DeviceView_ItemShow bluetoothPlayer:"+bluetoothPlayer);
        
        if (BluetoothAim.ins && BluetoothAim.ins.status == BluetoothStatusEnum.ConnectSuccess)
        {
            if (bluetoothPlayer == BluetoothPlayer.FIRST_PLAYER)
            {
                BluetoothAim.ins.DoConnect();
            }
            else
            {
                BluetoothAim.ins.DoConnect2P();
            }
        }
        else
        {
            // When not yet connected, ShowProminentBeforeConnectBLE returning true stops the
            // connect attempt.
            if (HomeView.ShowProminentBeforeConnectBLE(null))
            {
                return;
            }
            
            if (bluetoothPlayer == BluetoothPlayer.FIRST_PLAYER)
            {
                BluetoothAim.ins.DoConnect();
            }
            else
            {
                BluetoothAim.ins.DoConnect2P();
            }
        }
    }

    public void OnDisConnectedEvent()//处理切换弓箭的时候要传connectAimId和切换弓箭
    {
        if (!getPanelStatus())
            return;

        AimHandler.ins.SetAimDeviceSelectIndex(deviceIndex);
        AimHandler.ins.onCreateAimDeviceInfoById();
        Debug.Log("OnDisConnectedEvent bluetoothPlayer:"+bluetoothPlayer);

        // For the first player, a connected device goes through DoConnect; otherwise
        // connectCanceled is set instead.
        if (bluetoothPlayer == BluetoothPlayer.FIRST_PLAYER)
        {
            if (BluetoothAim.ins)
            {
                if (BluetoothAim.ins.status == BluetoothStatusEnum.ConnectSuccess)
                    BluetoothAim.ins.DoConnect();
                else
                    BluetoothAim.ins.connectCanceled = true;
            }
        }
        else//2P
        {
            // The second player acts only when connected, clearing bNoNeedToReconnect before
            // calling DoConnect2P.
            if (BluetoothAim.ins && BluetoothAim.ins.getValsaNiaHelper2P()
                && BluetoothAim.ins.getValsaNiaHelper2P().GetBluetoothStatus()
                        == BelraLio.BluetoothStatusEnum.Connected)
            {
                BluetoothAim.ins.bNoNeedToReconnect = false;
                BluetoothAim.ins.DoConnect2P();
            }
        }
    }

    public void OnSelectEvent()
    {
        // Clicking the item that is already selected does nothing, not even the button sound.
        if (getCurrentPanelEnable()) return;
        AudioMgr.ins.PlayBtn();
        AimHandler.ins.SetAimDeviceSelectIndex(deviceIndex);
        // Runs the same close-all-then-select order as getPanelStatus, after playing the click
        // sound and setting the aim index.
        DeviceViewInfrared.ins.OnCloseAllPanelStatus();
        setPanelStatus(true);//这里先检查是哪个用户,再设置Item状态看是否显示
    }

    //弓箭连接信息是否可见
    public bool getCurrentItemVisible()
    {
        // True only when this item is selected and its device info is showing.
        return selectPanel.enabled && bShowInfo;
    }

    //判断科技导电设备目前是红外的设备还是bt的设备：目前通过选择的设备类型；无设备则默认OFF 
    public bool bInfraredDevices()
    {
        bool bInfraredDevice = false;

        // Uses the same lookup and rejection rules as onShowDeviceInfo, so a missing or
        // uninitialized device gives false.
        AimDeviceInfo curAimDInfo = AimHandler.ins.aimDeviceInfos.arry.Find(obj => obj.id == deviceIndex);
        if (curAimDInfo == null || curAimDInfo.type == -1 || curAimDInfo.bInitMac == false)
        {
            return bInfraredDevice;
        }

        // Five types map to true; the other four listed types and any unknown type give false.
        switch ((AimDeviceType)curAimDInfo.type)
        {
            case AimDeviceType.HOUYI:
            case AimDeviceType.HOUYI2:
            case AimDeviceType.ARTEMIS:
            case AimDeviceType.HOUYI3:
                bInfraredDevice = false;
                break;
            case AimDeviceType.HOUYIPRO:
            case AimDeviceType.Gun:
            case AimDeviceType.ARTEMISPRO:
            case AimDeviceType.PistolM17:
            case AimDeviceType.RifleM416:
                bInfraredDevice = true;
                break;
            default:
                bInfraredDevice = false;
                break;
        }

        return bInfraredDevice;
    }
}
