/// <summary>
/// The bow's calibration buttons (ItemInfo/BowOptions/GyrCalibrate and MagCalibrate), as the new-user
/// guide finds them: each opens its own page of DeviceCalibrateView, then tells the guide, which
/// goes on to that page's button.
/// </summary>
public partial class DeviceViewInfrared
{
    public void OnClick_GyrCalibrate()
    {
        AudioMgr.ins.PlayBtn();
        DeviceCalibrateView.Create(DeviceCalibrateItem.Gyr);
        action_OnClickGyr?.Invoke();
    }

    public void OnClick_MagCalibrate()
    {
        AudioMgr.ins.PlayBtn();
        DeviceCalibrateView.Create(DeviceCalibrateItem.Mag);
        action_OnClickMag?.Invoke();
    }
}
