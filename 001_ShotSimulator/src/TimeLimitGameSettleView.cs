using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The end of the time-limit game: the stars and the score that the mode's Settle gives (which
/// saves a beaten best score), and the best score at this distance. Again replays the distance
/// without its picker; home shows the play record first.
/// </summary>
public class TimeLimitGameSettleView : MonoBehaviour
{
    void Start()
    {
        object[] res = GameMgr.ins.gameMode.Settle();
        string precision = "f" + CommonConfig.ringsPrecision;
        transform.Find("StarNumber").GetComponent<Text>().text = res[0].ToString();
        transform.Find("Score").GetComponent<Text>().text = ((float)res[1]).ToString(precision);
        float highest;
        LoginMgr.myUserInfo.timeLimitGameScores.TryGetValue(TimeLimitGameMode.distance.ToString(), out highest);
        transform.Find("HighestScore").GetComponent<Text>().text = highest.ToString(precision);

        SimulateMouseController.ins?.AddOpenLocker("NotGame");

        GameOverInterface.OnGameOver(GameMgr.gameType);
    }

    public void TryAgain()
    {
        AudioMgr.ins.PlayBtn();
        // The next mode built counts up to this, so it takes the last distance.
        TimeLimitGameMode.insCountWillTryAgain = TimeLimitGameMode.insCount + 1;
        SceneManager.LoadScene("Game");
    }

    public void BackHome()
    {
        AudioMgr.ins.PlayBtn();
        GameMgr.ins.userGameAnalyse.showResultView(() =>
        {
            SceneManager.LoadScene("Home");
        });
    }
}
