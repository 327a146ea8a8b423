/*
 * Runs the device-selection screen: a row of mode buttons above a set of device item panels. Start
 * registers the view with the menu-back controller, attaches a click listener to each button and
 * highlights the button that matches GlobalData.MyDeviceMode. A click restyles the row and opens
 * the archery or gun view, but only while at least one item panel reports itself enabled. Every
 * frame, Update hides the second item panel while the main connection is to an infrared device.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VelnoVel;
using System;

public class DeviceView : ViewBase, MenuBackInterface
{
    [SerializeField] private List<Button> smartArcheryButtons;

    [SerializeField] private List<Sprite> smartArcheryBg;

    [SerializeField] private List<DeviceView_ItemShow> deviceViewItems;

    /// <summary>
    /// Start sets this handle and OnDestroy clears it only if it still points here, so an older
    /// instance being destroyed does not wipe a newer one's handle.
    /// </summary>
    public static DeviceView ins;

    public System.Action action_OnClickGyr;

    public System.Action action_OnClickMag;

    public HorizontalLayoutGroup horizontalLayoutGroup;

    void Start()
    {
        ins = this;

        PersistenHandler.ins?.menuBackCtr.views.Add(this);

        for (int i = 0; i < smartArcheryButtons.Count; i++)
        {
            // The index is copied so that each listener captures its own value; capturing i itself
            // would make every button pass smartArcheryButtons.Count.
            var tempi = i;
            smartArcheryButtons[i].onClick.AddListener(()=> { OnChangeSmartArcheryButton(tempi); });
        }

        // This only restyles the buttons to show the stored mode; unlike a click, it plays no
        // sound and opens no view.
        OnChangeSmartArcheryButtonState((int)GlobalData.MyDeviceMode);

        AimHandler.ins.onCreateAimDeviceInfoById();
    }

    void OnDestroy()
    {
        if (ins == this) ins = null;

        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
        //cancel all connect
        BluetoothAim.ins.onCancelAllConnecting(BluetoothStatusEnum.ConnectFail);
    }

    private void Update()
    {
        // activeSelf is checked before each SetActive, so the panel and spacing change only when
        // the state flips, not every frame. While connected the spacing becomes 60, and after
        // disconnecting it returns to 40.
        if (BluetoothAim.ins && BluetoothAim.ins.isMainConnectToInfraredDevice())
        {
            if (deviceViewItems[1].gameObject.activeSelf)
            {
                deviceViewItems[1].gameObject.SetActive(false);
                horizontalLayoutGroup.spacing = 60;
            }
        }
        else if (!deviceViewItems[1].gameObject.activeSelf)
        {
            deviceViewItems[1].gameObject.SetActive(true);
            horizontalLayoutGroup.spacing = 40;
        }
    }

    public bool OnMenuBack()
    {
        ViewMgr.Instance.DestroyView<DeviceView>();
        return true;
    }

    public void OnClick_Back()
    {
        AudioMgr.ins.PlayBtn();
        ViewMgr.Instance.DestroyView<DeviceView>();
    }


    /// <summary>
    /// The button at index gets smartArcheryBg[1] and white; every other button gets
    /// smartArcheryBg[0] and grey (59,59,59). An index that matches no button, such as -1, dims
    /// them all and leaves inEffect false, so nothing else runs.
    /// </summary>
    void OnChangeSmartArcheryButton(int index)
    {
        bool inEffect = false;
        for (int i = 0; i < smartArcheryButtons.Count; i++)
        {
            var button = smartArcheryButtons[i];
            Color32 color;
            if (index == i)
            {
                color = new Color32(255, 255, 255, 255);
                inEffect = true;
                button.GetComponent<Image>().sprite = smartArcheryBg[1];
            }
            else
            {
                color = new Color32(59, 59, 59, 255);
                button.GetComponent<Image>().sprite = smartArcheryBg[0];
            }

            button.transform.Find("icon").GetComponent<Image>().color = color;
            button.transform.Find("title").GetComponent<Text>().color = color;
            button.transform.Find("arrow").GetComponent<Image>().color = color;
        }

        //有选择
        if (inEffect)
        {
            AudioMgr.ins.PlayBtn();
            if (getEnabelPanelStatus())
            {
                // Pending connection attempts are cancelled before the new view opens. Indexes
                // other than 0 and 1 open no view but still create the temporary aim device info.
                BluetoothAim.ins.onCancelAllConnecting(BluetoothStatusEnum.Connect);
                switch (index)
                {
                    case 0:
                        ViewMgr.Instance.ShowView<SmartArcheryView>();
                        break;
                    case 1:
                        Debug.Log("Gun");
                        ViewMgr.Instance.ShowView<SmartGunView>();
                        break;
                    default:
                        break;
                }
                AimHandler.ins.onCreateTempAimDeviceInfo();
            }
        }
    }

    public void RenderBattery(int deviceID, int value)
    {
    }

    public void OnChangeSmartArcheryButtonState(int index)
    {
        for (int i = 0; i < smartArcheryButtons.Count; i++)
        {
            var button = smartArcheryButtons[i];
            Color32 color;
            if (index == i)
            {
                color = new Color32(255, 255, 255, 255);
                button.GetComponent<Image>().sprite = smartArcheryBg[1];
            }
            else
            {
                color = new Color32(59, 59, 59, 255);
                button.GetComponent<Image>().sprite = smartArcheryBg[0];
            }

            button.transform.Find("icon").GetComponent<Image>().color = color;
            button.transform.Find("title").GetComponent<Text>().color = color;
            button.transform.Find("arrow").GetComponent<Image>().color = color;
        }
    }

    /// <summary>
    /// off all select status
    /// </summary>
    public void OnCloseAllPanelStatus()
    {
        for (int i = 0; i < deviceViewItems.Count; i++) deviceViewItems[i].setPanelStatus(false);
    }

    /// <summary>
    /// enable all panel status
    /// </summary>
    /// <returns></returns>
    public bool getEnabelPanelStatus()
    {
        // Returns true at the first item whose panel is enabled; an empty list gives false.
        bool enable = false;
        for (int i = 0; i < deviceViewItems.Count; i++)
        {
            if (deviceViewItems[i].getCurrentPanelEnable())
            {
                enable = true;
                break;
            }
        }

        return enable;
    }

    public void onTestClear()
    {
        AimHandler.ins.onClearAimDeviceInfosNew();
    }
}
