/*
 * Runs one rabbit target. A local rabbit wanders on a NavMeshAgent under a timer-driven auto
 * strategy. It takes arrow damage by body part and then flees or dies. A mirror rabbit only
 * follows received sync data. Each local Update publishes outputSyncData during online PK, checks
 * arrival, picks the animation from the dead, moving or idle state, advances the phase timers, and
 * runs the auto strategy. A hit pauses that strategy until five seconds after the last hurt lock
 * is released.
 */
using System.Collections.Generic;
using UnityEngine;

public class Rabbit : TargetAnimal
{
    // 生命值
    [System.NonSerialized]
    public int hp = 1;

    private AnimationPlayer ap;
    private UnityEngine.AI.NavMeshAgent agent;

    /// <summary>
    /// Static registry shared by every instance; a rabbit is in it from Awake until OnDestroy, so a
    /// dead rabbit whose destruction is deferred is still listed.
    /// </summary>
    public static HashSet<Rabbit> rabbitSet = new HashSet<Rabbit>();

    // 颜色类型
    [SerializeField]
    private Material[] materials;
    /// <summary>
    /// Starts at -1, so a mirror applies the first synced color type unless that type is also -1.
    /// </summary>
    [System.NonSerialized]
    public int colorType = -1;

    [System.NonSerialized]
    public int uid;
    [System.NonSerialized]
    public bool isMirror;
    public RabbitSyncData outputSyncData;
    /// <summary>
    /// Setting this copies the id, rotation and position fields into uid, syncRotation and
    /// syncPosition; the mirror pose is driven from those copies, while color, animation and injury
    /// are read from the stored object each frame.
    /// </summary>
    public RabbitSyncData inputSyncData 
    {
        get 
        {
            return _inputSyncData;
        }
        set 
        {
            _inputSyncData = value;

            uid = value.id;

            syncRotation.x = value.rx;
            syncRotation.y = value.ry;
            syncRotation.z = value.rz;
            syncRotation.w = value.rw;

            syncPosition.x = value.px;
            syncPosition.y = value.py;
            syncPosition.z = value.pz;
        }
    }
    RabbitSyncData _inputSyncData;
    Quaternion syncRotation;
    Vector3 syncPosition;
    /// <summary>
    /// Stays false until the first synced pose arrives, so that pose is snapped to instead of
    /// lerped toward from the spawn point.
    /// </summary>
    bool hasUpdateBySyncData;

    [System.NonSerialized]
    public bool isInvalid;

    [System.NonSerialized]
    public string onHitData;

    [System.NonSerialized]
    public bool onDoNextShootWillDestroy;

    /// <summary>
    /// Incremented on every hurt and on death; mirrors compare it with the synced value and play
    /// the injury sound whenever it changes.
    /// </summary>
    [System.NonSerialized]
    public int injuredID;

    /// <summary>
    /// Counting lock: each hurt locks once and a delayed call unlocks once, so overlapping hurts
    /// resume the strategy only after the last one times out.
    /// </summary>
    VelnoVel.CountLock hurtFlag = new VelnoVel.CountLock();
    bool dead;

    bool autoStrategy = true;    // 开启自动策略
    [System.NonSerialized]
    public float baseDistance = 10;   // 基本移动距离
    [System.NonSerialized]
    public float baseDistanceMoveRange = 3;
    bool _moving;
    /// <summary>
    /// A true-to-false change resets movingTime and a false-to-true change resets stayingTime, so
    /// each timer measures only the current phase; a rabbit that stood 11 s and starts moving has
    /// stayingTime back at 0.
    /// </summary>
    bool moving { 
        get { return _moving;} 
        set
        {
            if(_moving && !value)
            {
                movingTime = 0;
            }
            if(!_moving && value)
            {
                stayingTime = 0;
            }
            _moving = value;
        } 
    }
    float movingTime;   // 运动的时间
    float stayingTime;  // 静止的时间    
    float willStayTime; // 静止一段时间后，威力不从，兔子了
    float willMoveTime; // 运动一段时间后，有可能感觉无聊就停止了
    bool autoMoving;    // 自动策略中是否在移动
    float autoMovingTime = 0;    // 自动策略中是否在移动的时间

