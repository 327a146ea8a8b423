/*
 * Bridges Android callbacks into C#: the base constructor binds the proxy to a Java callback
 * interface, and each lowercase method, called from Java by name, forwards to its public delegate
 * when one is attached.
 */
using System;
using UnityEngine;
namespace BelraLio.CMD{
public class CMDBleCallbackProxy : AndroidJavaProxy
{
    public Action OnBLEConnectedEvent;
    public Action OnBLEDisconnectedEvent;
    public Action OnBLEReadyEvent;
    public Action<byte[]> OnBLENotifyEvent;

    public CMDBleCallbackProxy() : base("com.ble.mycdmmanager.CMDBleCallback") { }

    void onBLEConnected()
    {
        OnBLEConnectedEvent?.Invoke();
    }

    void onBLEDisconnected()
    {
        OnBLEDisconnectedEvent?.Invoke();
    }

    void onBLEReady()
    {
        OnBLEReadyEvent?.Invoke();
    }

    void onBLENotify(byte[] data)
    {
        OnBLENotifyEvent?.Invoke(data);
    }
}
}
