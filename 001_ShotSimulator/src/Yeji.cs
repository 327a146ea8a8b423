using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pheasant. It keeps to the tree areas: it hovers by one tree, then flies on to the nearest
/// tree no other pheasant holds, and flees at once when hurt. Each one flies at its own preset
/// height over the fly plane, so two never share a line of fire.
/// </summary>
public class Yeji : TargetAnimal
{
    [NonSerialized] public int hp = 2;
    [NonSerialized] public TreeAreaRecorder treeAreaRecorder;
    [NonSerialized] public float flyPlaneHeight;
    [NonSerialized] public float flyHeight;

    public Action<Yeji> onDie;

    public OnlineHandler onlineHandler = new OnlineHandler();

    /// <summary>
    /// What a mirror copies: the uid, the state (0 hovering, 1 flying, 2 dead), a counter raised
    /// by every hurt, and the wing-beat speed. In an online match the owner writes them with its
    /// pose into outputSyncData every frame; a mirror (on the other device) follows
    /// inputSyncData, and a hit on it goes to the owner as "uid,part" in onHitData.
    /// </summary>
    public class OnlineHandler
    {
        public int uid = 0;
        public int mirrorState = 0;
        public int injuredID = 0;
        public float animatroSpeed = 1;

        public bool isMirror;
        public YejiSyncData outputSyncData;
        public bool isInvalid;
        public string onHitData;
        /// <summary>Set when a replayed hit (with no arrow) brings it down.</summary>
        public bool onDoNextShootWillDestroy;

        public YejiSyncData inputSyncData;
        public bool hasUpdateBySyncData;
    }

    Animator animator;
    TreeAreaRecorder.AreaInfo currentArea;
    Vector3 flyTarget;
    float flySpeed;
    float hoverTime;
    bool dead;

    const float normalFlySpeed = 4;
    const float fleeFlySpeed = 9;

    static readonly float[] preHeights = { 0f, 0.6f, 1.2f, 1.8f, 2.4f, 3f };
    /// <summary>Heights over the fly plane no living pheasant has taken yet.</summary>
    static List<float> freePreHeights = new List<float>();
    bool hasPreHeight;

    public static void InitPreHeights()
    {
        freePreHeights = new List<float>(preHeights);
    }

    /// <summary>
    /// Takes one free height at random for this pheasant; it is given back when the pheasant is
    /// gone. When all are taken, any preset height is used.
    /// </summary>
    public static float RandomOnePreHeight(Yeji yeji)
    {
        if (freePreHeights.Count == 0)
        {
            return preHeights[UnityEngine.Random.Range(0, preHeights.Length)];
        }
        int index = UnityEngine.Random.Range(0, freePreHeights.Count);
        float height = freePreHeights[index];
        freePreHeights.RemoveAt(index);
        yeji.hasPreHeight = true;
        return height;
    }

    public void SetFlyHeight(float height)
    {
        flyHeight = height;
        Vector3 pos = transform.position;
        pos.y = animalsBaseT.position.y + flyPlaneHeight + flyHeight;
        transform.position = pos;
    }

    void Awake()
    {
        animator = GetComponentInChildren<Animator>();
    }

    void Start()
    {
        // A mirror keeps to the owner's trees through its pose.
        if (onlineHandler.isMirror)
        {
            return;
        }
        currentArea = NearestFreeArea(null);
        Occupy(currentArea);
        Hover();
    }

    void OnDestroy()
    {
        if (!onlineHandler.isMirror)
        {
            Occupy(null);
        }
        if (hasPreHeight)
        {
            freePreHeights.Add(flyHeight);
        }
    }

    void Update()
    {
        if (onlineHandler.isMirror)
        {
            FollowSyncData();
            return;
        }
        if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
        {
            if (onlineHandler.outputSyncData == null)
            {
                onlineHandler.outputSyncData = new YejiSyncData();
            }
            onlineHandler.outputSyncData.SetData(this);
        }
        if (dead)
        {
            // Falls to the ground and stays there.
            Vector3 pos = transform.position;
            pos.y = Mathf.Max(pos.y - 6 * Time.deltaTime, animalsBaseT.position.y);
            transform.position = pos;
            return;
        }
        if (onlineHandler.mirrorState == 0)
        {
            hoverTime -= Time.deltaTime;
            if (hoverTime <= 0)
            {
                FlyToNextTree(normalFlySpeed);
            }
        }
        else
        {
            Vector3 dir = flyTarget - transform.position;
            float step = flySpeed * Time.deltaTime;
            if (dir.magnitude <= step)
            {
                transform.position = flyTarget;
                Hover();
            }
            else
            {
                transform.position += dir.normalized * step;
                dir.y = 0;
                if (dir.sqrMagnitude > 0.0001f)
                {
                    transform.forward = dir;
                }
            }
        }
        onlineHandler.animatroSpeed = animator ? animator.speed : 1;
    }