    public System.Action<Rabbit> onDie;

    [System.NonSerialized]
    public int curAnimIndex = -1;

    int[] idleIndexes = new int[]{0, 4, 5, 6};

    public void ChangeColorByType(int type)
    {
        colorType = type;
        // Types start at 1, so type 1 uses materials[0]; a type of 0 or above the array length is
        // out of range.
        GetComponentInChildren<SkinnedMeshRenderer>().material = materials[type - 1];
    }

    void Awake()
    {
        rabbitSet.Add(this);
        ap = GetComponent<AnimationPlayer>();
        agent = GetComponent<UnityEngine.AI.NavMeshAgent>();

        // Mirrors are placed from sync data, so they drop the NavMeshAgent.
        if(isMirror){
            Destroy(agent);
        }

        if(GameMgr.ins)
        {
            // Activates the game manager's StoneObstacle child whenever a rabbit wakes and the
            // manager exists.
            var stoneObstacle = GameMgr.ins.transform.Find("StoneObstacle").gameObject;
            if(!stoneObstacle.activeSelf)
            {
                stoneObstacle.SetActive(true);
            }
        }
    }
    
    void Start()
    {
        // Playback speed falls between 0.8 and 1.0 so rabbits do not animate in lockstep.
        ap.speed = Random.value * 0.2f + 0.8f;
        playAniForIdle();
        InitAutoStrategy();
    }
    void OnDestroy()
    {
        rabbitSet.Remove(this);
    }
    void Update()
    {
        if(isMirror)
        {
            if(inputSyncData == null)
            {
                return;
            }

            if(!hasUpdateBySyncData)
            {
                transform.position = syncPosition;
                transform.rotation = syncRotation;
                hasUpdateBySyncData = true;
            }
            else
            {
                // With factor deltaTime*15, at 60 fps each frame closes a quarter of the remaining
                // gap.
                transform.position = Vector3.Lerp (transform.position, syncPosition, Time.deltaTime * 15);
                transform.rotation = Quaternion.Lerp (transform.rotation, syncRotation, Time.deltaTime * 15);
            }



            if (colorType != inputSyncData.ct) {
                ChangeColorByType (inputSyncData.ct);
            }

            // Only changes are replayed; an idle index is played directly, so the mirror shows the
            // same idle variant as the source rather than a random one.
            if(inputSyncData.ai != curAnimIndex)
            {
                curAnimIndex = inputSyncData.ai;

                if(IsAniForIdle())
                {
                    ap.play(curAnimIndex, WrapMode.Loop);
                }else if(isAniJump())
                {
                    playAniJump();
                }else if(isAniDie())
                {
                    playAniDie();
                }
            }
            
            if(inputSyncData.ii != injuredID)
            {
                injuredID = inputSyncData.ii;
                AudioMgr.ins.PlayAnimalEffect("rabbit_injured", AudioMgr.GetAudioSource(gameObject));
            }

            return;
        }

        
        // The sync object is created once and refilled every frame while in online PK.
        if(GlobalData.pkMatchType == PKMatchType.OnlinePK)
        {
            if(outputSyncData == null)
            {
                outputSyncData = new RabbitSyncData();
            }

            outputSyncData.SetData(this);
        }

        // Reaching the target clears moving, which switches UpdateAction to idle and restarts
        // stayingTime.
        if(HasCloseToDestination())
        {
            OnReachDestination();
        }
        else{
            OnMovingToDestination();
        }
        
        UpdateAction();
        UpdateActionTime();
        UpdateAutoStrategy();
    }

