/*
 * Runs a wolf target that arrow hits can wound or kill. On a non-mirror wolf, each frame first
 * checks whether the wolf has arrived, then picks the next behaviour, then turns the state flags
 * into animations and picks the base or outline material by camera distance. While not locked on,
 * the wolf walks a zig-zag path toward animalsBaseT with pauses in between. Once locked on, it
 * repeats a cycle: run to the hunter, pounce, then run around. Each destination is reserved in
 * WolfActGrid's area matrix. The nested OnlineHandler either packs the wolf into WolfSyncData for
 * an online PK match or, on a mirror copy, replays received data instead of running the AI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using Newtonsoft.Json;

public class Wolf : TargetAnimal
{

    AnimationPlayer ap;

    NavMeshAgent agent;

    [SerializeField]
    Material[] materials;
    [SerializeField]
    Material[] outlineMaterials;
    Material baseMaterial;
    Material outlineMaterial;
    SkinnedMeshRenderer skinnedMeshRenderer;

    [NonSerialized]
    public int hp = 1;

    [NonSerialized]
    public int colorType = -1;

    bool hasOutLine;

    /// <summary>
    /// Each read advances a shared counter and returns it, cycling 1, 2, … 50, then back to 1.
    /// </summary>
    static int _avoidancePriority = 0;
    static int avoidancePriority {
        get {
            if (_avoidancePriority<50){
                _avoidancePriority++;
            } else {
                _avoidancePriority = 1;
            }
            return _avoidancePriority;
        }
    }

    /// <summary>
    /// Starts at 0 and is only ever set to 2, once an unlocked wolf has been seen moving. While it
    /// is 0 or 1, an idle wolf walks the next zig-zag leg instead of staying.
    /// </summary>
    int lastAutoType = 0;
    /// <summary>
    /// When true, pounce A holds a 2-second crouch before jumping. Hurt clears it so the next
    /// pounce skips the crouch, and each pounce sets it back to true.
    /// </summary>
    bool needAmbush = true;
    /// <summary>
    /// How long, in seconds, the wolf stays before its next zig-zag leg; RandomWillStayTime keeps
    /// it between 2 and 6.
    /// </summary>
    float willStayTime;

    /// <summary>
    /// The next four fields drive the locked-on cycle in UpdateAutoStrategy: whether an attack is
    /// due, whether the wolf has run around since its last approach, how many run-arounds are left
    /// and whether the first run to the hunter is done.
    /// </summary>
    bool willAttack = false;
    bool hasRunAround = false;

    int needRunAroundCount;
    bool hasRunToHunter = false;

    /// <summary>
    /// Queued zig-zag waypoints. canCreateZPath turns false once a path is built, so an empty queue
    /// then means the path is used up; ResetZPathRecord allows a new path.
    /// </summary>
    Queue<Vector3> zPathPoints = new Queue<Vector3>();
    bool canCreateZPath = true;

    /// <summary>
    /// Chooses the attack branch in Attack; RunToAttackHunter sets it to "A".
    /// </summary>
    string canAttackID;

    /// <summary>
    /// When true, the next SetDestination reserves nothing and releases the wolf's current
    /// reservation. It is set just before the first run-around after an attack, which heads for
    /// WolfActGrid's run-back point.
    /// </summary>
    bool useRunbackPoint = false;

    /// <summary>
    /// Action flags that UpdateAction turns into animations. lockingTarget sits outside
    /// ResetActionState, so resetting an action keeps the lock.
    /// </summary>
    [Serializable]
    public class State
    {
        public bool staying;
        public bool moving;
        public bool moveSlowly;
        public bool moveQuickly;
        public bool attacking;
        public bool ambushRotating;
        public bool ambushing;
        public bool attackA;
        public bool attackB;
        public bool dead;

        public float stayingTime;
        public float movingTime;

        public bool lockingTarget;

        /// <summary>
        /// Clears every action flag, dead included, and both timers. Die therefore sets dead only
        /// after calling this.
        /// </summary>
        public void ResetActionState()
        {
            staying = false;
            moving = false;
            moveSlowly = false;
            moveQuickly = false;
            attacking = false;
            ambushRotating = false;
            ambushing = false;
            attackA = false;
            attackB = false;
            dead = false;

            stayingTime = 0;
            movingTime = 0;
        }
    }

    [SerializeField]
    public State state;

    [NonSerialized]
    public int curAnimIndex = -1;

    /// <summary>
    /// onDie fires once, from Die. onAttack receives the damage dealt: 2 for attack A, 3 for attack
    /// B.
    /// </summary>
    public Action<Wolf> onDie;
    public Action<Wolf, int> onAttack;

    //在线房间功能
    public OnlineHandler onlineHandler = new OnlineHandler();

    /// <summary>
    /// Holds every wolf from Awake until OnDestroy.
    /// </summary>
    public static HashSet<Wolf> wolfSet = new HashSet<Wolf>();

    /// <summary>
    /// Creates state before onlineHandler.InitOnAwake, and reads agent before it, since InitOnAwake
    /// may destroy the agent. The GameMgr child named StoneObstacle is turned on whenever a wolf
    /// wakes.
    /// </summary>
    private void Awake()
    {
        wolfSet.Add(this);

        state = new State();
        ap = GetComponent<AnimationPlayer>();
        agent = GetComponent<NavMeshAgent>();
        onlineHandler.InitOnAwake(this);
        if (GameMgr.ins){
            var stoneObstacle = GameMgr.ins.transform.Find("StoneObstacle").gameObject;
            if (!stoneObstacle.activeSelf){
                stoneObstacle.SetActive(true);
            }
        }
    }

    private void Start()
    {
        // A mirror's animations come from sync data, so it does not need the completion listener
        // that ends attack B.
        if (onlineHandler.isMirror){
            return;
        }
        initAniListener();
    }

    /// <summary>
    /// The online handler runs first, so a mirror has its transform updated before the outline
    /// check and then skips all AI.
    /// </summary>
    private void Update()
    {
        //在线房间功能
        onlineHandler.Update();

        if (onlineHandler.isMirror){
            UpdateOutline();
            return;
        }

        // Arrival is handled before the strategy, so a wolf that just arrived is seen as idle and
        // gets its next action in the same frame.
        if (HasCloseToDestination()){
            OnReachDestination();
        }

        UpdateAutoStrategy();
        UpdateAction();
        UpdateOutline();
    }

    private void OnDestroy()
    {
        wolfSet.Remove(this);
        // Frees any destination cell this wolf still holds, so other wolves can take it.
        WolfActGrid.ins.areaMatrix.releaseOccupy(this);
    }

    /// <summary>
    /// type is 1-based: type 1 uses materials[0] and outlineMaterials[0].
    /// </summary>
    public void ChangeColorByType(int type)
    {
        colorType = type;
        if (skinnedMeshRenderer == null)
        {
            skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        }
        this.baseMaterial = materials[type - 1];
        this.outlineMaterial = outlineMaterials[type - 1];
        this.skinnedMeshRenderer.material = this.baseMaterial;
    }

    /// <summary>
    /// Uses the outline material beyond 20 units from the main camera and the base material within
    /// it. hasOutLine limits the swap to when the distance crosses 20. This relies on
    /// ChangeColorByType having set the renderer and the materials.
    /// </summary>
    void UpdateOutline()
    {
        Camera camera = Camera.main;
        if (!camera)
        {
            return;
        }

        float distance = Vector3.Distance(transform.position, camera.transform.position);

        if (distance > 20)
        {
            if (!hasOutLine)
            {
                hasOutLine = true;
                this.skinnedMeshRenderer.material = this.outlineMaterial;
            }
        }
        else
        {
            if (hasOutLine)
            {
                hasOutLine = false;
                this.skinnedMeshRenderer.material = this.baseMaterial;
            }
        }
    }

    public override void OnHit(Arrow arrow, Vector3 hitPoint, string partName)
    {
        // Moves the arrow head 0.1 units past the hit point along the arrow's forward, so the
        // arrow looks embedded.
        arrow.Head().position = hitPoint + arrow.transform.forward * 0.1f;
        arrow.Hit();

        //在线房间功能
        if (onlineHandler.isMirror)
        {
            // A mirror applies no damage; it stores "uid,partName" in onHitData.
            onlineHandler.onHitData = onlineHandler.uid + "," + partName;
        }
        else
        {
            OnHitLogic(arrow, partName);
        }
    }

    //在线房间功能
    public void OnHitLogic(Arrow arrow, string partName)
    {
        // Damage is 2 for Leg or Tail, 3 for Body, 10 for Head and 0 for any other part. With the
        // default hp of 1, any named part kills. An unknown part leaves hp at 1, so Hurt runs
        // instead.
        int hurt = 0;
        if (partName == "Leg" || partName == "Tail")
        {
            hurt = 2;
        }
        else if (partName == "Body")
        {
            hurt = 3;
        }
        else if (partName == "Head")
        {
            hurt = 10;
        }
        hp -= hurt;
        GameEventCenter.ins.onTargetAnimalHurt?.Invoke(this, hurt);
        if (hp > 0)
        {
            Hurt();
        }
        else
        {
            Die(arrow);
        }
    }

    /// <summary>
    /// The dead check makes repeat calls do nothing. Destruction waits for the arrow's
    /// onDoNextShoot. Without an arrow, the online handler is flagged to destroy the wolf instead.
    /// </summary>
    void Die(Arrow arrow)
    {
        if (state.dead)
        {
            return;
        }

        if (arrow!=null){
            arrow.onDoNextShoot += () => {
                Destroy (gameObject);
            };
        } else {
            onlineHandler.onDoNextShootWillDestroy = true;
        }

        state.ResetActionState();
        state.dead = true;
        // With the agent off and only dead set, UpdateAction plays the die clip, and
        // UpdateAutoStrategy stops at its dead check.
        agent.enabled = false;

        onDie?.Invoke(this);
        AudioMgr.ins.PlayAnimalEffect("wolf_die", AudioMgr.GetAudioSource(gameObject));

        //在线房间功能
        onlineHandler.deadID++;
    }

    /// <summary>
    /// While attacking, the wolf still plays the sound and counts the injury but does not change
    /// behaviour. Otherwise, one time in five (roll under 0.2) it restarts the locked cycle from a
    /// fresh run to the hunter and skips the crouch. The other four times it flees 6 units.
    /// </summary>
    void Hurt()
    {
        if (!state.attacking)
        {
            if (UnityEngine.Random.value < 0.2f)
            {
                CancelLockTarget(0);
                state.ResetActionState();
                state.lockingTarget = true;
                needAmbush = false;
            }
            else
            {
                // An unlocked wolf drops its zig-zag path here, so it builds a new one from where
                // it flees to.
                if (!state.lockingTarget)
                {
                    ResetZPathRecord();
                }
                // Does nothing when unlocked. When locked, the lock stays, and after the flight
                // the wolf runs around twice, then approaches slowly and attacks.
                CancelLockTarget(1);
                RunAwayFromHunter();
            }
        }
        AudioMgr.ins.PlayAnimalEffect("wolf_injured", AudioMgr.GetAudioSource(gameObject));

        //在线房间功能
        onlineHandler.injuredID++;
    }

    /// <summary>
    /// Any exception from setting isStopped is discarded, so callers carry on either way.
    /// </summary>
    void SetAgentStopped(bool value)
    {
        try
        {
            agent.isStopped = value;
        }
        catch (Exception e)
        {

        }
    }

    /// <summary>
    /// Every move starts here: the action flags are reset to plain moving and the agent is
    /// released.
    /// </summary>
    void SetDestination(Vector3 pos)
    {
        state.ResetActionState();
        state.moving = true;
        SetAgentStopped(false);

        if (useRunbackPoint)
        {
            useRunbackPoint = false;
            WolfActGrid.ins.areaMatrix.releaseOccupy(this);
        }
        else
        {
            // If the target cell cannot be reserved, the wolf targets its own position instead.
            // Arrival is then detected within the 0.25-unit check and the move ends at once.
            if (!WolfActGrid.ins.areaMatrix.occupyPos(pos, this))
            {
                pos = transform.position;
            }
        }
        agent.destination = pos;
    }

    /// <summary>
    /// Ends a move only. Calls made when the wolf is not moving, which happens every idle frame,
    /// return early.
    /// </summary>
    void OnReachDestination()
    {
        if (!state.moving)
        {
            return;
        }
        SetAgentStopped(true);
        state.ResetActionState();
    }

    /// <summary>
    /// Counts as arrived within 0.25 units of the destination. It also counts as arrived when the
    /// speed drops below 0.05 after more than 0.1 s of moving. The time gate keeps a move that is
    /// still speeding up from ending on its first frames.
    /// </summary>
    bool HasCloseToDestination()
    {
        if (!state.moving)
        {
            return true;
        }
        if (Vector3.Distance(agent.nextPosition, agent.destination) < 0.25f)
        {
            return true;
        }
        if (state.movingTime > 0.1f)
        {
            if (agent.velocity.magnitude < 0.05f)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Does nothing unless locked. Type 0 unlocks and clears all cycle flags. Type 1 keeps the lock
    /// and marks the first approach as done, with one run-around in progress and two pending. Both
    /// types roll a new stay time.
    /// </summary>
    void CancelLockTarget(int cancelType = 0)
    {
        if (!state.lockingTarget)
        {
            return;
        }
        state.lockingTarget = false;
        if (cancelType == 1)
        {
            state.lockingTarget = true;
        }

        RandomWillStayTime();

        willAttack = false;
        hasRunAround = false;
        if (cancelType == 1)
        {
            hasRunAround = true;
        }

        needRunAroundCount = 0;
        if (cancelType == 1)
        {
            needRunAroundCount = 2;
        }

        hasRunToHunter = false;
        if (cancelType == 1)
        {
            hasRunToHunter = true;
        }
    }

    /// <summary>
    /// Locked cycle: a quick run to the hunter, then an attack once idle, then three run-arounds.
    /// The first is quick, to the run-back point; the other two are slow, around the front. A slow
    /// run back follows, then another attack, and the cycle repeats. Each step waits until the wolf
    /// is neither moving nor attacking.
    /// </summary>
    void UpdateAutoStrategy()
    {
        if (state.dead){
            return;
        }
        if (state.lockingTarget)
        {
            if (!hasRunToHunter)
            {
                hasRunToHunter = true;
                RunToAttackHunter(true);
                willAttack = true;
            }
            else
            {

                if (!state.moving && !state.attacking)
                {
                    if (willAttack)
                    {
                        willAttack = false;
                        Attack();
                        // Attack A stays in attacking until its tween sequence ends. Attack B
                        // stays there until clip 0 completes, through the listener in
                        // initAniListener.
                        needRunAroundCount = 3;
                    }
                    else
                    {
                        if (needRunAroundCount > 0)
                        {
                            needRunAroundCount--;
                            // hasRunAround is false only on the first run-around after an attack,
                            // so only that one uses the run-back point, at fast speed.
                            useRunbackPoint = !hasRunAround;
                            RunAroundHunter(!hasRunAround);
                            hasRunAround = true;
                        }
                        else
                        {
                            if (hasRunAround)
                            {
                                hasRunAround = false;
                                RunToAttackHunter(false);

                            }
                            willAttack = true;
                        }
                    }
                }
            }
        }
        else
        {
            if (state.staying)
            {
                // A staying wolf stays until stayingTime passes the rolled 2–6 s, then walks the
                // next zig-zag leg.
                if (state.stayingTime > willStayTime)
                {
                    MoveSlowlyInZPath();
                }
            }
            else
            {
                if (state.moving)
                {
                    lastAutoType = 2;
                }
                if (!state.staying && !state.moving)
                {
                    if (lastAutoType == 1 || lastAutoType == 0)
                    {
                        MoveSlowlyInZPath();
                    }else{
                         // The zig-zag path is built and used up, so MoveSlowlyInZPath locks the
                         // wolf on rather than staying again.
                         if (!canCreateZPath && zPathPoints.Count == 0) {
                            MoveSlowlyInZPath();
                            return;
                        }
                        RandomWillStayTime();
                        Stay(true);
                    }
                }
            }
        }
    }

    void RandomWillStayTime()
    {
        // Random.value is in [0, 1], so the stay lasts from 2 to 6 seconds.
        willStayTime = UnityEngine.Random.value * 4f + 2f;
    }

    void LookAtHunter()
    {
        transform.LookAt(hunterPosition);
    }

    /// <summary>
    /// Resetting curAnimIndex to -1 makes UpdateAction start the attack clip again, even if the
    /// last clip played had the same index.
    /// </summary>
    void Attack()
    {

        state.ResetActionState();
        state.attacking = true;
        curAnimIndex = -1;
        int hurtValue = 2;

        if (canAttackID == "A")
        {
            int originPriority = agent.avoidancePriority;
            float baseoffset = agent.baseOffset;
            Vector3 hunterPos = hunterPosition;

            Vector3 jumpPoint = new Vector3();
            Vector3 landPoint = new Vector3();
            Vector3 displace = new Vector3();

            var seq = DOTween.Sequence();

            Quaternion ambushQuaStart = transform.rotation;
            Vector3 tpv = hunterPos - transform.position;
            tpv.y = 0;
            // Only the horizontal direction to the hunter counts, so the wolf turns in yaw only.
            Quaternion ambushQuaEnd = Quaternion.FromToRotation(Vector3.forward, tpv);

            float angle = Quaternion.Angle(ambushQuaStart, ambushQuaEnd);

            // Priority 0 is the most important in Unity's avoidance, so other agents give way
            // during the pounce. The original value is restored once the wolf lands.
            agent.avoidancePriority = 0;

            if (angle > 20)
            {
                state.ambushRotating = true;

                // DOTween.To from a getter that returns 0, up to 1, acts as a 0→1 timer whose
                // value goes to the setter. The turn takes angle/180 × 0.5 s, so 90° takes 0.25 s,
                // with the quick-run clip playing.
                var t0 = DOTween.To(() => {
                    return 0.0f;
                }, value => {
                    transform.rotation = Quaternion.Lerp(ambushQuaStart, ambushQuaEnd, value);
                }, 1, angle / 180f * 0.5f);
                seq.Append(t0);
            }
            else
            {
                // Turns of 20° or less are skipped, and the later steps use the current rotation.
                ambushQuaEnd = ambushQuaStart;
            }

            seq.AppendCallback(() =>
            {
                state.ambushRotating = false;
                if (needAmbush)
                {
                    state.ambushing = true;
                }
            });

            if (needAmbush)
            {
                var t0 = DOTween.To(() => {
                    return 0.0f;
                }, value => {
                    transform.rotation = ambushQuaEnd;
                }, 1, 2);
                seq.Append(t0);
            }

            seq.AppendCallback(() =>
            {
                // A wolf that died before the jump stops the sequence here, so no jump or damage
                // follows.
                if (state.dead)
                {
                    seq.Kill();
                    return;
                }
                needAmbush = true;
                state.ambushing = false;
                state.attackA = true;
                // Jump and landing points are taken when the jump starts, after any turn and
                // crouch. The landing is 1 unit from the hunter, on the wolf's side and at the
                // wolf's height. From (0,0,10) with the hunter at the origin, the wolf lands at
                // (0,0,1), a displacement of (0,0,-9).
                jumpPoint = transform.position;
                hunterPos.y = jumpPoint.y;
                Vector3 pv = jumpPoint - hunterPos;
                landPoint = hunterPos + pv.normalized * 1;
                displace = landPoint - jumpPoint;
            });

            var t2 = DOTween.To(() => {
                return 0.0f;
            }, value => {
                transform.position = jumpPoint + displace * value;
                LookAtHunter();
                // baseOffset rises with value to +0.5 at the midpoint and falls back to the base
                // by the end. At 0.25 and at 0.75 it is +0.25. The jump-down clip starts once, at
                // the midpoint.
                if (value < 0.5)
                {
                    agent.baseOffset = baseoffset + value;
                }
                else
                {
                    agent.baseOffset = baseoffset + (1 - value);
                    if (!state.dead && state.attackA)
                    {
                        state.attackA = false;
                        playAniJumpDown();
                    }
                }
            }, 1, 0.8f);
            seq.Append(t2);

            seq.AppendCallback(() =>
            {
                agent.avoidancePriority = originPriority;
                transform.position = landPoint;
                LookAtHunter();
                if (!state.dead)
                {
                    // Damage lands only once the wolf has landed, and only if it is still alive.
                    onAttack?.Invoke(this, hurtValue);
                }
            });

            var t3 = DOTween.To(() => {
                return 0.0f;
            }, value => {
                transform.position = landPoint;
                LookAtHunter();
            }, 1, 0.3f);
            seq.Append(t3);

            seq.AppendCallback(() =>
            {
                if (!state.dead)
                {
                    stopAniJumpDown();
                }
                transform.position = landPoint;
                LookAtHunter();
            });

            var t4 = DOTween.To(() => {
                return 0.0f;
            }, value => {
                transform.position = landPoint;
                LookAtHunter();
            }, 1, 0.1f);
            seq.Append(t4);

            // After 0.3 s and then 0.1 s more of holding the landing spot, the action flags clear
            // and the locked cycle can go on.
            seq.AppendCallback(() =>
            {
                state.ResetActionState();
            });
        }
        else
        {
            if ("B" == canAttackID)
            {
                state.attackB = true;
                hurtValue = 3;
                // Attack B has no movement: damage 3 is reported at once, and the attack ends when
                // clip 0 completes.
                onAttack?.Invoke(this, hurtValue);
            }
        }
    }


    Vector3 GetPointerHunterToMe()
    {
        // The vector from the hunter to the wolf, height difference included.
        return new Vector3(transform.position.x - hunterPosition.x, transform.position.y - hunterPosition.y, transform.position.z - hunterPosition.z);
    }

    void RunAwayFromHunter()
    {
        Vector3 pv = GetPointerHunterToMe();
        // Flees 6 units straight away from the hunter at speed 5.
        SetDestination(transform.position + pv.normalized * 6);
        state.moveQuickly = true;
        agent.speed = 5f;
    }

    /// <summary>
    /// Moves 11.5 units from animalsBaseT, along the direction from the hunter to the wolf. With
    /// animalsBaseT at the origin and the wolf due north of the hunter, the target is (0, 0, 11.5).
    /// Speed is 5 when quick and 0.8 when slow.
    /// </summary>
    void RunToAttackHunter(bool quickly)
    {
        float side;
        Vector3 hunterP2W = GetPointerHunterToMe().normalized;
        side = 11.5f;
        canAttackID = "A";
        Vector3 destination = animalsBaseT.position + hunterP2W * side;
        SetDestination(destination);
        state.moveSlowly = !quickly;
        state.moveQuickly = quickly;
        agent.speed = quickly ? 5 : 0.8f;
    }

    void RunAroundHunter(bool quickly)
    {
        Vector3 destination;
        // useRunbackPoint is read here before SetDestination clears it, so the order of these two
        // steps matters.
        if (useRunbackPoint)
        {
            destination = WolfActGrid.ins.GetRunBackPointAfterPounce();
        }
        else
        {
            // Otherwise picks a point 13 to 18 units in front of animalsBaseT, turned by a random
            // angle within ±14°.
            float startDistance = 13;
            float distToDistance = 5;
            Vector3 basedDir = animalsBaseT.forward;
            Vector3 basedP2W = basedDir.normalized * (startDistance + UnityEngine.Random.value * distToDistance);

            var r = UnityEngine.Random.Range(-14f, 14f);
            basedP2W = Quaternion.AngleAxis(r, Vector3.up) * basedP2W;
            destination = animalsBaseT.position + basedP2W;
        }

        SetDestination(destination);
        state.moveSlowly = !quickly;
        state.moveQuickly = quickly;
        agent.speed = quickly ? 5 : 0.8f;
    }


    /// <summary>
    /// Allows the next MoveSlowlyInZPath call to build a new path from the wolf's current position.
    /// </summary>
    void ResetZPathRecord()
    {
        zPathPoints.Clear();
        canCreateZPath = true;
    }

    /// <summary>
    /// Walks to the next waypoint at speed 0.8. If the queue is empty and the path was already
    /// built, it locks the wolf on so the hunting cycle begins. A call that builds the path does
    /// not move the wolf; a later idle tick dequeues the first point.
    /// </summary>
    void MoveSlowlyInZPath()
    {
        if (zPathPoints.Count > 0)
        {
            SetDestination(zPathPoints.Dequeue());
            state.moveSlowly = true;
            agent.speed = 0.8f;
        }
        else
        {
            if (!canCreateZPath)
            {
                // A wolf already within 13 units when the path is built gets an empty path, so its
                // next call locks it on at once.
                state.lockingTarget = true;
                return;
            }

            zPathPoints.Clear();
            Vector3 facingDir = animalsBaseT.forward;
            Vector3 center = animalsBaseT.position;
            Vector3 sourcePoint = transform.position;
            float distance = 13f;
            float maxDistance = 25f;
            while (true)
            {
                sourcePoint.y = center.y;
                float dtc = Vector3.Distance(sourcePoint, center);

                if (dtc <= distance)
                {
                    break;
                }

                Vector3 ct2s = sourcePoint - center;
                // A cross product with y ≥ 0 picks a negative angle and y < 0 a positive one. Each
                // new point therefore lands on the other side of facingDir, which makes the
                // zig-zag.
                float sign = Vector3.Cross(facingDir, ct2s).y;
                float angle;
                if (sign >= 0)
                {
                    angle = UnityEngine.Random.Range(-14f, -10f);
                }
                else
                {
                    angle = UnityEngine.Random.Range(10f, 14f);
                }
                // Each step moves 3.5 to 4.5 units closer, clamped to between 13 and 25. Starting
                // 30 units out gives points at about 25, 21, 17 and 13; at 13 the loop stops.
                float distanceTemp = dtc - UnityEngine.Random.Range(3.5f, 4.5f);
                if (distanceTemp > maxDistance)
                {
                    distanceTemp = maxDistance;
                }
                if (distanceTemp < distance)
                {
                    distanceTemp = distance;
                }

                // A step shorter than 1.2 units would barely move the wolf, so the path ends
                // there, as it does near the 13-unit floor.
                if (Mathf.Abs(distanceTemp - dtc) < 1.2f)
                {
                    break;
                }

                Vector3 ct2sAA = Quaternion.AngleAxis(angle, Vector3.up) * facingDir * distanceTemp;

                sourcePoint = center + ct2sAA;

                zPathPoints.Enqueue(sourcePoint);
            }
            canCreateZPath = false;
        }
    }

    /// <summary>
    /// Stops the agent where it stands. correct forces the stop even when the wolf is not flagged
    /// as moving.
    /// </summary>
    void Stay(bool correct = false)
    {
        if (state.moving | correct)
        {
            agent.destination = agent.nextPosition;
            SetAgentStopped(true);
        }
        state.ResetActionState();
        state.staying = true;
    }






    /// <summary>
    /// Each play helper stores its clip index in curAnimIndex, which the is-helpers and sync data
    /// read. Loop clips: 7 stay, 5 walk, 4 run, 3 ambush. Once clips: 1 attack A, 6 jump down, 0
    /// attack B, 2 die.
    /// </summary>
    void playAniStay()
    {
        ap.play(curAnimIndex = 7, WrapMode.Loop);
    }

    bool isAniStay()
    {
        return curAnimIndex == 7;
    }

    void playAniMoveSlowly()
    {
        ap.play(curAnimIndex = 5, WrapMode.Loop);
    }

    bool isAniMoveSlowly()
    {
        return curAnimIndex == 5;
    }

    void playAniMoveQuickly()
    {
        ap.play(curAnimIndex = 4, WrapMode.Loop);
    }

    bool isAniMoveQuickly()
    {
        return curAnimIndex == 4;
    }

    void playAniAmbush()
    {
        ap.play(curAnimIndex = 3, WrapMode.Loop);
    }

    bool isAniAmbush()
    {
        return curAnimIndex == 3;
    }

    void playAniAttakA()
    {
        ap.play(curAnimIndex = 1, WrapMode.Once);
    }

    bool isAniAttakA()
    {
        return curAnimIndex == 1;
    }

    void playAniJumpDown()
    {
        ap.play(curAnimIndex = 6, WrapMode.Once);
    }

    /// <summary>
    /// Stops clip 6 by index and leaves curAnimIndex unchanged.
    /// </summary>
    void stopAniJumpDown()
    {
        ap.StopAnimation(6);
    }

    void playAniAttakB()
    {
        ap.play(curAnimIndex = 0, WrapMode.Once);
    }

    bool isAniAttakB()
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

    void initAniListener()
    {
        // Only the completion of clip 0 (attack B) clears the action state, which ends that
        // attack.
        ap.completeCallback = (res) => {
            if (res.index == 0)
            {
                state.ResetActionState();
            }
        };
    }

    /// <summary>
    /// The first true flag wins, in the order staying, moving, attacking, dead. A clip starts only
    /// when curAnimIndex differs, so a running loop is not restarted each frame. The timers advance
    /// only here; HasCloseToDestination and UpdateAutoStrategy read them.
    /// </summary>
    void UpdateAction()
    {
        if (state.staying)
        {
            state.stayingTime += Time.deltaTime;
            if (!isAniStay())
            {
                playAniStay();
            }
        }
        else if (state.moving)
        {
            state.movingTime += Time.deltaTime;
            if (state.moveSlowly)
            {
                if (!isAniMoveSlowly())
                {
                    playAniMoveSlowly();
                }
            }
            if (state.moveQuickly)
            {
                if (!isAniMoveQuickly())
                {
                    playAniMoveQuickly();
                }
            }
        }
        else if (state.attacking)
        {
            if (state.ambushRotating)
            {
                if (!isAniMoveQuickly())
                {
                    playAniMoveQuickly();
                }
            }
            if (state.ambushing)
            {
                if (!isAniAmbush())
                {
                    playAniAmbush();
                }
            }
            if (state.attackA)
            {
                if (!isAniAttakA())
                {
                    playAniAttakA();
                }
            }
            if (state.attackB)
            {
                if (!isAniAttakB())
                {
                    playAniAttakB();
                }
            }
        }
        else if (state.dead)
        {
            if (!isAniDie())
            {
                playAniDie();
            }
        }
    }

    public override int GetOnlineID()
    {
        return onlineHandler.uid;
    }

    /// <summary>
    /// For an online match: the local wolf fills outputSyncData each frame, and a mirror is driven
    /// by whatever is assigned to inputSyncData.
    /// </summary>
    public class OnlineHandler{
        Wolf animal;
        public int uid = 0;
        public bool isMirror = false;
        public WolfSyncData outputSyncData;
        WolfSyncData _inputSyncData;

        Quaternion syncRotation;
        Vector3 syncPosition;
        bool hasUpdateBySyncData = false;

        public bool isInvalid = false;

        public string onHitData;
        
        public bool onDoNextShootWillDestroy = false;

        public int injuredID = 0;
        public int deadID = 0;

        public void InitOnAwake(Wolf animal){
            this.animal = animal;
            // isMirror must already be true when the wolf wakes for the agent to be destroyed
            // here.
            if (isMirror){
                Destroy(this.animal.agent);
            }
        }

        public void Update()
        {
            if (isMirror)
            {
                if (inputSyncData==null){
                    return;
                }

                // The first sync snaps to the received pose. Later ones ease in with factor
                // deltaTime × 15, which at 60 fps closes about a quarter of the gap each frame.
                if (!hasUpdateBySyncData)
                {
                    animal.transform.position = syncPosition;
                    animal.transform.rotation = syncRotation;
                    hasUpdateBySyncData = true;
                }
                else
                {
                    animal.transform.position = Vector3.Lerp(animal.transform.position, syncPosition, Time.deltaTime * 15);
                    animal.transform.rotation = Quaternion.Lerp(animal.transform.rotation, syncRotation, Time.deltaTime * 15);
                }

                if (animal.colorType != inputSyncData.ct){
                    animal.ChangeColorByType(inputSyncData.ct);
                }

                // Loop clips are replayed with their own helpers, and any other index of 0 or more
                // plays once. An index of -1 only records the value.
                if (inputSyncData.ai != animal.curAnimIndex)
                {
                    animal.curAnimIndex = inputSyncData.ai;
                    if (animal.isAniStay())
                    {
                        animal.playAniStay();
                    }
                    else if (animal.isAniMoveSlowly())
                    {
                        animal.playAniMoveSlowly();
                    }
                    else if (animal.isAniMoveQuickly())
                    {
                        animal.playAniMoveQuickly();
                    }
                    else if (animal.isAniAmbush())
                    {
                        animal.playAniAmbush();
                    }
                    else if (animal.curAnimIndex >= 0)
                    {
                        animal.ap.play(animal.curAnimIndex, WrapMode.Once);
                    }
                }

                // The counters only increase on the owner, so each change plays its sound once on
                // the mirror.
                if (inputSyncData.ii != injuredID)
                {
                    injuredID = inputSyncData.ii;
                    AudioMgr.ins.PlayAnimalEffect("wolf_injured", AudioMgr.GetAudioSource(animal.gameObject));
                }
                if (inputSyncData.di != deadID)
                {
                    deadID = inputSyncData.di;
                    AudioMgr.ins.PlayAnimalEffect("wolf_die", AudioMgr.GetAudioSource(animal.gameObject));
                }
            }
            else
            {
                // Outgoing data is built only in online PK matches, and the object is reused from
                // frame to frame.
                if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
                {
                    if (outputSyncData == null)
                    {
                        outputSyncData = new WolfSyncData();
                    }
                    outputSyncData.SetData(animal);
                }
            }
        }


        public WolfSyncData inputSyncData{
            get { 
                return _inputSyncData;
            }
            // Assigning data also copies the uid and the raw pose fields, so Update reads them
            // without unpacking again.
            set { 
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
    }
}
