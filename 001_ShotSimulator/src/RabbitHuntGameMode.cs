/*
 * Runs a rabbit hunt level. SetLevel picks the hit points of each rabbit to spawn and the arrow
 * count, and CreateAnimal places the rabbits one after another at growing distances. Each death
 * frees a slot and spawns the next entry. Spawning also chains until the live count reaches
 * maxAnimalCountAtTheSameTime or the list is used up.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class RabbitHuntGameMode : ChallengeGameMode
{
    private int[] animalCreateList;
    private int animalCreateIndex;

    private float baseCreateDistance;
    private float plusCreateDistance = 2.5f;//2.5就很远，看不到
    public bool banCreateAnimal;//结束时禁止生成

    public RabbitHuntGameMode(GameMgr gameMgr) : base(gameMgr)
    {
        animalTypeID = 0;
        animalPrefab = animalsBaseT.Find("Rabbit").gameObject;

        baseCreateDistance = 8f;
        BanBowReady();
    }

    public override void Start()
    {
        UnbanBowReady();
        // A preset next level is applied directly; otherwise the player picks one first.
        if (nextLevel != null)
        {
            this.SetLevel(int.Parse(nextLevel));
            AddHuntGameView();
        }
        else
        {
            AddSelectLevelView();
        }
    }

    public override void SetLevel(int level)
    {
        currentlevel = level;
        if (level == 1)
        {
            animalCreateList = new int[] { 1, 1 };
            arrowCountMax = arrowCount = 4;
        }
        else if (level == 2)
        {
            animalCreateList = new int[] { 2, 2 };
            arrowCountMax = arrowCount = 8;
        }
        else if (level == 3)
        {
            animalCreateList = new int[] { 3, 3 };
            arrowCountMax = arrowCount = 12;
        }
        else if (level == 4)
        {
            animalCreateList = new int[] { 1, 1, 2, 2 };
            arrowCountMax = arrowCount = 12;
        }
        else if (level == 5)
        {
            animalCreateList = new int[] { 1, 1, 1, 3, 3, 3 };
            arrowCountMax = arrowCount = 24;
        }

        if (animalCreateList != null)
        {
            animalCountMax = animalCount = animalCreateList.Length;
        }
        // Allows 10 seconds per arrow, e.g. 240 seconds for level 5's 24 arrows.
        time = arrowCountMax * 10;
        CreateAnimal();
    }

    private void CreateAnimal()
    {
        if (banCreateAnimal)
        {
            return;
        }
        if (animalCreateIndex >= animalCreateList.Length)
        {
            return;
        }
        int animalHp = animalCreateList[animalCreateIndex++];

        // Each rabbit is placed 2.5 units farther than the last: 8, 10.5, 13 and so on.
        float cdis = baseCreateDistance;
        baseCreateDistance += plusCreateDistance;

        Vector3 localMoveDir = animalsBaseT.forward * cdis;
        // The spawn direction is turned up to 14 degrees to either side of forward.
        localMoveDir = Quaternion.AngleAxis(UnityEngine.Random.Range(-14f, 14f), Vector3.up) * localMoveDir;
        Vector3 pos = animalsBaseT.position + localMoveDir;
        var obj = MonoBehaviour.Instantiate(animalPrefab, pos, Quaternion.identity, animalsBaseT);
        obj.SetActive(true);

        Rabbit rabbit = obj.GetComponent<Rabbit>();

        // The index has already been incremented, so uids start at 1.
        rabbit.uid = animalCreateIndex;
        rabbit.baseDistance = cdis;
        rabbit.baseDistanceMoveRange = plusCreateDistance;

        rabbit.hp = animalHp;
        rabbit.ChangeColorByType(animalHp);

        rabbit.RotateByWorldY(UnityEngine.Random.value * 360);

        rabbit.onDie += (rb) => { animalCount--; animalSet.Remove(rb); CreateAnimal(); };
        animalSet.Add(rabbit);

        // Recursion fills the field up to the simultaneous limit, and the list-end check above
        // stops it.
        if (animalSet.Count < maxAnimalCountAtTheSameTime)
        {
            CreateAnimal();
        }

    }



}
