/*
 * User-related calls made through UserPlayer.ins.call: fetching and saving the profile,
 * registering the device MAC, saving calibration records and deleting the account. saveMac and
 * saveCalibrateRecord choose a server method by AimHandler.ins.DeviceType. In standalone mode, the
 * calibration record is also kept in PlayerPrefs under a per-MAC key, and saveMac restores it
 * through onResumeCalibrateRecord.
 */
using VelnoVel;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using JCEngineCore;

public class UserComp : Singleton<UserComp>
{
    /// <summary>
    /// MAC from the latest saveMac call with a non-empty MAC. onResumeCalibrateRecord caches
    /// records under this value.
    /// </summary>
    private string _lastSaveMac;

    public void getUserInfo(Action<UserInfo> cb)
    {
        UserPlayer.ins.call("userComp.getUserInfo", null, cb);
    }
    public void saveUserInfo(UserInfo userInfo)
    {
        UserPlayer.ins.call("userComp.saveUserInfo", userInfo);
    }
    public void saveMac()
    {
        string mac = LoginMgr.myUserInfo.mac;
        if (string.IsNullOrEmpty(mac)) return;

        // Set before any restore below, because onResumeCalibrateRecord reads this field.
        _lastSaveMac = mac;
        int deviceType = AimHandler.ins.DeviceType;
        if (deviceType > 0)
        {
            UserPlayer.ins.call("userComp.saveMac2", mac, deviceType);
        }
        else
        {
            // For device types of 0 or below, the server reply supplies gyr and mag strings that
            // initialise AimHandler. Positive types skip this step.
            Action<JToken> cb = (JToken o) =>
            {
                string gyr = o.Value<string>("gyr");
                string mag = o.Value<string>("mag");
                AimHandler.ins.InitGyr(gyr);
                AimHandler.ins.InitMag(mag);
            };
            UserPlayer.ins.call("userComp.saveMac", new object[] { mac }, cb);
        }
        
        if (CommonConfig.StandaloneMode)
        {
            string saveKey = GetCalibrateDataStorageLocalKey(mac);
            if (PlayerPrefs.HasKey(saveKey))
            {
                string jsonConfig = PlayerPrefs.GetString(saveKey, "");
                // An empty stored string, which saveCalibrateRecord writes for a null record, is
                // skipped.
                if (jsonConfig.Length > 0)
                {
                    onResumeCalibrateRecord(jsonConfig);
                }
            }
        }
    }
    public void saveCalibrateRecord(string record)
    {
        string curMac = BluetoothAim.ins.curMac;
        if (string.IsNullOrEmpty(curMac))
        {
            SideTipView.ShowTip("没有Mac无法上传九轴数据", Color.yellow);
            // Throws after showing the tip, so callers must expect an exception when no device MAC
            // is known.
            throw new Exception("没有Mac无法上传九轴数据");
        }
        int deviceType = AimHandler.ins.DeviceType;
        // Nothing is cached, sent or stored when DeviceType is 0 or below.
        if (deviceType > 0)
        {
            Axis9CalibrateRecord.CacheCalibrateRecord(curMac, record);
            Axis9CalibrateRecord.SetCalibrateOkRecord(curMac, true);
            UserPlayer.ins.call("userComp.saveCalibrateRecord2", deviceType, record, curMac);
            if (CommonConfig.StandaloneMode)
            {
                PlayerPrefs.SetString(GetCalibrateDataStorageLocalKey(curMac), (record==null) ? "" : record);
            }
        }
    }
    /// <summary>
    /// 标定记录 单机模式下保存到本地的key
    /// </summary>
    /// <param name="mac"></param>
    /// <returns></returns>
    string GetCalibrateDataStorageLocalKey(string mac)
    {
        // Example: MAC "A1" gives "CalibrateDataStorage_A1_1.0.0". Changing keyBase or ver leaves
        // earlier saved records out of reach for saveMac.
        string keyBase = "CalibrateDataStorage";
        string ver = "1.0.0";
        return keyBase + "_" +  mac + "_" + ver;
    }


    public void deleteAccount(Action<bool> callback)
    {
        // Without a valid, authenticated connection, the callback gets false at once and no
        // request is sent.
        if(UserPlayer.ins.isValid && UserPlayer.ins.loginAuthed)
        {
            UserPlayer.ins.call("userComp.deleteAccount", null, callback);
        }
        else
        {
            callback?.Invoke(false);
        }
    }
    public void onResumeCalibrateRecord(string record)
    {
        Axis9CalibrateRecord.CacheCalibrateRecord(_lastSaveMac, record);
        AimHandler.ins.ResumeCalibrateRecord(record);
    }
    
  
}
