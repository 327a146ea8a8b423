using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The board over the archery scenes: each player's last arrow speed, times the champagne
/// multiplier, and the magazine bars while the aim device is a gun.
/// </summary>
public class Billboard : MonoBehaviour
{
    public static Billboard ins;

    [NonSerialized] public bool isBulletStatus;
    public BulletManager bulletManager;
    public BulletManager bulletManagerSecond;
    public Text speedText;
    public Text speedTextSecond;

    float[] arrowSpeeds = new float[2];
    int[] arrowSpeedScales = new int[] { 1, 1 };

    void Awake()
    {
        ins = this;
        isBulletStatus = BluetoothAim.ins && BluetoothAim.ins.isMainConnectToGun();
        bulletManager.gameObject.SetActive(isBulletStatus);
        if (bulletManagerSecond)
        {
            bulletManagerSecond.gameObject.SetActive(isBulletStatus);
        }
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    string SpeedText(int playerIndex)
    {
        return (arrowSpeeds[playerIndex] * arrowSpeedScales[playerIndex]).ToString("f" + CommonConfig.arrowSpeedPrecision);
    }

    public void SetArrowSpeed(float speed)
    {
        arrowSpeeds[0] = speed;
    }

    public void SetArrowSpeedScale(int scale)
    {
        arrowSpeedScales[0] = scale;
    }

    public void ShowSpeed()
    {
        speedText.text = SpeedText(0);
    }

    /// <summary>The text shown, as sent to the online opponent.</summary>
    public string GetShootSpeedText()
    {
        return speedText.text;
    }

    /// <summary>The online opponent's shot, shown as it was sent.</summary>
    public void SetShootSpeedText(string text)
    {
        speedText.text = text;
    }

    public void Second_SetArrowSpeed(float speed)
    {
        arrowSpeeds[1] = speed;
    }

    public void Second_SetArrowSpeedScale(int scale)
    {
        arrowSpeedScales[1] = scale;
    }

    public void Second_ShowSpeed()
    {
        speedTextSecond.text = SpeedText(1);
    }
}
