using UnityEngine;

/// <summary>
/// Holds the second player's aim rotation, which InfraredDemo writes from the second infrared
/// spot; the player's camera reads it. It is a stored value and moves no transform itself.
/// </summary>
public class CameraToLookNew : MonoBehaviour
{
    public static CameraToLookNew ins;

    public Quaternion localRotation2P = Quaternion.identity;

    void Awake()
    {
        ins = this;
    }

    void OnDestroy()
    {
        if (ins == this) ins = null;
    }
}
