/*
 * Runs the device screen for setups that can use infrared aiming. It has two mutually exclusive
 * button rows: Connect1Parent picks a mode, and Connect2Parent acts on the selected device item
 * (infrared view, connect, disconnect, add a second player, switch device). Start wires both rows,
 * selects the first item, auto-connects it if needed, and reveals the second item if it is already
 * connected. Each frame, Update derives which row and which Connect2 buttons are visible from
 * selectDeviceViewItem, its connection state and bSwitchDevice. The button handlers change that
 * state and leave the redrawing to Update.
 */
using AdaptUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VelnoVel;

public partial class DeviceViewInfrared : ViewBase, MenuBackInterface
{
    /// <summary>
    /// Mode-choice row. Update shows it whenever no item is selected, the selected item is not
    /// visible, or bSwitchDevice is set.
    /// </summary>
    [SerializeField] private GameObject Connect1Parent;
    [SerializeField] private List<Button> smartConnect1Buttons;


    /// <summary>
    /// Device-action row. Update shows it only while Connect1Parent is hidden.
    /// </summary>
    [SerializeField] private GameObject Connect2Parent;
    [SerializeField] private List<Button> smartConnect2Buttons;


    [SerializeField] private List<Sprite> smartArcheryBg;

    [SerializeField] private List<DeviceView_ItemShow> deviceViewItems;

    /// <summary>
    /// Start dereferences this right after deviceViewItems[0].OnSelectEvent(), and the handlers for
    /// buttons 0, 1, 2 and 4 also read it, so it must be assigned by then.
    /// </summary>
    [HideInInspector]
    public DeviceView_ItemShow selectDeviceViewItem;
    public static DeviceViewInfrared ins;

    public System.Action action_OnClickGyr;

    public System.Action action_OnClickMag;

    public HorizontalLayoutGroup horizontalLayoutGroup;

    /// <summary>
    /// Set by the disconnect-and-switch button (index 4) to force the mode row back on. It is
    /// cleared when a mode is applied or when all panel states are closed.
    /// </summary>
    bool bSwitchDevice;

    void Start()
    {
        ins = this;
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
        for (int i = 0; i < smartConnect1Buttons.Count; i++)
        {
            var tempi = i;
            smartConnect1Buttons[i].onClick.AddListener(() => { OnChangeSmartConnect1Button(tempi); });
        }

        OnChangeSmartArcheryButtonState((int)GlobalData.MyDeviceMode);

        for (int i = 0; i < smartConnect2Buttons.Count; i++)
        {
            var tempi = i;
            smartConnect2Buttons[i].onClick.AddListener(() => { OnChangeSmartConnect2Button(tempi); });
        }


        // Device info is created before the first item is selected, so the selection logic that
        // follows runs after that data exists.
        AimHandler.ins.onCreateAimDeviceInfoById();

        deviceViewItems[0].OnSelectEvent();

        // If the selected item is visible but not connected over BLE when the screen opens, a
        // connection attempt starts straight away.
        if (selectDeviceViewItem.getCurrentItemVisible() && !selectDeviceViewItem.getBLEConnectState())
        {
            selectDeviceViewItem.OnConnectedEvent();
        }
        if (deviceViewItems[1].getBLEConnectState() == true)
        {
            ShowDeviceViewItemsTwo(true);
        }
    }


    void OnDestroy()
    {
        if (ins == this) ins = null;

        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
        //cancel all connect
        BluetoothAim.ins.onCancelAllConnecting(BluetoothStatusEnum.ConnectFail);

        // Two-player aim data is cleared only when the second item is not connected, so an active
        // second player survives leaving this screen.
        if (deviceViewItems[1].getBLEConnectState() == false)
        {
            AimHandler.ins.onClear2PAimDeviceInfosNew();
        }
    }

