/*
 * Keeps one persistent instance that, every five seconds, asks the aim device for a battery
 * reading and tells the home view to redraw its second battery display. Other scripts push
 * readings in through RenderBattery, which stores them and forwards them to the home view when one
 * exists. Start keeps the first instance and destroys any later copy.
 */
using UnityEngine;
using UnityEngine.UI;
using JCInfraredEGG;
using JCInfraredWK;
using o0InfraredLocate;
using System;
using VelnoVel;
using EGGBowAPI;

public class DeviceBatteryView : MonoBehaviour
{
    public static DeviceBatteryView ins;
    public Text labelTemperature;
    public int batteryValue;
    public int batteryDeviceID;
    private float countingTime1 = 0.0f;
    private float countingTime2 = 1.0f;

    // Start is called before the first frame update
    void Start()
    {
        // A later copy, for example one from a reloaded scene that holds this object, destroys
        // itself so the static reference keeps pointing at the surviving instance.
        if (ins)
        {
            Destroy(this.gameObject);
            return;
        }
        ins = this;
        DontDestroyOnLoad(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        // 定时请求一次电池，5秒一次
        if (countingTime1 < 5.0f)
        {
            countingTime1 += Time.deltaTime;
        }
        else
        {
            // Resetting to zero instead of subtracting 5 drops any overshoot, so requests come
            // about every 5 seconds plus one frame.
            countingTime1 = 0.0f;
            RequestBatteryForBow();
            RequestBatteryForBow2();
        }
        if (countingTime2 < 1.0f)
        {
            countingTime2 += Time.deltaTime;
        }
        else
        {
            countingTime2 = 0.0f;
        }
    }

    private void RequestBatteryForBow()
    {

        // Any exception, such as one from a null BluetoothAim.ins, is swallowed so the timer in
        // Update keeps running.
        try
        {
            // Asks only when data has been seen and the last data time is more than 5000 ms old;
            // fresh data makes a request unneeded.
            if (BluetoothAim.ins.hasData && TimeUtils.GetTimestamp() - BluetoothAim.ins.hasDataTime > 5000)
            {
                BluetoothAim.ins.RequestBattery();
            }
        }catch(System.Exception)
        {
            return;
        }
    }

    private void RequestBatteryForArrow()
    {
    }

    private void RequestBatteryForBow2()
    {
        if (BluetoothAim.ins == null || HomeView.ins == null)
        {
            return;
        }
        HomeView.ins.RenderBattery2();
    }

    /// <summary>构造展示，供其他脚本用</summary>
    public void RenderBattery(int deviceID, int value)
    {
        this.batteryDeviceID = deviceID;
        this.batteryValue = value;
        if (HomeView.ins)
        {
            HomeView.ins.RenderBattery(batteryDeviceID, batteryValue);
        }
    }
}
