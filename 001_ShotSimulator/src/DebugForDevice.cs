using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug panel for the device link: LogInfrared shows the line ShootCheck builds for each infrared
/// shot (sequence, time slots, checksum, speeds).
/// </summary>
public class DebugForDevice : MonoBehaviour
{
    public static DebugForDevice ins;

    [SerializeField] Text textInfrared;

    void Awake()
    {
        ins = this;
    }

    void OnDestroy()
    {
        if (ins == this) ins = null;
    }

    public void LogInfrared(string text)
    {
        textInfrared.text = text;
        Debug.Log(text);
    }
}
