/*
 * Shows the remaining paid play time every frame and pauses the game when it runs out. Update lets
 * key 7 or 8 add time, advances the shared countdown in StandaloneAPI and renders it. At zero it
 * shows the pay mask, pauses once and gives a 10-second window. If time is added the mask hides
 * and the game resumes; otherwise it forces a return to Home. Start reads the localized format
 * strings once and restarts the countdown clock, so time spent before this object existed is not
 * charged.
 */
using VelnoVel;
using UnityEngine;
using UnityEngine.UI;

public class GameTimeCounterSA : MonoBehaviour
{
    [SerializeField]
    Text playTimeText;

    [SerializeField]
    GameObject payMask;

    [SerializeField]
    Text payTimeCountDownText;

    /// <summary>
    /// The pay window, 10 seconds in milliseconds, measured from the moment of pausing.
    /// </summary>
    const long PayTimeCountDown = (10 * 1000);

    bool _paused = false;

    long _pauseTimePoint;

    string coinContinueGameUnit;

    string remainingTimeUnit;

    string minutesUnit;

    string secondsUnit;

    void Start()
    {
        coinContinueGameUnit = TextAutoLanguage2.GetTextByKey("CoinContinueGame");
        remainingTimeUnit = TextAutoLanguage2.GetTextByKey("RemainingTime");
        minutesUnit = TextAutoLanguage2.GetTextByKey("Minutes");
        secondsUnit = TextAutoLanguage2.GetTextByKey("Seconds");

        StandaloneAPI.StartGameTimeCountDown();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Alpha8))
        {
            StandaloneAPI.InsertCoinForAddTime();
        }
        StandaloneAPI.DoGameTimeCountDown();

        playTimeText.text = string.Format(remainingTimeUnit, GetTimeStr());


        if (StandaloneAPI.GetGameTimeCountDown() > 0L)
        {
            if (_paused)
            {
                payMask.SetActive(false);
                StandaloneAPI.ResumeGame();
                _paused = false;
            }
        }
        else
        {
            if (!_paused)
            { // pause 之前刚刚恢复。第一次
                payMask.SetActive(true);
                StandaloneAPI.PauseGame();
                _paused = true;
                _pauseTimePoint = TimeUtils.GetTimestamp();
            }
            // Example: 3500 ms after pausing this is 6500, which integer division shows as 6.
            long payTimeCountDown = PayTimeCountDown - (TimeUtils.GetTimestamp() - _pauseTimePoint);
            if (payTimeCountDown <= 0L)
            {
                payTimeCountDown = 0L;
            }
            payTimeCountDownText.text = string.Format(coinContinueGameUnit, payTimeCountDown / 1000);

            // ForceBackHome fires once the clamped value reaches exactly 0.
            if (payTimeCountDown == 0)
            {
                StandaloneAPI.ForceBackHome();
            }
        }
    }

    string GetTimeStr()
    {
        long gameTimeCountDown = StandaloneAPI.GetGameTimeCountDown() / 1000;
        long minutes = gameTimeCountDown / 60;
        gameTimeCountDown %= 60;
        string str = gameTimeCountDown.ToString() + secondsUnit;
        if (minutes > 0)
        {
            str = minutes.ToString() + minutesUnit + str;
        }
        return str;
    }

}
