using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after a model is picked in SmartArcheryView or SmartGunView: it asks the player to switch
/// the device on (with an extra tip for infrared models), then connects the picked model to the
/// player slot chosen on the device screen. Once linked it closes; a 9-axis bow of the first
/// player goes on to the gyroscope calibration.
/// </summary>
public class ConnectGuidanceView : MonoBehaviour
{
    [SerializeField] GameObject textipInfrared;
    [SerializeField] Button btnConnect;

    bool connecting;

    void Start()
    {
        btnConnect.onClick.AddListener(OnClick_Connect);
    }

    public void showTextipInfrared()
    {
        textipInfrared.SetActive(true);
    }

    /// <summary>
    /// The picked model replaces the slot's record, so the record binds to the device that
    /// connects next; a device still linked on that slot is disconnected first.
    /// </summary>
    void OnClick_Connect()
    {
        AudioMgr.ins.PlayBtn();
        AimHandler aim = AimHandler.ins;
        aim.onCreateAimDeviceInfoById();
        if (aim.tempAimDeviceInfo != null) aim.SetAimDeviceType(aim.tempAimDeviceInfo.type);
        aim.ResetAimDeviceMac();
        BluetoothAim bluetooth = BluetoothAim.ins;
        if (bluetooth.getBLEPlayer() == BluetoothPlayer.FIRST_PLAYER)
        {
            if (bluetooth.status == BluetoothStatusEnum.ConnectSuccess) bluetooth.DoConnect();
            bluetooth.DoConnect();
        }
        else
        {
            BelraLio.ValsaNiaHelper helper = bluetooth.getValsaNiaHelper2P();
            if (helper && helper.GetBluetoothStatus() == BelraLio.BluetoothStatusEnum.Connected) bluetooth.DoConnect2P();
            bluetooth.DoConnect2P();
        }
        connecting = true;
    }

    void Update()
    {
        if (!connecting) return;
        BluetoothAim bluetooth = BluetoothAim.ins;
        bool first = bluetooth.getBLEPlayer() == BluetoothPlayer.FIRST_PLAYER;
        BelraLio.ValsaNiaHelper helper = bluetooth.getValsaNiaHelper2P();
        bool linked = first ? bluetooth.status == BluetoothStatusEnum.ConnectSuccess
            : helper && helper.GetBluetoothStatus() == BelraLio.BluetoothStatusEnum.Connected;
        bool waiting = first ? bluetooth.status == BluetoothStatusEnum.Connecting
            : helper && helper.GetBluetoothStatus() == BelraLio.BluetoothStatusEnum.Connecting;
        if (!linked)
        {
            // A failed or cancelled attempt leaves the guide open for another try.
            connecting = waiting;
            return;
        }
        connecting = false;
        ViewManager2.HideView(ViewManager2.Path_ConnectGuidanceView);
        if (first && !bluetooth.isMainConnectToInfraredDevice()) ViewManager2.ShowView(ViewManager2.Path_GyrGuidanceView);
    }
}