    /// <summary>
    /// A mirror snaps to the first pose it gets, then eases toward each new one; it takes the
    /// owner's state and wing-beat speed, and sounds each new hurt once.
    /// </summary>
    void FollowSyncData()
    {
        YejiSyncData data = onlineHandler.inputSyncData;
        if (data == null)
        {
            return;
        }
        Vector3 position = new Vector3(data.px, data.py, data.pz);
        Quaternion rotation = new Quaternion(data.rx, data.ry, data.rz, data.rw);
        float t = onlineHandler.hasUpdateBySyncData ? Time.deltaTime * 15 : 1;
        onlineHandler.hasUpdateBySyncData = true;
        transform.position = Vector3.Lerp(transform.position, position, t);
        transform.rotation = Quaternion.Lerp(transform.rotation, rotation, t);
        onlineHandler.uid = data.id;
        onlineHandler.mirrorState = data.ms;
        dead = data.ms == 2;
        if (data.ii != onlineHandler.injuredID)
        {
            onlineHandler.injuredID = data.ii;
            AudioMgr.ins.PlayAnimalEffect("yeji_injured", AudioMgr.GetAudioSource(gameObject));
        }
        if (animator)
        {
            animator.SetBool("fly", data.ms == 1);
            animator.SetBool("dead", dead);
            animator.speed = data.asp;
        }
    }

    void Hover()
    {
        onlineHandler.mirrorState = 0;
        hoverTime = 2 + UnityEngine.Random.value * 3;
        SetWings(false, 1);
    }

    void FlyToNextTree(float speed)
    {
        var next = NearestFreeArea(currentArea);
        // With every other tree held, it circles back to its own.
        if (next != null)
        {
            Occupy(next);
            currentArea = next;
        }
        flyTarget = YejiHuntGameMode.CalculateNewPosByTreePos(animalsBaseT, flyPlaneHeight, currentArea);
        flyTarget.y += flyHeight;
        flySpeed = speed;
        onlineHandler.mirrorState = 1;
        SetWings(true, speed / normalFlySpeed);
    }

    /// <summary>
    /// The tree nearest this pheasant that no other pheasant holds, other than the one given.
    /// </summary>
    TreeAreaRecorder.AreaInfo NearestFreeArea(TreeAreaRecorder.AreaInfo except)
    {
        TreeAreaRecorder.AreaInfo best = null;
        foreach (var info in treeAreaRecorder.getAreaInfos())
        {
            if (info == except || (info.occupy != null && info.occupy != (object)this))
            {
                continue;
            }
            info.teamCompareValue = info.distanceInHorizontal(transform.position);
            if (best == null || info.teamCompareValue < best.teamCompareValue)
            {
                best = info;
            }
        }
        return best;
    }

    void Occupy(TreeAreaRecorder.AreaInfo area)
    {
        foreach (var info in treeAreaRecorder.getAreaInfos())
        {
            if (info.occupy == (object)this)
            {
                info.occupy = null;
            }
        }
        if (area != null)
        {
            area.occupy = this;
        }
    }

    void SetWings(bool flying, float speed)
    {
        if (animator)
        {
            animator.SetBool("fly", flying);
            animator.speed = speed;
        }
    }

    public override void OnHit(Arrow arrow, Vector3 hitPoint, string partName)
    {
        arrow.Head().position = hitPoint + arrow.transform.forward * 0.1f;
        arrow.Hit();

        // A mirror takes no hurt itself: the owner replays the hit.
        if (onlineHandler.isMirror)
        {
            onlineHandler.onHitData = onlineHandler.uid + "," + partName;
        }
        else
        {
            OnHitLogic(arrow, partName);
        }
    }

    /// <summary>
    /// The hurt of a hit on that part; arrow is null for a hit replayed from the other device.
    /// </summary>
    public void OnHitLogic(Arrow arrow, string partName)
    {
        // Head and body bring it down; a wing, leg or tail costs one point and sends it off.
        int hurt = (partName == "Head" || partName == "Body") ? 2 : 1;
        hp -= hurt;
        GameEventCenter.ins.onTargetAnimalHurt?.Invoke(this, hurt);
        AudioMgr.ins.PlayAnimalEffect("yeji_injured", AudioMgr.GetAudioSource(gameObject));
        onlineHandler.injuredID++;
        if (hp > 0)
        {
            FlyToNextTree(fleeFlySpeed);
        }
        else
        {
            Die(arrow);
        }
    }

    void Die(Arrow arrow)
    {
        if (dead)
        {
            return;
        }
        dead = true;
        onlineHandler.mirrorState = 2;
        Occupy(null);
        if (animator)
        {
            animator.SetBool("dead", true);
        }
        // It stays on the ground until the next shot, as the other animals do; without an arrow
        // the mode removes it then.
        if (arrow != null)
        {
            arrow.onDoNextShoot += () =>
            {
                Destroy(gameObject);
            };
        }
        else
        {
            onlineHandler.onDoNextShootWillDestroy = true;
        }
        onDie?.Invoke(this);
    }

    public override int GetOnlineID()
    {
        return onlineHandler.uid;
    }
}