    private void Update()
    {
        if (!BluetoothAim.ins) return;
        if (selectDeviceViewItem != null)
        {
            if (selectDeviceViewItem.getCurrentItemVisible() && !bSwitchDevice)
            {
                if (Connect1Parent.activeSelf)
                {
                    Connect1Parent.SetActive(false);
                }

                if (!Connect2Parent.activeSelf)
                {
                    Connect2Parent.SetActive(true);
                }
                // Buttons 1 and 2 are swapped according to the connection state: connected shows
                // button 2 (disconnect), not connected shows button 1 (connect). The swap runs
                // only when button 1's visibility is out of step, so it happens once per change.
                if (Connect2Parent.activeSelf)
                {
                    if (selectDeviceViewItem.getBLEConnectState())
                    {
                        if (smartConnect2Buttons[1].gameObject.activeSelf)
                        {
                            smartConnect2Buttons[1].gameObject.SetActive(false);
                            smartConnect2Buttons[2].gameObject.SetActive(true);
                        }
                    }
                    else if (!smartConnect2Buttons[1].gameObject.activeSelf)
                    {
                        smartConnect2Buttons[1].gameObject.SetActive(true);
                        smartConnect2Buttons[2].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if (!Connect1Parent.activeSelf)
                {
                    Connect1Parent.SetActive(true);
                }

                if (Connect2Parent.activeSelf)
                {
                    Connect2Parent.SetActive(false);
                }
            }

            // Button 0, which opens the infrared view, is visible exactly when the selected item
            // is an infrared device; SetActive is called only on mismatch.
            bool binfrared = selectDeviceViewItem.bInfraredDevices();
            if (smartConnect2Buttons[0].gameObject.activeSelf != binfrared)
            {
                smartConnect2Buttons[0].gameObject.SetActive(binfrared);
            }
        }
        else
        {
            if (!Connect1Parent.activeSelf)
            {
                Connect1Parent.SetActive(true);
            }

            if (Connect2Parent.activeSelf)
            {
                Connect2Parent.SetActive(false);
            }
        }

        // Button 3 (choose another device) is offered only when two-player games are enabled, the
        // device is a phone and the selected item is not infrared. It also needs the second item
        // to be hidden and not both items connected; in every other case it is hidden.
        var deviceType = DeviceTypeHelper.DetectDeviceType();
        //双人游戏 普通Item显示
        if (CommonConfig.bDisplayTwoPlayerGames && deviceType == DeviceTypeHelper.DeviceType.Phone && !selectDeviceViewItem.bInfraredDevices())
        {
            if (!deviceViewItems[1].gameObject.activeSelf
                && !(deviceViewItems[0].getBLEConnectState() && deviceViewItems[1].getBLEConnectState()))
            {
                if (!smartConnect2Buttons[3].gameObject.activeSelf)
                {
                    smartConnect2Buttons[3].gameObject.SetActive(true);
                }
            }
            else
            {
                if (smartConnect2Buttons[3].gameObject.activeSelf)
                {
                    smartConnect2Buttons[3].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            if (smartConnect2Buttons[3].gameObject.activeSelf)
            {
                smartConnect2Buttons[3].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 显示2P选项
    /// </summary>
    /// <param name="bShow"></param>
    void ShowDeviceViewItemsTwo(bool bShow)
    {
        // Showing or hiding the second item also moves the selection: showing it refreshes its
        // info, sets spacing to 40 and selects it, while hiding it sets spacing to 76 and selects
        // item 0. Nothing happens if the item is already in the requested state.
        if (bShow)
        {
            //显示+1
            if (!deviceViewItems[1].gameObject.activeSelf)
            {
                deviceViewItems[1].gameObject.SetActive(true);
                deviceViewItems[1].onShowDeviceInfo();
                horizontalLayoutGroup.spacing = 40;
                deviceViewItems[1].OnSelectEvent();
            }
        }
        else
        {
            //显示-1
            if (deviceViewItems[1].gameObject.activeSelf)
            {
                deviceViewItems[1].gameObject.SetActive(false);
                horizontalLayoutGroup.spacing = 76;
                //选中第一个
                deviceViewItems[0].OnSelectEvent();
            }
        }
    }

    public bool OnMenuBack()
    {
        ViewMgr.Instance.DestroyView<DeviceViewInfrared>();
        return true;
    }

    public void OnClick_Back()
    {
        AudioMgr.ins.PlayBtn();
        ViewMgr.Instance.DestroyView<DeviceViewInfrared>();
    }


    /// <summary>
    /// Same highlighting rule as OnChangeSmartConnect2Button: white with smartArcheryBg[1] for the
    /// matching button, grey with smartArcheryBg[0] for the rest. An unmatched index such as -1
    /// only dims the row.
    /// </summary>
    public void OnChangeSmartConnect1Button(int index)
    {
        bool inEffect = false;
        for (int i = 0; i < smartConnect1Buttons.Count; i++)
        {
            var button = smartConnect1Buttons[i];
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

                // After a mode is applied, bSwitchDevice is cleared so Update can show the
                // device-action row again when the selected item is visible.
                bSwitchDevice = false;
                AimHandler.ins.onCreateTempAimDeviceInfo();
            }
        }
    }


    /// <summary>
    /// Each case here changes device or view state, and Update then redraws the rows from that
    /// state on the next frame. A -1 index dims every button and skips the switch.
    /// </summary>
    public void OnChangeSmartConnect2Button(int index)
    {
        bool inEffect = false;
        for (int i = 0; i < smartConnect2Buttons.Count; i++)
        {
            var button = smartConnect2Buttons[i];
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
            switch (index)
            {
                case 0:
                    // The infrared view opens only if the selected item is connected and the main
                    // connection is to an infrared device or a gun. Otherwise a localized tip says
                    // which condition failed.
                    if (selectDeviceViewItem.getBLEConnectState())
                    {
                        if (BluetoothAim.ins.isMainConnectToInfraredDevice() || BluetoothAim.ins.isMainConnectToGun())
                        {
                            ViewManager2.ShowView("Home/InfraredView");
                        }
                        else
                        {
                            PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("Connect_Tip_Infrared"));
                        }
                    }
                    else
                    {
                        PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("Connect_Tip"));
                    }
                    break;
                case 1:
                    // Connecting needs some panel to be enabled. With no selected item, it falls
                    // back to the archery flow used by the mode row's index 0.
                    if (getEnabelPanelStatus())
                    {
                        if (selectDeviceViewItem)
                        {
                            selectDeviceViewItem.OnConnectedEvent();
                        }
                        else
                        {
                            BluetoothAim.ins.onCancelAllConnecting(BluetoothStatusEnum.Connect);
                            ViewMgr.Instance.ShowView<SmartArcheryView>();
                            AimHandler.ins.onCreateTempAimDeviceInfo();
                        }
                    }
                    break;
                case 2://断开
                    if (selectDeviceViewItem)
                    {
                        selectDeviceViewItem.OnDisConnectedEvent();
                    }
                    break;
                // Choosing another device is blocked while the main connection is to a gun.
                case 3://选择其他设备
                    //选择枪不可操作设备选择
                    if (BluetoothAim.ins && BluetoothAim.ins.isMainConnectToGun())
                        break;
                    //更换选择设备
                    ShowDeviceViewItemsTwo(true);
                    // The -1 calls clear the highlight on both rows without triggering any action,
                    // because no button matches.
                    OnChangeSmartConnect1Button(-1);
                    OnChangeSmartConnect2Button(-1);
                    break;
                case 4://断开
                    Debug.Log("断开 连接！");
                    if (selectDeviceViewItem)
                    {
                        selectDeviceViewItem.OnDisConnectedEvent();
                    }
                    // This flag makes Update show the mode row even though an item is still
                    // selected and visible.
                    bSwitchDevice = true;
                    OnChangeSmartConnect1Button(-1);
                    OnChangeSmartConnect2Button(-1);
                    break;
                default:
                    break;
            }
        }
    }

    public void RenderBattery(int deviceID, int value)
    {
    }


    /// <summary>
    /// Despite its name, this restyles the mode row (smartConnect1Buttons) to match index. It plays
    /// no sound and opens no view.
    /// </summary>
    public void OnChangeSmartArcheryButtonState(int index)
    {
        for (int i = 0; i < smartConnect1Buttons.Count; i++)
        {
            var button = smartConnect1Buttons[i];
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
    /// Highlight-only counterpart of OnChangeSmartConnect2Button for the action row.
    /// </summary>
    public void OnChangeSmartConnect2ButtonState(int index)
    {
        for (int i = 0; i < smartConnect2Buttons.Count; i++)
        {
            var button = smartConnect2Buttons[i];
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
        // bSwitchDevice is reset here as well, so closing all panels also ends switch mode.
        bSwitchDevice = false;
        for (int i = 0; i < deviceViewItems.Count; i++) deviceViewItems[i].setPanelStatus(false);
    }

    /// <summary>
    /// enable all panel status
    /// </summary>
    /// <returns></returns>
    public bool getEnabelPanelStatus()
    {
        // Returns true at the first item whose panel is enabled; an empty list gives false. Both
        // the mode row and action button 1 depend on this check.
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
