using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD of the time-limit game: the time left, the score so far and the best score at the chosen
/// distance.
/// </summary>
public class TimeLimitGameView : MonoBehaviour
{
    public static TimeLimitGameView ins;

    public Text timeText;
    public Text scoreText;
    public Text highestScoreText;

    TimeLimitGameMode gameMode;

    void Awake()
    {
        ins = this;
    }

    void Start()
    {
        gameMode = (TimeLimitGameMode)GameMgr.ins.gameMode;
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    void Update()
    {
        timeText.text = gameMode.GetTimeStr();
        scoreText.text = gameMode.score.ToString("f" + CommonConfig.ringsPrecision);
    }

    public void RenderHighestScoreByDistance(int distance)
    {
        float highest;
        LoginMgr.myUserInfo.timeLimitGameScores.TryGetValue(distance.ToString(), out highest);
        highestScoreText.text = highest.ToString("f" + CommonConfig.ringsPrecision);
    }
}
