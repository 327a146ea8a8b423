using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD of the split-screen archery game: the shared clock, each player's score and each aim
/// device's battery.
/// </summary>
public class DoublePKGameView : MonoBehaviour
{
    public Text timeText;
    public Text score1PText;
    public Text score2PText;
    public Image battery1PBar;
    public Image battery2PBar;

    public void setTime(string time)
    {
        timeText.text = time;
    }

    public void setScore1P(float score)
    {
        score1PText.text = score.ToString("F" + CommonConfig.ringsPrecision);
    }

    public void setScore2P(float score)
    {
        score2PText.text = score.ToString("F" + CommonConfig.ringsPrecision);
    }

    /// <summary>Battery in percent.</summary>
    public void setBattery1P(int battery)
    {
        battery1PBar.fillAmount = battery / 100f;
    }

    public void setBattery2P(int battery)
    {
        battery2PBar.fillAmount = battery / 100f;
    }
}
