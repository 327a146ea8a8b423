/*
 * Shows a single score indicator. Awake hides every indicator, and ShowScore reveals one of them:
 * a score of 10 shows perfect, 6 or 7 shows the good image, 8 and above shows the gaeat image, and
 * anything lower shows the plain score image.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour
{
    /// <summary>
    /// 分数表现提示
    /// </summary>
    public GameObject perfect;
    public GameObject gaeat;
    public GameObject good;
    public Image goodImage;
    public Image greatImage;
    public Image scoreImage;
    public HyperspaceGame.Font font;//分数字体
   
    void Awake()
    {
        gaeat.SetActive(false);
        perfect.SetActive(false);
        good.SetActive(false);
        scoreImage.gameObject.SetActive(false);
    }

    public void ShowScore(int score, Vector2 scorepos)
    {
        if (score == 10)
        {
            
            perfect.SetActive(true);
        }
        else if (score >= 6 && score <= 7)
        {
            Debug.Log("分数7/6环");
            // font.sprites is indexed by the score itself, so it needs an entry at each score
            // value that is shown.
            goodImage.sprite = font.sprites[score];
            good.SetActive(true);

        }
        else if (score >= 8)
        {
            Debug.Log("分数9/8环");
            greatImage.sprite = font.sprites[score];
            gaeat.SetActive(true);
        }

        else
        {  
            Debug.Log("分数1-5");
            scoreImage.sprite = font.sprites[score];
            // Only this branch moves its image to scorepos; the other indicators keep their layout
            // positions.
            scoreImage.gameObject.SetActive(true);

            (scoreImage.transform as RectTransform).anchoredPosition = scorepos;
        }

        // Down destroys this whole GameObject after one second, so each Score instance shows only
        // once.
        Invoke("Down",1f);
    }
    void Down() {
        Destroy(this.gameObject);
    }


}
