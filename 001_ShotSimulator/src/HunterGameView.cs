/*
 * Draws the in-game HUD of a hunt challenge by polling the current ChallengeGameMode in each
 * FixedUpdate, and destroys itself once the game is over. Wolf challenges show the remaining
 * animals and an HP bar. Other challenges show animals, arrows and a countdown, though solo train
 * mode hides the timer. Texts and fills are rewritten every step, except the time text, which
 * changes only when the shown second changes.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HunterGameView : MonoBehaviour
{
    ChallengeGameMode gameMode;
    WolfHuntGameMode gameMode1;
    string[] animalNames;

    [SerializeField]
    Text animalCountValue;
    [SerializeField]
    Text animalCountText;
    [SerializeField]
    Image animalCountProgress;

    [SerializeField]
    Text arrowCountValue;
    [SerializeField]
    Text arrowCountText;
    [SerializeField]
    Image arrowCountProgress;
    string str_surplus_arrow;

    [SerializeField]
    Text timeText;

    [SerializeField]
    GameObject hpUI;
    [SerializeField]
    Image hpBar;
    [SerializeField]
    Text hpText;


    void Start()
    {
        gameMode = (ChallengeGameMode)GameMgr.ins.gameMode;
        if (ChallengeGameMode.IsChallengeWolf())
        {
            gameMode1 = (WolfHuntGameMode)gameMode;

            transform.Find("CountBgArrows").gameObject.SetActive(false);
            transform.Find("TimeBG").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("HpBase").gameObject.SetActive(false);
        }

        if (GlobalData.pkMatchType == PKMatchType.None && UserSettings.ins.trainMode)
        {
            transform.Find("TimeBG").gameObject.SetActive(false);
        }
    }

    void FixedUpdate()
    {
        RenderAnimalCount();

        if (ChallengeGameMode.IsChallengeWolf())
        {
            RenderHP();
        }
        else
        {
            RenderArrowCount();
            RenderTime();
        }

        if (GameMgr.ins.gameOver)
        {
            Destroy(gameObject);
        }
    }

    void RenderAnimalCount()
    {
        if (animalNames == null)
        {
            animalNames = new string[]
            {
                TextAutoLanguage2.GetTextByKey("game_challenge_surplus_rabbit"),
                TextAutoLanguage2.GetTextByKey("game_challenge_surplus_pheasant"),
                TextAutoLanguage2.GetTextByKey("game_challenge_surplus_wolf")
            };
        }

        // animalTypeID indexes the three localized names loaded lazily above, so it must be 0, 1
        // or 2.
        string animalName = animalNames[gameMode.animalTypeID];

        animalCountValue.text = gameMode.animalCount.ToString();
        animalCountText.text = $"{animalName}: {gameMode.animalCount}/{gameMode.animalCountMax}";

        if (TextAutoLanguage2.GetLanguage() == LanguageEnum.Japan)
        {
            animalCountText.fontSize = 18;
        }

        // The float cast avoids integer division: 3 of 10 animals fills 0.3 instead of 0.
        animalCountProgress.fillAmount = (float)gameMode.animalCount / gameMode.animalCountMax;
    }

    void RenderArrowCount()
    {
        if (str_surplus_arrow == null)
        {
            str_surplus_arrow = TextAutoLanguage2.GetTextByKey("game_challenge_surplus_arrow");
        }

        arrowCountValue.text = gameMode.arrowCount.ToString();
        arrowCountText.text = $"{str_surplus_arrow }: {gameMode.arrowCount}/{gameMode.arrowCountMax}";
        arrowCountProgress.fillAmount = (float)gameMode.arrowCount / gameMode.arrowCountMax;
    }

    /// <summary>
    /// Starts at -1 so the first RenderTime always writes the text.
    /// </summary>
    int lastRenderTime = -1;
    void RenderTime()
    {
        // Rounding up keeps a partial second on screen: 59.2 shows as 60, which reads "01 : 00".
        int nowRenderSecond = Mathf.CeilToInt(gameMode.time);
        if (nowRenderSecond != lastRenderTime)
        {
            lastRenderTime = nowRenderSecond;
            timeText.text = GetTimeStr(nowRenderSecond);
        }
    }

    /// <summary>
    /// Formats whole seconds as zero-padded "MM : SS"; for example, 125 gives minute 2 and second
    /// 5, so "02 : 05". Minutes are not capped, so 6000 reads "100 : 00".
    /// </summary>
    string GetTimeStr(int second)
    {
        string str = "";

        int minute = (int)(second / 60);
        if (minute < 10) str += 0;
        str += minute;
        str += " : ";

        second %= 60;
        if (second < 10) str += 0;
        str += second;

        return str;
    }

    void RenderHP()
    {
        // Eases the bar toward the HP ratio instead of jumping. In FixedUpdate, Time.deltaTime is
        // the fixed step, so at 0.02 s each step closes 12% of the remaining gap.
        hpBar.fillAmount = Mathf.Lerp(hpBar.fillAmount, (float)gameMode1.hp / gameMode1.hpMax, Time.deltaTime * 6);
        hpText.text = $"HP {gameMode1.hp}/{gameMode1.hpMax}";
    }

    public void RenderHPImmediate()
    {
        // Any exception is ignored, so a call while gameMode1 is unset, as outside wolf mode,
        // leaves the HUD unchanged.
        try
        {
            hpBar.fillAmount = (float)gameMode1.hp / gameMode1.hpMax;
            hpText.text = $"HP {gameMode1.hp}/{gameMode1.hpMax}";
        }
        catch (Exception)
        {

        }
    }
}
