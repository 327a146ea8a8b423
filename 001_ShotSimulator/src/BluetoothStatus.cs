/// <summary>
/// Language keys and tips for the BLE link states. Each state has the key "BluetoothStatus_" plus
/// its name; the second player's SDK states use the same keys as their first-player twins.
/// </summary>
public static class BluetoothStatus
{
    public static string GetStatusTextKey(BluetoothStatusEnum status)
    {
        return "BluetoothStatus_" + status;
    }

    public static string GetBLE2StatusTextKey(BelraLio.BluetoothStatusEnum status)
    {
        switch (status)
        {
            case BelraLio.BluetoothStatusEnum.Connecting:
                return GetStatusTextKey(BluetoothStatusEnum.Connecting);
            case BelraLio.BluetoothStatusEnum.Connected:
                return GetStatusTextKey(BluetoothStatusEnum.ConnectSuccess);
            default:
                return GetStatusTextKey(BluetoothStatusEnum.Connect);
        }
    }

    /// <summary>
    /// Called when the first player's state changes: the end of a connect attempt, success or
    /// failure, is shown as a tip.
    /// </summary>
    public static void GetStatusInfo(BluetoothStatusEnum status)
    {
        if (status == BluetoothStatusEnum.ConnectSuccess || status == BluetoothStatusEnum.ConnectFail)
        {
            PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey(GetStatusTextKey(status)));
        }
    }

    /// <summary>
    /// Whether the first player's device is linked, and the second player's too when one is bound.
    /// </summary>
    public static bool IsAllConnected()
    {
        BluetoothAim aim = BluetoothAim.ins;
        if (!aim || aim.status != BluetoothStatusEnum.ConnectSuccess) return false;
        AimDeviceInfo second = AimHandler.ins.aimDeviceInfos.arry.Find(info => info.id == (int)BluetoothPlayer.SECOND_PLAYER);
        BelraLio.ValsaNiaHelper helper = aim.getValsaNiaHelper2P();
        return second == null || !second.bInitMac || (helper && helper.GetBluetoothStatus() == BelraLio.BluetoothStatusEnum.Connected);
    }
}
