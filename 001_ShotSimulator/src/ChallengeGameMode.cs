/*
 * Base for hunting challenges in which the player has limited arrows, a count of animals and a
 * countdown timer. The round ends in a check made when the next shot is requested, with no animals
 * or no arrows left, or when the timer reaches zero. Either way it stops the game and opens the
 * settle view. Subclasses set up each level through SetLevel.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ChallengeGameMode : GameMode
{
    public int animalTypeID=0;
    protected GameObject animalPrefab;
    protected Transform hunterT;
    protected Transform animalsBaseT;
    public int animalCount;
    public int animalCountMax;
    public int arrowCount;
    public int arrowCountMax;
    protected HashSet<TargetAnimal> animalSet = new HashSet<TargetAnimal>();
    /// <summary>
    /// Defaults for subclasses: at most 2 animals at once and a 60-second round.
    /// </summary>
    protected int maxAnimalCountAtTheSameTime = 2;
    public float time = 60;
    public int currentlevel = 0;
    public abstract void SetLevel(int level);

    public static string enterNextLevel;
    public string nextLevel;
    public ChallengeGameMode(GameMgr gameMgr) : base(gameMgr) {
        animalsBaseT = GameObject.Find("Animals").transform;
        hunterT = gameMgr.GetComponentInChildren<ArmBow>().transform;

        // Each arrow shot out costs one arrow unless banOnBowArrowShootOut is set; the count never
        // goes below zero.
        GameEventCenter.ins.onBowArrowShootOut += delegate (ArmBow armBow, Arrow arrow) {
            if (this.banOnBowArrowShootOut) return;
            if (arrowCount > 0) {
                arrowCount--;
            }
        };
        // The static value hands a level to the next mode that is built, and is cleared so only
        // that one mode reads it.
        if(enterNextLevel!=null)
        {
            nextLevel = enterNextLevel;
            enterNextLevel = null;
        }

    }

    public bool banOnBowArrowShootOut;
    public override bool DoNextShoot()
    {
        if (GameMgr.ins.gameOver) return false;
        if (animalCount == 0 || arrowCount == 0)
        {
            AnnounceGameOver();
            return false;
        }
        return true;
    }

    public override object[] Settle()
    {
        // The result text is a win when no animals remain and a loss otherwise.
        int act = animalCount == 0 ? 0 : 1;
        return new object[] { act == 0 ? "胜利" : "失败" };
    }

    public override void Update()
    {
        if (gameMgr.gameOver || pauseTimeCounting) return;
        if (time > 0)
        {
            // Time runs only in a PK match or when train mode is off; otherwise the clock stays
            // put.
            if (GlobalData.pkMatchType != PKMatchType.None || UserSettings.ins.trainMode == false) time -= Time.deltaTime;
        }
        else
        {
            // Clamps a negative remainder to 0 before ending the round.
            time = 0;
            AnnounceGameOver();
        }
    }

    protected void AddSelectLevelView()
    {
        gameMgr.transform.Find("HuntGameSelectLevelView").gameObject.SetActive(true);
    }
    public void AddHuntGameView()
    {
        gameMgr.transform.Find("HunterGameView").gameObject.SetActive(true);
    }
    protected void AnnounceGameOver()
    {
        gameMgr.StopGame();
        gameMgr.transform.Find("HunterGameSettleView").gameObject.SetActive(true);
    }

    /// <summary>
    /// Game types 5, 8 and 12 count as wolf challenges.
    /// </summary>
    public static bool IsChallengeWolf() {
        return GameMgr.gameType == 5 || GameMgr.gameType == 8 || GameMgr.gameType == 12;
    }

}
