/*
 * Runs the single-player hunt for the flying animals. The level sets how many are spawned, and the
 * arrow count and time follow from that. CreateAnimal spawns animals in turn, alternating between
 * two tree areas, and each death schedules the next spawn one second later until the level's total
 * is reached. The bow is banned in the constructor and released in Start, which either loads a
 * preset level or shows level selection.
 */
using UnityEngine;
using JCUtils;

public class YejiHuntGameMode : ChallengeGameMode
{
    private float flyPlaneHeight;

    // 树区域
    TreeAreaRecorder treeAreaRecorder;

    // 创建计数
    int createAnimalIndex;

    public bool banCreateAnimal;

    /// <summary>
    /// Total animals for the level; SetLevel resets it to level + 1.
    /// </summary>
    public int createCountMax = 2;

    public YejiHuntGameMode(GameMgr gameMgr) : base(gameMgr)
    {
        animalTypeID = 1;
        animalPrefab = animalsBaseT.Find("Yeji").gameObject;
        flyPlaneHeight = gameMgr.transform.Find("FlyPlane").localPosition.y;

        treeAreaRecorder = gameMgr.transform.GetComponentInChildren<TreeAreaRecorder>().InitAndGet();

        // The bow stays banned until Start lifts the ban.
        BanBowReady();
    }

    public override void Start()
    {
        UnbanBowReady();

        Yeji.InitPreHeights();

        // 让联机模式后续会自动填充.
        if (nextLevel != null)
        {
            // nextLevel is parsed as an integer level, and the level-selection view is skipped.
            SetLevel(int.Parse(nextLevel));
            this.AddHuntGameView();
        }
        else
        {
            this.AddSelectLevelView();
        }
    }

    // =============================
    public override void SetLevel(int level)
    {
        this.currentlevel = level;
        // Example: level 5 gives 6 animals, 6 × 3 × 2 = 36 arrows and 36 × 10 = 360 seconds.
        this.createCountMax = (level + 1);

        animalCountMax = animalCount = createCountMax;
        arrowCountMax = arrowCount = animalCountMax * 3 * 2;
        this.time = arrowCountMax * 10;

        CreateAnimal();
    }

    // =============================
    void CreateAnimal()
    {
        if (banCreateAnimal)
        {
            return;
        }

        if (createAnimalIndex >= createCountMax)
        {
            return;
        }

        // Even creation indexes use area 0 and odd ones area 1.
        int areaIndex = 0;

        // 指定区域出生
        areaIndex = createAnimalIndex % 2;

        // 指定出生点
        TreeAreaRecorder.AreaInfo info = treeAreaRecorder.getValidAreaInfo(areaIndex);
        var newPos = CalculateNewPosByTreePos(this.animalsBaseT, this.flyPlaneHeight, info);

        // 创建实体
        var animalObj = GameObject.Instantiate(animalPrefab, newPos, Quaternion.identity, animalsBaseT);

        animalObj.SetActive(true);
        var yeji = animalObj.GetComponent<Yeji>();
        yeji.onlineHandler.uid = createAnimalIndex + 1; // 编号从1开始
        yeji.treeAreaRecorder = treeAreaRecorder;
        yeji.flyPlaneHeight = flyPlaneHeight;

        float tempH = Yeji.RandomOnePreHeight(yeji);
        yeji.SetFlyHeight(tempH);

        yeji.RotateByWorldY(UnityEngine.Random.value * 360);

        // 死亡监听
        yeji.onDie += (deadYeji) =>
        {
            animalCount--;
            animalSet.Remove(deadYeji);

            // The next spawn waits one second through a DOTween sequence; CreateAnimal's own
            // limits then decide whether anything is created.
            var sequence = DG.Tweening.DOTween.Sequence();
            sequence.AppendInterval(1);
            sequence.AppendCallback(CreateAnimal);
        };
        animalSet.Add(yeji);

        //
        createAnimalIndex++;

        // Recurses so that up to maxAnimalCountAtTheSameTime animals are out at once;
        // createAnimalIndex stops it at the level total.
        if (animalSet.Count < maxAnimalCountAtTheSameTime)
        {
            CreateAnimal();
        }
    }

    // 在树区域圆外、朝向中心一侧取出生点, 再加上飞行高度.
    public static Vector3 CalculateNewPosByTreePos(Transform animalsBaseT, float flyPlaneHeight, TreeAreaRecorder.AreaInfo areaInfo)
    {
        Vector3 areaAPos = animalsBaseT.position;

        Vector3 tPos = areaInfo.transform.position;
        // The tree height is flattened so the offset stays horizontal until the fly height is
        // added.
        tPos.y = areaAPos.y;
        Vector3 tempVec = tPos - areaAPos;

        // Example: a tree centre 10 units away with radius 3 gives len 6, one unit short of the
        // circle. If the centre is within radius + 1, len is negative and the point lies on the
        // opposite side.
        float len = (tempVec.magnitude - areaInfo.radius - 1);
        Vector3 newVec = tempVec.normalized * len;
        newVec.y += flyPlaneHeight;

        return animalsBaseT.position + newVec;
    }
}
