/*
 * Keeps the selected device mode for the top bar. The mode is saved in PlayerPrefs under
 * "DeviceModeKey", copied into GlobalData.MyDeviceMode and sent out through onChangeTypeEvent. A
 * button's list index equals the DeviceMode integer value, so topBarButtonInfos must follow the
 * enum order. Start restores the saved mode (default 0), while onChangeType applies and saves a
 * user choice and asks HomeView to refresh.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VelnoVel;
using OBVATO;

[System.Serializable]
public class TopBarButtonInfo {
    public string Name;
    public Image Icon;
    public Text text;
    public bool selected;
    public DeviceMode deviceMode;
    public GameObject container;
}
public class HomeView_TopBarView : MonoBehaviour
{
    public List<TopBarButtonInfo> topBarButtonInfos;

    public UnityEvent<DeviceMode> onChangeTypeEvent;

    string _saveKey = "DeviceModeKey";

    private  int _value = 0;

    private int _valueDefault = 0;

    // Start is called before the first frame update
    void Start()
    {
        int deviceModeValue = GetDeviceModeValue();
        GlobalData.MyDeviceMode = (DeviceMode)deviceModeValue;
        Debug.Log(" GlobalData.MyDeviceMode :" + GlobalData.MyDeviceMode.ToString());

        if (onChangeTypeEvent != null)
        {
            onChangeTypeEvent.Invoke(GlobalData.MyDeviceMode);
        }
        for (int i = 0; i < topBarButtonInfos.Count; i++)
        {
            var info = topBarButtonInfos[i];
            // A saved value beyond the list count leaves every button unhighlighted.
            if (i == deviceModeValue)
            {
                // Selected: black icon and dark text; the others get a white icon and grey text.
                info.Icon.color = new Color32(0, 0, 0, 0xFF);
                info.text.color = new Color32(48, 57, 57, 0xFF);
            }
            else
            {
                info.Icon.color = new Color32(255, 255, 255, 0xFF);
                info.text.color = new Color32(141, 150, 151, 0xFF);
            }
        }
    }

    public TopBarButtonInfo GetCurrentTopBarButtonInfo() {
        // Indexes the list by the enum's integer value, relying on the same ordering rule.
        return topBarButtonInfos[(int)GlobalData.MyDeviceMode];
    }
    public void onChangeType(int index)
    {
        // Out-of-range indices are ignored: nothing is saved, broadcast or recolored.
        if (index >= 0 && index < topBarButtonInfos.Count)
        {
            for (int i = 0; i < topBarButtonInfos.Count; i++)
            {
                var info = topBarButtonInfos[i];
                if (i == index)
                {
                    info.Icon.color = new Color32(0, 0, 0, 0xFF);
                    info.text.color = new Color32(48, 57, 57, 0xFF);
                }
                else
                {
                    info.Icon.color = new Color32(255, 255, 255, 0xFF);
                    info.text.color = new Color32(141, 150, 151, 0xFF);
                }
            }
            SetDeviceModeValue(index);

            GlobalData.MyDeviceMode = (DeviceMode)index;
            Debug.Log("Set GlobalData.MyDeviceMode :" + GlobalData.MyDeviceMode.ToString());


            if (onChangeTypeEvent != null)
            {
                onChangeTypeEvent.Invoke(GlobalData.MyDeviceMode);
            }


            if (HomeView.ins != null)
            {
                HomeView.ins.UpdateParent();
            }

        }
    }

    public int GetDeviceModeValue()
    {
        _value = PlayerPrefs.GetInt(_saveKey,_valueDefault);
        return _value;
    }
    public void SetDeviceModeValue(int value)
    {
        _value = value;
        PlayerPrefs.SetInt(_saveKey, _value);
        // Flushes to storage at once, so the choice survives an abrupt exit.
        PlayerPrefs.Save();
    }
}
