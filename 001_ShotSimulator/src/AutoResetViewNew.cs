using System;
using UnityEngine;

/// <summary>
/// The recentre countdown of one player in a split-screen scene, drawn over that player's half.
/// When it ends the view closes, and action_OnDestroy recentres that player's aim.
/// </summary>
public class AutoResetViewNew : MonoBehaviour
{
    [SerializeField] private RectTransform frame;
    [SerializeField] private TextAutoLanguage2 tipText;

    public Action action_OnDestroy;

    private float prepareTime;
    private int showedPrepareTime;

    void Awake()
    {
        prepareTime = UserSettings.ins.calibrationTime;
        showedPrepareTime = Mathf.CeilToInt(prepareTime);
        tipText.textFormatArgs = new object[] { showedPrepareTime };
    }

    void Update()
    {
        // Unscaled time lets the countdown run while the game is paused.
        prepareTime -= Time.unscaledDeltaTime;
        if (prepareTime <= 0f)
        {
            Destroy(gameObject);
            return;
        }
        int seconds = Mathf.CeilToInt(prepareTime);
        if (seconds != showedPrepareTime)
        {
            showedPrepareTime = seconds;
            tipText.textFormatArgs[0] = seconds;
            tipText.ApplyToText();
        }
    }

    void OnDestroy()
    {
        action_OnDestroy?.Invoke();
    }

    /// <summary>
    /// The tip's text key; the remaining seconds are its format argument {0}.
    /// </summary>
    public void setTextKey(string key)
    {
        tipText.SetTextKey(key);
    }

    public void setPosLeft()
    {
        SetHalf(0f);
    }

    public void setPosRight()
    {
        SetHalf(0.5f);
    }

    private void SetHalf(float left)
    {
        frame.anchorMin = new Vector2(left, 0f);
        frame.anchorMax = new Vector2(left + 0.5f, 1f);
        frame.offsetMin = Vector2.zero;
        frame.offsetMax = Vector2.zero;
    }
}
