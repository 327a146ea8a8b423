using System;
using UnityEngine;

/// <summary>
/// Holds the aim rotation that the aim device (AimHandler) or the infrared aim (InfraredDemo)
/// gives; the game cameras copy it onto themselves. Every rotation set is also passed to
/// onParseRotation, so game modes can follow the device.
/// </summary>
public class CameraToLook : MonoBehaviour
{
    public static CameraToLook ins;

    public event Action<Quaternion> onParseRotation;

    Quaternion rotation = Quaternion.identity;

    public Quaternion localRotation
    {
        get
        {
            return rotation;
        }
        set
        {
            rotation = value;
            onParseRotation?.Invoke(value);
        }
    }

    void Awake()
    {
        ins = this;
    }

    void OnDestroy()
    {
        if (ins == this) ins = null;
    }
}