    // 箭击中
    public override void OnHit(Arrow arrow, Vector3 hitPoint, string partName)   // partName 为击中的部位
    {
        // Sinks the arrow head 0.1 units past the hit point along the arrow's direction.
        arrow.Head().position = hitPoint + arrow.transform.forward * 0.1f;
        arrow.Hit();


        // A mirror records "uid,partName" in onHitData and applies no damage itself.
        if(isMirror){
            onHitData = uid.ToString() + "," + partName;
        }else{
            OnHitLogic(arrow, partName);
        }

        
    }
    public void OnHitLogic(Arrow arrow, string partName)
    {
        // Damage by part: leg or ear 1, body 2, head 3, anything else 0. With hp at 1, any
        // damaging hit kills; an unrecognised part still raises the hurt event with 0 and calls
        // Hurt.
        int injuredLV = 0;
        if(partName == "Leg" || partName == "Ear")
        {
            injuredLV = 1;
        }else if(partName == "Body"){
            injuredLV = 2;
        }else if(partName == "Head"){
            injuredLV = 3; // 穿透就是死亡；
        }

        hp -= injuredLV;

        GameEventCenter.ins.onTargetAnimalHurt?.Invoke(this, injuredLV);
        
        if(hp <= 0)
        {
            Die(arrow);
        }else{
            Hurt();
        }
    }

    void Die(Arrow arrow)
    {
        if(dead)
        {
            return;
        }
        // Destruction waits for the arrow's next shot, leaving the body visible until then;
        // without an arrow only onDoNextShootWillDestroy is set.
        if(arrow != null) {
            arrow.onDoNextShoot += ()=>{
                GameObject.Destroy(gameObject);
            };
        }else{
            // 因为同样的兔子，一个自己操作，一个是同步数据；所以可能同步数据的时候不存在箭；
            onDoNextShootWillDestroy = true;
        }
        dead = true;

        // 死了就会在 Uppdate 中调用 playAniDie
        agent.enabled = false;

        // Without this pause UpdateAutoStrategy could still order a RandomMove for the dead
        // rabbit.
        PuaseAutoStrategy();

        if(onDie != null)
        {
            onDie(this);
        }
        AudioMgr.ins.PlayAnimalEffect("rabbit_injured", AudioMgr.GetAudioSource(gameObject));
        injuredID++;
    }
    void Hurt()
    {
        // Flees 5 units straight away from the hunter, then takes a hurt lock and pauses the
        // strategy.
        RunAwayFromHunter();
        addHurtFlag();

        PuaseAutoStrategy();
        AudioMgr.ins.PlayAnimalEffect("rabbit_injured", AudioMgr.GetAudioSource(gameObject));

        injuredID++;
    }

    // 极短的时间内击中多个怪只，可以防止第一个怪只恢复运动，导致后面的兔子无法击中
    void addHurtFlag()
    {
        hurtFlag.Lock();
        // Each lock schedules exactly one unlock 5 s later; hits at 0 s and 2 s resume the
        // strategy at 7 s.
        Invoke("clearOneHurtFlag", 5f);
    }
    void clearOneHurtFlag()
    {
        hurtFlag.Unlock();
        if(hurtFlag.IsReleased())
        {
            onHurtFlagTimeout();
        }
    }
    void onHurtFlagTimeout()
    {
        // A rabbit that died while locked never resumes wandering.
        if(dead)
        {
            return;
        }
        ResumeAutoStrategy();
    }
    public override int GetOnlineID ()
    {
        return uid;
    }



    void SetDestination(Vector3 pos)
    {
        moving = true;
        agent.destination = pos;
    }

    // 还位置到达目标
    void OnMovingToDestination()
    {
        if(!moving)
        {
            return;
        }
    }

    // 到达目标位置
    void OnReachDestination()
    {
        if(!moving)
        {
            return;
        }

        moving = false;
    }

