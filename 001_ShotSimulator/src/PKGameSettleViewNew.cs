/*
 * Shows the two-player result panel: on enable it compares both scores from GameController,
 * toggles each player's Win and Draw markers and prints the scores. Its buttons either restart the
 * round at the same distance and clear arrows, or reload the two-player scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/**
 * 双人界面结束UI脚本。
 */
public class PKGameSettleViewNew : MonoBehaviour
{
    void OnEnable()
    {
        // Registers this panel as an open locker while shown; OnDisable removes it, so the two
        // calls stay paired.
        SimulateMouseController.ins?.AddOpenLocker(this);
        int[] state = new int[2];
        GameController controller = GameController.ins;
        // Higher score gets 1, lower -1, equal 0; scores 8 and 5 show Win1 only, hiding Win2 and
        // both Draw markers.
        if (controller.scores[0] > controller.scores[1])
        {
            state[0] = 1;
            state[1] = -1;
        }
        else if (controller.scores[0] < controller.scores[1])
        {
            state[0] = -1;
            state[1] = 1;
        }
        else
        {
            state[0] = 0;
            state[1] = 0;
        }
        for (int i = 1; i <= 2; i++)
        {
            int index = i - 1;
            transform.Find("Win" + i).gameObject.SetActive(state[index] == 1);
            transform.Find("Draw" + i).gameObject.SetActive(state[index] == 0);
            // Decimal places come from ringsPrecision; with 1, "F1" formats 9.46 as "9.5".
            string precision = "F" + CommonConfig.ringsPrecision;
            transform.Find("Score" + i + "/Text").GetComponent<Text>().text = controller.scores[index].ToString(precision);
        }
    }

    private void OnDisable()
    {
        SimulateMouseController.ins?.RemoveOpenLocker(this);
    }

    public void OnClick_Again()
    {
        gameObject.SetActive(false);
        AudioMgr.ins.PlayBtn();
        GameController.ins.InitGame();
        GameController.ins.HandleSelectDistance(GameController.ins.targetDistance);
        foreach (var ar in ArrowNew2.arrowSet)
        {
            try
            {
                Destroy(ar.gameObject);
            }
            catch (UnityException e)
            {
                Debug.Log("Delete Arrow Error\n" + e.Message);
            }
        }
    }

    public void OnClick_Back()
    {
        gameObject.SetActive(false);
        AudioMgr.ins.PlayBtn();
        SceneManager.LoadScene("GameDouble", LoadSceneMode.Single);
    }
}
