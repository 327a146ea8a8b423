/*
 * Moves one arrow along a computed ballistic arc and settles what it hits. Before Start runs, the
 * caller must set absoluteRay, finalAngleAfterOffset, shootOutPosition, armBow and playerIndex.
 * Start scales the speed for the player, marks the aimed point and calls SetUpBeforFly, which
 * solves the launch pitch and the aim point finalPoint. Each Update then places the arrow by
 * closed-form projectile equations and raycasts the segment it just covered. A hit or a 14 second
 * timeout records the outcome and ends in nextShoot, which runs once per arrow and re-arms armBow.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using BelraLio;
using JC.UGUI;
using UnityEngine.Jobs;
using zaldarel;

public class ArrowNew2 : MonoBehaviour
{
    /// <summary>
    /// 箭速度
    /// </summary> 
    public static float speed = GameMgr.RealSizeToGameSize(60);

    [NonSerialized]
    public float flyTime = 0;

    /// <summary>
    /// 是否已经击中
    /// </summary>
    [NonSerialized]
    public bool isHit;

    [NonSerialized]
    public float mySpeed;

    [NonSerialized]
    public int hitType = HitType.None;

    [NonSerialized]
    public ArmBowDoublePlayer armBow;

    [NonSerialized]
    public Vector3 shootOutPosition;

    // 解算出的射线信息
    [NonSerialized]
    public RaycastHit absoluteRay;

    [NonSerialized]
    public float offsetAngle;
    /// <summary>
    /// 解算出的最终角度
    /// </summary>
    [NonSerialized]
    public Vector3 finalAngleAfterOffset;

    TargetBodyNew rayHitTargetBody;

    bool canPerfectHit = false;

    // 二次开发通过摄像机计算解算成环得概率
    [NonSerialized]
    public bool canUseSideCamera = false;

    Vector3 rotateV3 = new Vector3(0, 0, 1400);

    public class HitType
    {
        public static int None = 0, TargetInRing = 1, TargetOutRing = 2, NotTarget = 4, Animal = 5;
    }
    // UI 箭 camera 控制
    [NonSerialized]
    public ArrowCameraNew arrowCameraComp;

    /// <summary>
    /// Registry of live arrows, filled in Awake and emptied in OnDestroy.
    /// </summary>
    public static HashSet<ArrowNew2> arrowSet = new HashSet<ArrowNew2>();

    public Action onDoNextShoot;

    public int playerIndex;

    private void Awake()
    {
        arrowSet.Add(this);
    }

    private void OnDestroy()
    {
        arrowSet.Remove(this);
    }

    void Start()
    {
        mySpeed = speed;
        // Player 0 and player 1 each use their own speed scale and their own billboard setters;
        // any other index keeps the unscaled speed.
        if (playerIndex == 0)
        {
            mySpeed *= GameAssistUIDoublePlayer.ins.shootScaleValue;
            Billboard.ins?.SetArrowSpeed(speed);
            Billboard.ins?.SetArrowSpeedScale(GameAssistUIDoublePlayer.ins.shootScaleValue);
            Billboard.ins?.ShowSpeed();
        }
        else if(playerIndex == 1)
        {
            mySpeed *= GameAssistUIDoublePlayer.ins.shootScaleValue2P;
            Billboard.ins?.Second_SetArrowSpeed(speed);
            Billboard.ins?.Second_SetArrowSpeedScale(GameAssistUIDoublePlayer.ins.shootScaleValue2P);
            Billboard.ins?.Second_ShowSpeed();
        }
        Debug.Log("playerIndex:" + playerIndex + ",当前箭的速度是：" + mySpeed);

        // 判断如果打中环,则将虚拟的红色的点显示
        if (absoluteRay.transform)
        {
            rayHitTargetBody = absoluteRay.transform.GetComponent<TargetBodyNew>();
            if (rayHitTargetBody)
            {
                Transform rc = rayHitTargetBody.transform.Find("RedCircle");
                rc.gameObject.SetActive(true);
                // The marker is moved 0.001 units against its own forward axis from the hit point,
                // so it does not lie exactly in the target surface.
                rc.transform.position = -rc.transform.forward * 0.001f + absoluteRay.point;
            }
        }

        SetUpBeforFly();
        // Device mode 0 gets a follow camera, and later hit handling goes through that camera's
        // beforeHit; other modes use nextShootFromType directly.
        if ((int)GlobalData.MyDeviceMode == 0)
        {
            var arrowCamera = transform.Find("Camera");
            arrowCamera.gameObject.SetActive(true);
            this.arrowCameraComp = arrowCamera.gameObject.AddComponent<ArrowCameraNew>().setInitData(this, playerIndex);
        }
        activeEffectTrail(true);
    }

    void SetUpBeforFly()
    {
        // 确定最后飞出的角度, 先调整垂直角度, 奖水平角度调整放到最后
        float currentAngleX = FormatAngleX(transform.eulerAngles.x);

        int searchRange = 5;
        float finalAngleX = currentAngleX;    // 飞行角度,x 默认不做调整,

        float adjustAngleX = FormatAngleX(finalAngleAfterOffset.x) - currentAngleX;      // x 理论调整角度, y 则取反向角度则为y 理论调整角度
        float adjustAngleY = FormatAngleY(finalAngleAfterOffset.y - transform.eulerAngles.y);
        if (DebugArrowOffsetAngle.ins)
        {
            adjustAngleX *= DebugArrowOffsetAngle.ins.GetOffsetScaleValue();
            adjustAngleY *= DebugArrowOffsetAngle.ins.GetOffsetScaleValue();
        }
        else
        {
            adjustAngleX *= armBow.shootOffsetAngleScale;
            adjustAngleY *= armBow.shootOffsetAngleScale;
        }


        DebugArrowOffsetAngle2.ins?.SetOffsetAngles(adjustAngleX, adjustAngleY);

        if (absoluteRay.transform)
        {
            // The solved arc is accepted only when it is within searchRange (5°) of the current
            // aim pitch. Otherwise the pitch becomes current + 5°, clamped to ±89°. If no arc
            // exists at all, the current pitch is kept. Either fallback on a target layer shows
            // the out-of-range tip.
            bool doAdjust = false;
            CalculateParabolaAngle(absoluteRay.point);
            bool isTargetLayer = IsTargetLayer(absoluteRay.transform.gameObject);
            Debug.Log("isTargetLayer:" + isTargetLayer);
            if (!hasParabolaAngle)
            {
                if (isTargetLayer)
                {
                    AimLoadChecker.ins?.ShowOutTip();
                }
            }
            else
            {
                float parabolaAngle = parabolaAngleInRadian / (float)Math.PI * 180f;
                // 必须打到靶子上才作微调
                if (Mathf.Abs(parabolaAngle - currentAngleX) < searchRange)
                {
                    finalAngleX = Mathf.Clamp(parabolaAngle + adjustAngleX, -89f, 89f);
                    doAdjust = true;
                    // node1需要判定够不够符合中环

                    if (System.Math.Abs(offsetAngle) < 0.001)
                    {
                        canPerfectHit = true;
                    }
                    // The side camera is allowed only for targets whose rounded distance is 50 or
                    // more, and then on half of the shots.
                    if (rayHitTargetBody && Mathf.RoundToInt(rayHitTargetBody.GetDistance()) >= 50 && UnityEngine.Random.value < 0.5)
                    {
                        canUseSideCamera = true;
                    }
                }
                else
                {
                    finalAngleX = Mathf.Clamp(currentAngleX + searchRange, -89f, 89f);
                    if (isTargetLayer)
                    {
                        AimLoadChecker.ins?.ShowOutTip();
                    }
                }
            }

            finalPoint = absoluteRay.point;
            // The horizontal offset turns the vector to the hit point around world up by
            // adjustAngleY. The arrow is then aimed at that turned point, which becomes the
            // horizontal heading used in UpdateFlyLogic.
            if (doAdjust)
            {
                Vector3 start = transform.position;
                Vector3 vec = finalPoint - start;
                vec = Quaternion.AngleAxis(adjustAngleY, Vector3.up) * vec;
                finalPoint = start + vec;
                transform.LookAt(finalPoint);
            }
        }
        else
        {
            finalPoint = transform.position + transform.forward * 100f;        // 默认给个虚拟的距离
        }

        // 计算抛物后角度
        parabolaAngleInRadian = finalAngleX / 180f * (float)Math.PI;
    }

    private Vector3 finalPoint;

    // 把 x  从 0 ~ 360 超过180 变成 负数
    private float FormatAngleX(float value)
    {
        // 大于 180 时
        if (value > 180)
            value = 360 - value;
        else
        {
            value = -value;
        }
        return value;
    }

    // y 从 -180 ~ 180 -最大变成 0 在一变则相反 先都转成 -180  - 0 - 180 , 转化成 360~180~0 - 180 
    private float FormatAngleY(float value)
    {
        // 大于 180 时
        if (Mathf.Abs(value) > 180)
        {
            if (value < 0)
                return 360 + value;
            else if (value > 0)
                return value - 360;
        }
        return value;
    }

    bool IsTargetLayer(GameObject gameObject)
    {
        if (playerIndex == 0)
        {
            // Compares the single-bit mask of the object's layer with the player's named target
            // layer. Player 0 uses Target1, player 1 uses Target2, and any other index uses
            // Target.
            return (1 << gameObject.layer) == LayerMask.GetMask("Target1");
        }
        else if (playerIndex == 1)
        {
            return (1 << gameObject.layer) == LayerMask.GetMask("Target2");
        }
        return (1 << gameObject.layer) == LayerMask.GetMask("Target");
    }

    public Transform Head()
    {
        return this.transform.Find("Head");
    }

    // 计算抛物后角度
    private bool hasParabolaAngle;
    private float parabolaAngleInRadian;
    public ArrowSync.SyncData outputSyncData;
    [NonSerialized]
    public Transform raycastHitTransform;

    /// <summary>
    /// Solves A·t² + b·t + C = 0 for t = tan(pitch). This is the trajectory y = x·t + A·(1+t²),
    /// with A = g·x²/(2v²). For example, with gravity -9.81, v = 20, x = 20 and y = 0: A = C =
    /// -4.905 and the discriminant is about 303.8. That gives t ≈ 0.262 or 3.815, i.e. about 14.7°
    /// or 75.3°. The smaller, flatter angle is kept. A negative discriminant means the point is out
    /// of reach, and hasParabolaAngle is false.
    /// </summary>
    void CalculateParabolaAngle(Vector3 destination)
    {
        // 计算目标点在箭发射点的xz平面的投影到箭发射点的距离
        float horizontalDistance = Vector2.Distance(new Vector2(destination.x, destination.z), new Vector2(transform.position.x, transform.position.z));
        // 计算目标点与箭发射点的垂直距离
        float verticalDistance = destination.y - transform.position.y;
        // 通过一箭穿透 horizontalDistance 的距离, verticalDistance 的偏移量, 需要的初速度,
        // 之间的关系求解箭射出时的角度
        float needSpeed = mySpeed;
        float offsetResult = 0.5f * Physics.gravity.y * Mathf.Pow(horizontalDistance, 2) / Mathf.Pow(needSpeed, 2);
        // 解方程 tan(angle)^2 * offsetResult - tan(angle) * horizontalDistance + (offsetResult - verticalDistance) = 0
        float A = offsetResult;
        float b = horizontalDistance;
        float C = offsetResult - verticalDistance;

        hasParabolaAngle = Mathf.Pow(b, 2) - 4 * A * C >= 0;

        if (hasParabolaAngle)
        {
            float t1 = (-b + Mathf.Pow(Mathf.Pow(b, 2) - 4 * A * C, 0.5f)) / (2 * A);
            float t2 = (-b - Mathf.Pow(Mathf.Pow(b, 2) - 4 * A * C, 0.5f)) / (2 * A);
            parabolaAngleInRadian = Mathf.Min(Mathf.Atan(t1), Mathf.Atan(t2));
        }
    }

    void FixedUpdate()
    {
        // 飞行超时后自动结束
        if (!isHit && flyTime >= 0)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so this counts physics time.
            flyTime += Time.deltaTime;
            if (flyTime > 14f)
                FlyTimeOut();
        }
    }

    void Update()
    {
        if (!isHit)
        {
            // 由 update 统一调取解算
            UpdateFlyLogic();
        }

    }

    IEnumerator delayFlyTimeOut()
    {
        yield return new WaitForSeconds(0.8f);
        FlyTimeOut();
    }

    void FlyTimeOut()
    {
        Destroy(gameObject);
        GameController.ins.HitTarget(0, -1);

        AudioMgr.ins.PlayCheer(false);
        nextShoot();
    }

    // 所有在飞行逻辑中碰撞需要停止的都放在这里
    float logicFlyTime = 0;

    /// <summary>
    /// Position is recomputed from the total elapsed logicFlyTime rather than stepped from the last
    /// frame, so frame-time jitter does not build up. For example, at 14.7°, v = 20 and t = 0.5,
    /// the arrow is about 9.67 units along the ground heading and 1.31 units above
    /// shootOutPosition.
    /// </summary>
    void UpdateFlyLogic()
    {
        if (isHit)
            return;

        // 计算当前位置
        Vector3 targetPosition = finalPoint;

        logicFlyTime += Time.deltaTime;
        // 计算飞行公式
        // 根据解算出箭的角度分解出x轴的速度
        float distancePerSecond = Mathf.Cos(parabolaAngleInRadian) * mySpeed;
        float moveDistance = distancePerSecond * logicFlyTime;
        // 根据解算出箭的角度分解出y轴的速度
        float verticalSpeed = Mathf.Sin(parabolaAngleInRadian) * mySpeed + Physics.gravity.y * logicFlyTime;
        // 计算重力加速度 (使用重力模拟物体抛向(0.5gt^2))
        float gravityMoveDistance = 0.5f * Physics.gravity.y * Mathf.Pow(logicFlyTime, 2);
        // 也可以写成 (使用箭的初速度抛线)
        // 解答 tan(角度) = y速度(垂直方向速度) / x速度(垂直方向速度)
        float verticalMoveDistance = Mathf.Sin(parabolaAngleInRadian) * mySpeed * logicFlyTime + gravityMoveDistance;

        float shootDistance = distancePerSecond * logicFlyTime;

        // 根据位置计算旋转角度
        // 根据 箭飞出初始位置的 x / z 轴的差值 加上垂直方向上需要移动的距离 即最后的 xyz 轴移动的速度,使箭的方向变为这个方向 
        Vector3 finalPosition = new Vector3(targetPosition.x - shootOutPosition.x, 0, targetPosition.z - shootOutPosition.z).normalized * shootDistance;
        // y 轴的速度
        finalPosition.y = verticalMoveDistance;
        finalPosition = shootOutPosition + finalPosition;

        // 根据 tan(角度) 解算出旋转角度
        Vector3 rotateVec = transform.position;

        // 刷新位置与旋转
        transform.position = finalPosition;
        Vector3 finalRotationEuler = transform.eulerAngles;
        // The pitch follows the current velocity, atan(vy/vx), and is negated because positive
        // euler x points the nose down.
        float finalAngleInRadian = Mathf.Atan(verticalSpeed / distancePerSecond);
        finalRotationEuler.x = -(finalAngleInRadian * 180 / (float)Math.PI);
        transform.eulerAngles = finalRotationEuler;

        // 射线检测,用于检测碰撞
        float distance = Vector3.Distance(rotateVec, finalPosition);
        Ray ray = new Ray(rotateVec, finalPosition - rotateVec);
        RaycastHit raycastHit;
        // Player 0 tests layers 19, 6 and 0; any other player tests 19, 7 and 0.
        int layerMask = playerIndex == 0 ? 1 << 19 | 1 << 6 | 1 << 0 : 1 << 19 | 1 << 7 | 1 << 0;
        if (Physics.Raycast(ray, out raycastHit, distance, layerMask))
        {
            transform.position = raycastHit.point;
            OnHitAnyInFlyLogic(raycastHit);
        }
    }

    void OnHitAnyInFlyLogic(RaycastHit raycastHit)
    {
        Head().position = raycastHit.point;
        // Parenting to the hit object's parent makes the arrow move with whatever it stuck into.
        transform.SetParent(raycastHit.transform.parent);
        string name = raycastHit.transform.gameObject.name;
        raycastHitTransform = raycastHit.transform;
        if (name == "TargetBody")
        {
            Vector3 hitPoint = raycastHit.point;

            // For a shot solved with zero offset angle, the head is placed on the pre-solved aim
            // point instead of the raycast contact.
            if (rayHitTargetBody && canPerfectHit)
            {
                hitPoint = absoluteRay.point;
                Head().position = hitPoint;
            }

            if ((int)GlobalData.MyDeviceMode == 0)
            {
                arrowCameraComp.arrowCameraTemplate?.beforeHit();
            }
            else
{
                nextShootFromType();
            }

            raycastHit.transform.GetComponent<TargetBodyNew>().Hit(this, hitPoint,playerIndex);
            return;
        }
        // Out-of-bounds hits end the shot as a miss, immediately in device mode 0 and after 0.8
        // seconds otherwise.
        if (raycastHit.transform.GetComponent<TargetOutBound>())
        {
            if ((int)GlobalData.MyDeviceMode == 0)
            {
                FlyTimeOut();
                return;
            }
            StartCoroutine(delayFlyTimeOut());
            return;
        }
        if ((int)GlobalData.MyDeviceMode == 0)
        {
            arrowCameraComp.arrowCameraTemplate?.beforeHit();
        }
        else
        {
            nextShootFromType();
        }

        // Any other surface counts as a non-target hit and reports 0 to GameController.
        Hit();
        GameController.ins.HitTarget(0, -1);

        hitType = HitType.NotTarget;
        // Double-player scenes and the standalone or platform-B configuration play the miss cheer;
        // every other setup plays the arrow-enter sound.
        if (SceneManager.GetActiveScene().name == "GameDouble" || SceneManager.GetActiveScene().name == "InfraredGameDouble")
        {
            AudioMgr.ins.PlayCheer(false);
            return;
        }
        if (CommonConfig.StandaloneModeOrPlatformB)
        {
            AudioMgr.ins.PlayCheer(false);
            return;
        }
        AudioMgr.ins.PlayArrowEnter();

    }

    /// <summary>
    /// Stops flight by setting isHit, switches the cyclone and trail off and the impact effect on,
    /// and lights up only this arrow's light after clearing all others.
    /// </summary>
    public void Hit()
    {
        isHit = true;
        if (GameDebug.ins)
            GameDebug.ins.ShowRes(absoluteRay.point, Head().position);
        activeEffectCyclone(false);
        activeEffectBomb(true);
        activeEffectTrail(false);
        ArrowLightSick.RecoveryAll();
        GetComponentInChildren<ArrowLightSick>().Hit();
    }

    public void nextShootFromType()
    {
        // Local and online PK modes wait one second before the next shot; all other modes continue
        // at once.
        if (GlobalDataTemp.pkMatchType == PKMatchType.LocalPK || GlobalDataTemp.pkMatchType == PKMatchType.OnlinePK)
        {
            StartCoroutine(delayNectShoot());
            return;
        }
        nextShoot();
    }

    IEnumerator delayNectShoot()
    {
        yield return new WaitForSeconds(1);
        nextShoot();
    }

    [NonSerialized]
    public bool hasDoneNextShoot = false;
    [NonSerialized]
    public string[] hitTargetAnimalInfo;

    public void nextShoot()
    {
        // The timeout and hit paths can both reach this, so the flag makes it run once per arrow.
        if (hasDoneNextShoot)
            return;
        hasDoneNextShoot = true;
        onDoNextShoot?.Invoke();

        // Cleanup failures are logged and swallowed, so readyShoot still runs and the game can
        // continue.
        try
        {
            if (AimHandler.ins)
                AimHandler.ins.Ban9AxisCalculate(false);

            if (rayHitTargetBody)
                rayHitTargetBody.transform.Find("RedCircle").gameObject.SetActive(false);
            ArrowLightSick.RecoveryAll();
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message + "\n" + e.StackTrace);
        }

        armBow.readyShoot();
    }

    void UpdateRotate()
    {
        // Spins the head 1400 degrees per second about its local z axis.
        Head().Rotate(rotateV3 * Time.deltaTime, Space.Self);
    }

    public void activeEffectCyclone(bool value)
    {
        transform.Find("Head/EF_kuosanquan").gameObject.SetActive(value);
        if (!value)
            return;
        ParticleSystemRenderer pr1 = transform.Find("Head/EF_kuosanquan/kuosan").GetComponent<ParticleSystemRenderer>();
        ParticleSystemRenderer pr2 = transform.Find("Head/EF_kuosanquan/kuosan (1)").GetComponent<ParticleSystemRenderer>();
        // Both particle renderers are tweened over 0.6 seconds, with min and max kept equal: the
        // first to size 0.4, the second to 0.8.
        DOTween.To(() => pr1.minParticleSize, (float a) =>
         {
             pr1.minParticleSize = a;
             pr1.maxParticleSize = a;
         }, 0.4f, 0.6f);
        DOTween.To(() => pr2.minParticleSize, (float a) =>
        {
            pr2.minParticleSize = a;
            pr2.maxParticleSize = a;
        }, 0.8f, 0.6f);
    }

    void activeEffectBomb(bool value)
    {
        transform.Find("Head/EF_baodian").gameObject.SetActive(value);
    }

    void activeEffectTrail(bool value)
    {

        if ((int)GlobalData.MyDeviceMode == 0)
        {
            transform.Find("EF_tuowei").gameObject.SetActive(value);
            // The trail lifetime is inversely proportional to speed, so the trail stays about 1.6
            // units long whatever the speed.
            transform.Find("EF_tuowei/Trail").GetComponent<TrailRenderer>().time = (1.6f / mySpeed);
        }
        else
        {
            StartCoroutine(showTrail(value));
        }
    }

    IEnumerator showTrail(bool value)
    {
        transform.Find("EF_tuowei_bullet").gameObject.SetActive(value);
        // The flame child is enabled one frame after its parent.
        yield return new WaitForEndOfFrame();
        transform.Find("EF_tuowei_bullet/GB_flame_FX_1").gameObject.SetActive(true);
    }
}