    // 接近目标位置
    bool HasCloseToDestination()
    {
        if(!moving)
        {
            return true;
        }

        // Counts as arrived once the agent's next position is within 0.15 units of the
        // destination.
        if(Vector3.Distance(agent.nextPosition, agent.destination) < 0.15f)
        {
            return true;
        }

        // After a 0.1 s grace for the agent to accelerate, near-zero velocity also counts as
        // arrival, so a rabbit blocked by a collision stops.
        if(movingTime > 0.1f)
        {
            if(agent.velocity.magnitude < 0.05f)
            {
                // 碰撞停止了      
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Priority is dead, then moving, then idle; each branch replays only when the current index is
    /// outside the wanted group, so an idle variant is not re-picked every frame.
    /// </summary>
    void UpdateAction()
    {
        if(dead)
        {
            if(!isAniDie())
            {
                playAniDie();
            }
        }else if(moving)
        {
            if(!isAniJump())
            {
                playAniJump();
            }
        }else
        {
            // 待机3个
            if(!IsAniForIdle())
            {
                playAniForIdle();
            }
        }
    }

    // 更新所有时间
    void UpdateActionTime()
    {
        if(moving)
        {
            movingTime += Time.deltaTime;
        }else{
            stayingTime += Time.deltaTime;
        }
    }

    // 自己的自动策略； 控制兔子时停时动，让兔子好像活的一样
    void UpdateAutoStrategy()
    {
        if(!autoStrategy)
        {
            return;
        }

        // After standing longer than willStayTime it makes a random move and gets a 10 to 12 s
        // threshold; the first threshold, from InitAutoStrategy, is 3 to 7 s.
        if(stayingTime > willStayTime)
        {
            this.autoMoving = true;
            RandomMove();
            RandomWillStayTime();
        }

        // 时间够了，停下
        if(this.autoMoving)
        {
            // The auto move ends on arrival, not after a set time; Stay does nothing then because
            // moving is already false.
            if(!moving)
            {
                this.Stay();
                RandomWillMoveTime();
                this.autoMoving = false;  
                this.autoMovingTime = 0;     
            }else{
                this.autoMovingTime += Time.deltaTime;
            }
        }
    }

    // auto
    void InitAutoStrategy()
    {
        autoStrategy = true;
        willStayTime = 3 + Random.value * 4;
        RandomWillMoveTime();
    }
    void PuaseAutoStrategy()
    {
        autoStrategy = false;
    }
    void ResumeAutoStrategy()
    {
        autoStrategy = true;
        RandomWillStayTime();
        RandomWillMoveTime();
        this.autoMoving = false;    
        this.autoMovingTime = 0;    
    }
    void RandomWillStayTime()
    {
        willStayTime = Random.value * 2 + 10;
    }
    void RandomWillMoveTime()
    {
        willMoveTime = Random.value * 2 + 3;
    }

    void RunAwayFromHunter()
    {
        Vector3 dir = GetPointerHunterToMe();
        SetDestination(transform.position + dir.normalized * 5);
    }

    // 随机移动场景中的一个位置
    void RandomMove()
    {
        // The target lies ahead of animalsBaseT at 10 to 13 units with default distances, turned
        // up to 14 degrees either way around the vertical axis.
        var dir = animalsBaseT.forward;
        var forwordPos = dir.normalized * (baseDistance + Random.value * baseDistanceMoveRange);

        // 左右偏移
        forwordPos = Quaternion.AngleAxis(Random.Range(-14f, 14), Vector3.up) * forwordPos; 
        
        var pos = animalsBaseT.position + forwordPos;
        SetDestination(pos);
    }

    // 停止移动
    void Stay()
    {
        if(moving)
        {
            // Stops the agent by retargeting it to its own next position, then clears moving
            // through OnReachDestination.
            agent.destination = agent.nextPosition;
            OnReachDestination();
        }
    }
    void playAniEat()
    {
        // Index 0 counts both as eat and as an idle variant; die is 2 and plays once, and jump is
        // 7.
        ap.play(curAnimIndex = 0, WrapMode.Loop);
    }
    bool isAniEat()
    {
        return curAnimIndex == 0;
    }
    void playAniDie()
    {
        ap.play(curAnimIndex = 2, WrapMode.Once);
    }
    bool isAniDie()
    {
        return curAnimIndex == 2;
    }
    void playAniJump()
    {
        ap.play(curAnimIndex = 7, WrapMode.Loop);
    }
    bool isAniJump()
    {
        return curAnimIndex == 7;
    }
    bool IsAniForIdle()
    {
        return curAnimIndex == 0 || curAnimIndex == 4 || curAnimIndex == 5 || curAnimIndex == 6;
    }
    void playAniForIdle()
    {
        // Random.Range with int bounds excludes the maximum, so each of the four idle indices is
        // equally likely.
        curAnimIndex = idleIndexes[UnityEngine.Random.Range(0, idleIndexes.Length)];
        ap.play(curAnimIndex, WrapMode.Loop);
    }
}
