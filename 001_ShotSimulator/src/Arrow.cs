/*
 * Moves one fired arrow from launch to impact, then hands control back to the bow for the next
 * shot. Awake adds the arrow to a shared set and pauses the game mode's time counting. Start
 * scales the speed, marks the aimed target and picks one of two flight models: a timed curve
 * toward a chosen end point (Game scene on AirBow), or a launch angle solved from projectile
 * motion. Each Update moves the arrow and casts from its previous position to its new one, and the
 * first hit goes to OnHitAnyInFlyLogic for scoring. nextShoot runs at most once per arrow; it
 * resumes timing and asks the game mode whether the bow may reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using USEL;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class Arrow : MonoBehaviour
{
    /// <summary>
    /// Shared by all arrows: 60 real-size units converted to game units. Start copies it into
    /// mySpeed before any per-shot scaling.
    /// </summary>
    public static float speed = GameMgr.RealSizeToGameSize(60f);

    /// <summary>
    /// Multiplies the flight timer in the curve model. It stays 1 unless Awake takes
    /// ArmBow.ins.slowFactor, and InitFlyLogic_Parabola replaces it with notSlowFactor when the
    /// shot is shortened.
    /// </summary>
    private float currentSlowFactor = 1;

    public AnimationCurve speedCurve = AnimationCurve.Linear(0, 1, 1, 1.5f);

    /// <summary>
    /// Holds every live arrow: added in Awake, removed in OnDestroy.
    /// </summary>
    public static HashSet<Arrow> arrowSet = new HashSet<Arrow>();

    /// <summary>
    /// FixedUpdate adds to this only while the arrow is not hit and the value is not negative; past
    /// 14 seconds the flight times out.
    /// </summary>
    [NonSerialized] public float flyTime;

    [NonSerialized] public bool isHit = false;

    [NonSerialized] public float mySpeed;

    [NonSerialized] public ArmBow armBow;

    [NonSerialized] public Vector3 shootOutPosition;

    /// <summary>
    /// Aim raycast result set by the shooter before Start. Its point is the flight end point and
    /// the spot a perfect hit snaps to.
    /// </summary>
    [NonSerialized] public RaycastHit absoluteRay;

    /// <summary>
    /// Used only by the curve model, as the end point when absoluteRay hit nothing.
    /// </summary>
    [NonSerialized] public RaycastHit absoluteRayDef;

    /// <summary>
    /// An absolute value below 0.001 counts as zero and enables a perfect hit.
    /// </summary>
    [NonSerialized] public float offsetAngle;

    /// <summary>
    /// Target Euler angles; SetUpBeforFly compares them with the current rotation to get the pitch
    /// and yaw corrections.
    /// </summary>
    [NonSerialized] public Vector3 finalAngleAfterOffset;

    private TargetBody rayHitTargetBody;

    /// <summary>
    /// When true and a TargetBody was aimed at, a target hit reports the aimed point instead of the
    /// cast point.
    /// </summary>
    private bool canPerfectHit = false;

    /// <summary>
    /// Set with 50% chance when the aimed target's distance rounds to 50 or more.
    /// </summary>
    [NonSerialized] public bool canUseSideCamera = false;
    [NonSerialized] public bool canUserLockCamera = false;

    [NonSerialized] public ArrowCamera arrowCameraComp;

    public Action onDoNextShoot;

    [NonSerialized] public int hitType = HitType.None;

    /// <summary>
    /// UpdateRotate spins the head at 1400 degrees per second about its local z axis.
    /// </summary>
    private Vector3 rotateV3 = new Vector3(0, 0, 1400f);

    private bool isInGameScene = false;
    /// <summary>
    /// Written by CalculateParabolaAngle: false when the target can't be reached at mySpeed.
    /// parabolaAngleInRadian is the launch pitch that UpdateFlyLogic flies.
    /// </summary>
    private bool hasParabolaAngle;
    private float parabolaAngleInRadian;

    public ArrowSync.SyncData outputSyncData;

    public float minFlyDuration = 0.2f; // 最快可变为这个值
    /// <summary>
    /// Caps the curve model's flight time. A longer computed flight is shortened and switched to
    /// falling.
    /// </summary>
    public float maxFlyDuration = 2f;
    public float maxAirTime = 3f; // 上限
    /// <summary>
    /// minHeight and maxHeightFactor bound the arc's peak height, which is interpolated by
    /// distance/70. Lerp clamps, so 70 units or more gives maxHeightFactor.
    /// </summary>
    public float minHeight = 0.3f;
    public float maxHeightFactor = 1f; // 最大高度比例
    
    /// <summary>
    /// Half of this length offsets the collision cast from the arrow's pivot to its head.
    /// </summary>
    public float arrowLength = 1.7f;

    private void Awake()
    {
        arrowSet.Add(this);

        // Time counting is paused while this arrow is in flight; nextShoot or OnDestroy resumes
        // it.
        GameMgr.ins.gameMode.PauseTimeCounting(this);

        transform.Find("Head/_hunse_jian").gameObject.layer = LayerMask.NameToLayer("Default");
        
        // isInGameScene selects the flight model in both Start and Update.
        if (SceneManager.GetActiveScene().name == "Game" && GlobalData.MyDeviceMode == DeviceMode.AirBow)
        {
            isInGameScene = true;
            currentSlowFactor = ArmBow.ins.slowFactor;
        }
        else
        {
            isInGameScene = false;
        }
    }

    private void OnDestroy()
    {
        arrowSet.Remove(this);
        // Guarded so no resume call is made when GameMgr.ins is absent.
        if (GameMgr.ins)
        {
            GameMgr.ins.gameMode.ResumeTimeCounting(this);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Per-arrow speed. On AirBow with the assist UI it is multiplied by shootScaleValue, and
        // Billboard gets the unscaled speed and the scale separately.
        mySpeed = speed;
        // 显示射箭速度
        Billboard.ins?.SetArrowSpeed(speed);
        if (GameAssistUI.ins && GlobalData.MyDeviceMode == DeviceMode.AirBow)
        {
            mySpeed *= GameAssistUI.ins.shootScaleValue;
            Billboard.ins?.SetArrowSpeedScale(GameAssistUI.ins.shootScaleValue);
        }

        // Reads GameAssistUI.ins guarded, like the check above.
        Debug.Log($"Speed:{speed},mySpeed:{mySpeed},shootScaleValue :{(GameAssistUI.ins ? GameAssistUI.ins.shootScaleValue.ToString() : "none")}");
        
        // 显示射箭速度
        Billboard.ins?.ShowSpeed();

        // Online PK with game type 9 stores the displayed speed text so the game mode can send it.
        if (GlobalData.pkMatchType == PKMatchType.OnlinePK && GameMgr.gameType == 9)
        {
            (GameMgr.ins.gameMode as PKGameMode_OnlinePK).shootSpeedWillSend = Billboard.ins.GetShootSpeedText();
        }

        // Only an aim ray that hit a TargetBody enables the lock camera and the red circle marker.
        if (absoluteRay.transform)
        {
            rayHitTargetBody = absoluteRay.transform.GetComponent<TargetBody>();
            if (rayHitTargetBody)
            {
                //是目标
                canUserLockCamera = true;
                Transform redCircle = rayHitTargetBody.transform.Find("RedCircle");
                redCircle.gameObject.SetActive(true);

                // Puts the circle at the aimed point, moved 0.001 units against its own forward so
                // it sits just off the surface.
                redCircle.position = -redCircle.transform.forward * 0.001f + absoluteRay.point;

                if (GlobalData.MyDeviceMode == DeviceMode.Gun)
                {
                    // In Gun mode the Crater child is aligned with the circle's rotation.
                    transform.Find("Crater").rotation = redCircle.rotation;
                }

            }
        }

        if (isInGameScene)
        {
            InitFlyLogic_Parabola();
        }
        else
        {
            SetUpBeforFly();
        }

        //启用箭摄像机
        if (GlobalData.MyDeviceMode == DeviceMode.AirBow)
        {
            // On AirBow the child camera is activated and given an ArrowCamera linked back to this
            // arrow. The AirBow hit branches rely on arrowCameraComp being set here.
            var myCamera = transform.Find("Camera");
            myCamera.gameObject.SetActive(true);
            arrowCameraComp = myCamera.gameObject.AddComponent<ArrowCamera>();
            arrowCameraComp.arrow = this;
        }

        activeEffectTrail(true);
    }

    /// <summary>
    /// Sets the launch pitch for UpdateFlyLogic. Pitch and yaw corrections are the gaps to
    /// finalAngleAfterOffset, scaled by the debug scale when present, otherwise by
    /// armBow.shootOffsetAngleScale. With a ray hit, the solved parabola angle is used only when it
    /// lies within 5 degrees of the aim pitch. With no ray hit, the arrow aims 100 units straight
    /// ahead at its current pitch.
    /// </summary>
    private void SetUpBeforFly()
    {
        float _currentAngle = FormatAngleX(transform.eulerAngles.x);
        float offsetAngle = 5; // 箭的角度最大偏移
        float finalAngle = _currentAngle;
        float changeAngle = FormatAngleX(finalAngleAfterOffset.x) - _currentAngle;
        // Yaw gap wrapped into range: 350 - 10 = 340 becomes -20.
        float changeAngle2 = FormatAngleY(finalAngleAfterOffset.y - transform.eulerAngles.y);

        if (DebugArrowOffsetAngle.ins)
        {
            changeAngle *= DebugArrowOffsetAngle.ins.GetOffsetScaleValue();
            changeAngle2 *= DebugArrowOffsetAngle.ins.GetOffsetScaleValue();
        }
        else
        {
            changeAngle *= armBow.shootOffsetAngleScale;
            changeAngle2 *= armBow.shootOffsetAngleScale;
        }
        
        DebugArrowOffsetAngle2.ins?.SetOffsetAngles(changeAngle,changeAngle2);
        
        if (absoluteRay.transform)
        {
            bool willChangeAngle = false;
            Debug.Log($"射出位置：{shootOutPosition} 目标位置：{absoluteRay.point} 名字： {absoluteRay.collider.name}");
            CalculateParabolaAngle(absoluteRay.point);
            // True only when the hit object's layer is exactly "Target".
            bool r = IsTargetLayer(absoluteRay.transform.gameObject);
            if (hasParabolaAngle == false)
            {
                if (r == true)
                {
                    AimLoadChecker.ins?.ShowOutTip();
                }
            }
            else
            {
                //求出来的是弧度，需要转成角度
                var targetAngle = (parabolaAngleInRadian) / Mathf.PI * 180;
                // Example: solved 12 degrees, aim 9 degrees, gap 3 < 5, so finalAngle = 12 +
                // changeAngle, clamped to ±89.
                if (Mathf.Abs(targetAngle - _currentAngle) < offsetAngle)
                {
                    finalAngle = Mathf.Clamp(targetAngle + changeAngle, -89, 89);
                    willChangeAngle = true;

                    if (Math.Abs(this.offsetAngle)<0.001)
                    {
                        canPerfectHit = true;
                    }


                    if (rayHitTargetBody && Mathf.RoundToInt(rayHitTargetBody.GetDistance()) >= 50 &&
                        Random.value < 0.5f)
                    {
                        canUseSideCamera = true;
                    }
                }
                else
                {
                    // Out of tolerance: the arrow is raised 5 degrees above its aim instead. The
                    // out tip is shown only when aiming at the Target layer.
                    finalAngle = Mathf.Clamp(_currentAngle + offsetAngle, -89, 89);
                    if (r == true)
                    {
                        AimLoadChecker.ins?.ShowOutTip();
                    }
                }
            }

            finalPoint = absoluteRay.point;

            if (willChangeAngle)
            {
                // Turns the direction to the end point about world up by the yaw correction,
                // pivoting on the arrow's position. LookAt then faces the arrow along it;
                // UpdateFlyLogic uses only the horizontal part of finalPoint.
                Vector3 oldPoint = transform.position;
                Vector3 oldDir = finalPoint - oldPoint;

                oldDir = Quaternion.AngleAxis(changeAngle2, Vector3.up) * oldDir;
                finalPoint = oldPoint + oldDir;

                transform.LookAt(finalPoint);
            }
        }
        else
        {
            finalPoint = transform.position + transform.forward * 100;
        }
        

        //弧度
        parabolaAngleInRadian = (finalAngle / 180f) * Mathf.PI;
    }

    /// <summary>
    /// Converts Unity's x rotation, where positive tilts down, into pitch with up positive: 350
    /// gives 10, 20 gives -20.
    /// </summary>
    private float FormatAngleX(float value)
    {
        if (value > 180)
        {
            value = 360 - value;
        }
        else
        {
            value = -value;
        }

        return value;
    }
    
    /// <summary>
    /// Wraps a difference lying beyond ±180 by one turn; exactly ±180 and anything inside is
    /// returned unchanged.
    /// </summary>
    private float FormatAngleY(float value)
    {
        if (Mathf.Abs(value) > 180)
        {
            if (value < 0)
            {
                return 360 + value;
            }
            else if (value > 0)
            {
                return value - 360;
            }
        }

        return value;
    }

    private bool IsTargetLayer(GameObject gameObject)
    {
        // The single-bit mask of the object's layer must equal the Target mask exactly. If that
        // layer doesn't exist, GetMask gives 0 and this is always false.
        return (1 << gameObject.layer) == LayerMask.GetMask("Target");
    }

    public Transform Head()
    {
        // Looked up by name on every call.
        return transform.Find("Head");
    }

    /**
     * 计算抛物线角度
     * https://baike.baidu.com/item/%E6%8A%9B%E7%89%A9%E7%BA%BF%E8%BF%90%E5%8A%A8/6214768
     */
    private void CalculateParabolaAngle(Vector3 destination)
    {
        // Only horizontal distance counts. With u = tan(angle), the path y = d·u + g'(1 + u²)
        // gives a quadratic, where g' = 0.5·gravity.y·d²/v². Example: d = 10, v = 20, gravity
        // -9.81, height 0 gives g' = -1.226 and discriminant 93.99. The roots are 0.124 (7.1
        // degrees) and 8.03 (82.9 degrees).
        float dist = Vector2.Distance(new Vector2(destination.x, destination.z),
            new Vector2(transform.position.x, transform.position.z));
        float height = destination.y - transform.position.y;

        float g = 0.5f * Physics.gravity.y * Mathf.Pow(dist, 2) / Mathf.Pow(this.mySpeed, 2);
        float b = dist;
        float c = g - height;

        // A negative discriminant means no angle reaches the destination at this speed.
        if (Mathf.Pow(b, 2) - 4 * g * c < 0)
        {
            //无角度
            hasParabolaAngle = false;
            return;
        }

        hasParabolaAngle = true;

        float v1 = (-b + Mathf.Pow((Mathf.Pow(b, 2) - 4 * g * c), 0.5f)) / (2 * g);
        float v2 = (-b - Mathf.Pow((Mathf.Pow(b, 2) - 4 * g * c), 0.5f)) / (2 * g);

        float a1 = Mathf.Atan(v1);
        float a2 = Mathf.Atan(v2);

        // Min keeps the flatter of the two trajectories, 7.1 degrees in the example above.
        parabolaAngleInRadian = Mathf.Min(a1, a2);
    }

    // FixedUpdate is called once per fixed interval
    void FixedUpdate()
    {
        // Counts only in flight; Hit sets isHit and stops the count.
        if (!isHit && flyTime >= 0)
        {
            //飞行时间更新
            flyTime += Time.deltaTime;

            if (flyTime > 14f)
            {
                Debug.Log("flyTime:" + flyTime);
                FlyTimeOut();
            }
        }
    }

    /**
     * 更新
     */
    // Update is called once per frame
    void Update()
    {
        if (isInGameScene)
        {
            UpdateFlyLogic_Parabola();
        }
        else
        {
            UpdateFlyLogic();
        }


        if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
        {
            if (outputSyncData == null)
            {
                outputSyncData = new ArrowSync.SyncData();
            }
            // Online PK refreshes the sync snapshot from this arrow every frame, after the move;
            // the snapshot is created on first use.
            outputSyncData.SetData(this);
        }
    }

    private IEnumerator delayFlyTimeOut()
    {
        // Non-AirBow out-of-bounds hits wait 0.8 seconds before timing out.
        yield return new WaitForSeconds(0.8f);
        FlyTimeOut();
    }

    /// <summary>
    /// Ends a flight with no score. Destroy runs at frame end, so the code after it still runs on
    /// this instance.
    /// </summary>
    private void FlyTimeOut()
    {
        if (arrowCameraComp != null)
        {
            var targetLock = arrowCameraComp.arrowCameraTemplate as ArrowCameraTemplate_targetLock;
            if (targetLock != null)
            {
                // Per the existing note, the camera object is destroyed early only when the lock
                // template is not already in its deleting phase.
                if (!targetLock.IsDeleting) //是否是回程阶段，是的话就不用删除（因为会自动删除）
                {
                    Destroy(arrowCameraComp.gameObject); //提前
                }
            }
        }

        Destroy(gameObject);

        //接下来的飞行时间，则认为超时，没击中绿环
        GameMgr.ins.gameMode.HitTarget(0); // 调用1次就可以计算结果了

        AudioMgr.ins.PlayCheer(false);
        nextShoot();
    }

    /// <summary>
    /// Closed-form projectile motion from shootOutPosition: horizontal distance v·cos(angle)·t
    /// along the horizontal direction to finalPoint, height v·sin(angle)·t + ½·g·t². Example: 10
    /// degrees, v = 20, t = 0.5 gives 9.85 forward and 0.51 up. The slow factor is not applied
    /// here.
    /// </summary>
    private void UpdateFlyLogic()
    {
        if (isHit)
        {
            return;
        }
        
        logicFlyTime += Time.deltaTime;
        
        Vector3 aimTargetWorldPos = finalPoint;
        
        float horizontalSpeed = Mathf.Cos(parabolaAngleInRadian) * mySpeed;
        
        // 当前时间
        float currentTime = logicFlyTime;
        
        // 计算竖直方向速度
        float currentVerticalSpeed = Mathf.Sin(parabolaAngleInRadian) * mySpeed + Physics.gravity.y * currentTime;
        
        // 计算竖直方向偏移
        float verticalOffset = Mathf.Sin(parabolaAngleInRadian) * mySpeed * currentTime + 
                              0.5f * Physics.gravity.y * Mathf.Pow(currentTime, 2);
        
        // 计算当前水平偏移
        float horizontalOffset = horizontalSpeed * currentTime;
        
        // 计算水平方向单位向量，忽略竖直分量
        Vector3 horizontalDirection = new Vector3(
            aimTargetWorldPos.x - shootOutPosition.x, 0, aimTargetWorldPos.z - shootOutPosition.z).normalized;
        
        // 计算当前水平位置
        Vector3 currentHorizontalPosition = horizontalDirection * horizontalOffset;
        
        // 计算当前竖直位置
        float currentVerticalPosition = verticalOffset;
        
        // 合并水平和竖直位置
        Vector3 currentPosition = shootOutPosition + new Vector3(
            currentHorizontalPosition.x, currentVerticalPosition, currentHorizontalPosition.z);
        
        // The position before the move is kept so the raycast covers the whole step.
        Vector3 positionPrev = transform.position;
        
        // 飞行箭矢位置
        transform.position = currentPosition; 
        
        // 飞行箭矢朝向
        Vector3 eulerAngles = transform.eulerAngles;
        // Pitch from the velocity components; in the example, vy = -1.43 against 19.70 gives
        // -4.15. It is negated because Unity's positive x tilts the nose down.
        float angle = Mathf.Atan(currentVerticalSpeed / horizontalSpeed) / Mathf.PI * 180;
        eulerAngles.x = -angle;
        transform.eulerAngles = eulerAngles;
        
        
        // 获取当前位置和目标位置
        Vector3 startPoint = positionPrev;
        // A hit snaps the arrow to the contact point before the hit is handled.
        Vector3 endPoint = currentPosition;

        // 计算射线距离
        float rayDistance = Vector3.Distance(startPoint, endPoint);

        // 检测是否命中
        if (Physics.Raycast(new Ray(startPoint, endPoint - startPoint), out RaycastHit hitInfo2, rayDistance))
        {
            // 如果有碰撞，直接定位到碰撞点
            transform.position = hitInfo2.point;
            
            if (ArrowTraceDebug.ins)
            {
                ArrowTraceDebug.ins.OnArrowUpdate(this);
            }

            // 处理碰撞逻辑
            OnHitAnyInFlyLogic(hitInfo2);
        }
        else
        {
            if (ArrowTraceDebug.ins)
            {
                ArrowTraceDebug.ins.OnArrowUpdate(this);
            }
        }
    }

    # region 飞行相关

    /// <summary>
    /// Elapsed time for UpdateFlyLogic.
    /// </summary>
    private float logicFlyTime; // 运行时间

    /// <summary>
    /// Both flight models aim here, and the curve model may pull it closer.
    /// </summary>
    private Vector3 finalPoint; // 飞行终点
    public float flyDuration; // 飞行时间
    public float maxHeight; // 中点高度

    /// <summary>
    /// Curve-model clock, advanced by the slow factor.
    /// </summary>
    private float flyTimer;
    
    /// <summary>
    /// Set when the flight was shortened. After the arc ends, the arrow keeps flying straight until
    /// something is hit.
    /// </summary>
    private bool isFalling = false; // 假箭头

    [NonSerialized] public Transform raycastHitTransform;
    
    /// <summary>
    /// Six strings filled on an animal hit: online id, part index, local position and rotation,
    /// then world position and rotation.
    /// </summary>
    [NonSerialized] public string[] hitTargetAnimalInfo;
    /// <summary>
    /// Guards nextShoot so the several paths that reach it act only once.
    /// </summary>
    [NonSerialized] public bool hasDoneNextShoot = false;

    /// <summary>
    /// Picks the end point from the aim ray, then the fallback ray, then 100 units ahead, and sets
    /// the duration as distance / mySpeed. Example: 90 units at speed 30 takes 3 seconds, which is
    /// above 2. The end point is then pulled to 2/3 of the way (60 units), falling starts and
    /// perfect hits are disabled. maxHeight uses the unshortened distance: 90/70 clamps to
    /// maxHeightFactor.
    /// </summary>
    public void InitFlyLogic_Parabola()
    {
        // 初始化飞行参数
        if (absoluteRay.transform)
        {
            if (Math.Abs(offsetAngle)<0.001)
            {
                canPerfectHit = true;
            }

            if (rayHitTargetBody && Mathf.RoundToInt(rayHitTargetBody.GetDistance()) >= 50 &&
                Random.value < 0.5f)
            {
                canUseSideCamera = true;
            }

            finalPoint = absoluteRay.point;
        }
        else if(absoluteRayDef.transform)
        {
            finalPoint = absoluteRayDef.point;
        }
        else
        {
            finalPoint = transform.position + transform.forward * 100;
        }

        // 根据飞行速度和距离计算飞行时间
        float distance = Vector3.Distance(shootOutPosition, finalPoint);
        float calculatedFlyDuration = distance / mySpeed;
        
        if (calculatedFlyDuration <= maxFlyDuration)
        {
            flyDuration = calculatedFlyDuration;
        }
        else
        {
            flyDuration = maxFlyDuration;
            float durationRatio = maxFlyDuration / calculatedFlyDuration;
            finalPoint = shootOutPosition + (finalPoint - shootOutPosition) * durationRatio; // 缩短飞行距离
            isFalling = true; // 开始下坠
            
            currentSlowFactor = ArmBow.ins.notSlowFactor;
            canPerfectHit = false;
            AimLoadChecker.ins?.ShowOutTip();
        }
        
        maxHeight = Mathf.Lerp(minHeight, maxHeightFactor, distance / 70); // 高度插值

        flyTimer = 0f;
        isHit = false;
        
        // 设置箭头刚体射出位置
        transform.position = shootOutPosition;
    }

    private void UpdateFlyLogic_Parabola()
    {
        if (isHit)
        {
            return;
        }
        
        // The curve is driven by time alone, scaled by the slow factor.
        flyTimer += Time.deltaTime * currentSlowFactor;

        float t = Mathf.Clamp01(flyTimer / flyDuration);
        // Progress goes through the bow's custom curve and is clamped to 0..1.
        float upProcess = Mathf.Clamp01(ArmBow.ins.customCurveArrow.Evaluate(t));

        Vector3 groundPos = Vector3.Lerp(shootOutPosition, finalPoint, upProcess);
        // The bump 4p(1 - p)·maxHeight is 0 at both ends and maxHeight at p = 0.5; p = 0.25 gives
        // 0.75·maxHeight. It is added to a straight height lerp between start and end.
        float parabolaY = 4 * upProcess * (1 - upProcess) * maxHeight;
        Vector3 position = new Vector3(groundPos.x, Mathf.Lerp(shootOutPosition.y, finalPoint.y, upProcess) + parabolaY,
            groundPos.z);

        Vector3 previousPos = transform.position;

        // Once a shortened arc finishes, the arrow moves along its forward at twice mySpeed, still
        // scaled by the slow factor.
        if (isFalling && upProcess == 1f)
        {
            // 下坠飞行
            Vector3 fallDelta = transform.forward * mySpeed * 2f * Time.deltaTime * currentSlowFactor;
            position = transform.position + fallDelta;
        }

        transform.position = position;

        // 朝向运动方向
        Vector3 direction = (position - previousPos).normalized;
        // When the arrow didn't move, for example resting at the end point, the previous facing is
        // kept instead of normalizing a zero vector.
        if (direction.sqrMagnitude > 0.0001f)
        {
            transform.forward = direction;
        }
        
        // 世界方向
        Vector3 forwardWorld = transform.forward * arrowLength * 0.5f;
        
        // 射线检测（当前位置到新位置）
        //由于以箭中心来看坐标位置需要调用沿方向向量的偏移才是真正的头部位置   箭原点（箭的一半长度） 和 头部位置（箭的整体长度）
        Vector3 origin = previousPos + forwardWorld;
        Vector3 endPos = position + forwardWorld;
        
        // 可视化箭头轨迹（青色）
        Debug.DrawLine(shootOutPosition, position, Color.cyan, 2f);
        
        // 可视化射线碰撞检测（绿色）
        Debug.DrawLine(origin, endPos, Color.green, 0.1f);
        
        if (Physics.Linecast(origin, endPos, out RaycastHit hit))
        {
            //碰撞到后，保持头部位置在碰撞点   头部位置  减去  设置成箭的一半长度  就等于中心位置
            transform.position = hit.point - forwardWorld;
            Debug.DrawLine(origin, hit.point, Color.red, 2f);
            
            
            if (ArrowTraceDebug.ins)
            {
                ArrowTraceDebug.ins.OnArrowUpdate(this);
            }

            // 处理命中标靶等逻辑
            OnHitAnyInFlyLogic(hit);
            // Clears falling so no further straight-line movement is applied.
            isFalling = false;
        }
        else
        {
            if (ArrowTraceDebug.ins)
            {
                ArrowTraceDebug.ins.OnArrowUpdate(this);
            }
        }
    }
    
    /// <summary>
    /// Classifies the hit by object name or component: exactly "TargetBody", a name starting
    /// "TargetAnimalPart", a TargetOutBound, or anything else. Only the last two run without the
    /// TargetBody or TargetAnimal component being fetched.
    /// </summary>
    private void OnHitAnyInFlyLogic(RaycastHit raycastHit)
    {
        string collisionObjName = raycastHit.transform.gameObject.name;
        
        //修改为穿透碰撞器，但是终止掉
        Head().position = raycastHit.point;

        // Everything except the target body is parented to the hit object's parent, so the arrow
        // moves with it.
        if (collisionObjName != "TargetBody")
        {
            //如果是绿环，则另外再算

            //粘贴处理
            transform.SetParent(raycastHit.transform.parent);
        }

        // Stored before the animal branch, which looks this transform up in the animal's part
        // list.
        raycastHitTransform = raycastHit.transform;

        if (collisionObjName == "TargetBody")
        {
            //绿环
            Vector3 hitPoint = raycastHit.point;

            if (rayHitTargetBody && canPerfectHit)
            {
                // A perfect hit reports and shows the aimed point rather than where the cast met
                // the collider.
                hitPoint = absoluteRay.point;
                Head().position = hitPoint;
            }

            // AirBow hands the hit to the camera template; other modes go to the next shot, after
            // 1 second in PK.
            if (GlobalData.MyDeviceMode == DeviceMode.AirBow)
            {
                arrowCameraComp.arrowCameraTemplate?.beforeHit();
            }
            else
            {
                nextShootFromType();
            }

            raycastHit.transform.GetComponent<TargetBody>().Hit(this, hitPoint);
        }
        else if (collisionObjName.StartsWith("TargetAnimalPart"))
        {
            hitType = HitType.Animal;

            Vector3 hitPoint = raycastHit.point;

            // The part name is the text between the first and second underscore:
            // "TargetAnimalPart_Leg" gives "Leg".
            string hitPart = collisionObjName.Split('_')[1];
            if (GlobalData.MyDeviceMode == DeviceMode.AirBow)
            {
                arrowCameraComp.arrowCameraTemplate?.beforeHit();
            }
            else
            {
                nextShootFromType();
            }

            var ta = raycastHit.transform.GetComponentInParent<TargetAnimal>();
            ta.OnHit(this, hitPoint, hitPart);
            AudioMgr.ins.PlayArrowEnter();

            // Filled after OnHit, from the arrow's transform values at this point.
            hitTargetAnimalInfo = new[]
            {
                ta.GetOnlineID().ToString(),
                ta.targetAnimalParts.IndexOf(raycastHitTransform).ToString(),
                SyncDataUtil.Vec3ToStr(this.transform.localPosition),
                SyncDataUtil.QuatToStr(this.transform.localRotation),
                SyncDataUtil.Vec3ToStr(this.transform.position),
                SyncDataUtil.QuatToStr(this.transform.rotation)
            };
        }
        else if (raycastHit.transform.GetComponent<TargetOutBound>())
        {
            // 碰撞出界
            if (GlobalData.MyDeviceMode == DeviceMode.AirBow)
            {
                // AirBow times out at once; other modes wait 0.8 seconds.
                FlyTimeOut();
            }
            else
            {
                StartCoroutine(delayFlyTimeOut());
            }
        }
        else
        {
            //穿透碰撞到了其他目标，停止

            if (GlobalData.MyDeviceMode == DeviceMode.AirBow)
            {
                arrowCameraComp.arrowCameraTemplate?.beforeHit();
            }
            else
            {
                nextShootFromType();
            }

            // Any other object stops the arrow, scores 0 and is marked NotTarget. The sound
            // depends on the scene and the platform setting.
            Hit();

            GameMgr.ins.gameMode.HitTarget(0);

            hitType = HitType.NotTarget;

            if (SceneManager.GetActiveScene().name == "Game")
            {
                AudioMgr.ins.PlayCheer(false);
            }
            else
            {
                if (CommonConfig.StandaloneModeOrPlatformB)
                {
                    AudioMgr.ins.PlayCheer(false);
                }
                else
                {
                    AudioMgr.ins.PlayArrowEnter();
                }
            }
        }
    }
    
    public void Hit()
    {
        // isHit stops both flight updates and the flight-time count.
        isHit = true;

        if(GameDebug.ins)
        {
            GameDebug.ins.ShowRes(absoluteRay.point, Head().position);
        }

        activeEffectCyclone(false);
        activeEffectBomb(true);

        activeEffectTrail(false);

        // All light sticks are reset before the child one registers its hit.
        ArrowLightSick.RecoveryAll();
        GetComponentInChildren<ArrowLightSick>().Hit();
    }

    public void nextShootFromType()
    {
        // PK matches wait 1 second before the next shot; others proceed at once.
        if (GlobalDataTemp.pkMatchType == PKMatchType.LocalPK ||
            GlobalDataTemp.pkMatchType == PKMatchType.OnlinePK)
        {
            StartCoroutine(delayNectShoot());
        }
        else
        {
            nextShoot();
        }
    }

    private IEnumerator delayNectShoot()
    {
        yield return new WaitForSeconds(1f);
        nextShoot();
    }

    public void nextShoot()
    {
        if (hasDoneNextShoot)
        {
            return;
        }
        // Set before anything else so re-entry from another path returns early.
        hasDoneNextShoot = true;
        
        GameMgr.ins.gameMode.ResumeTimeCounting(this);
        onDoNextShoot?.Invoke();
        
        // Cleanup failures are logged and don't stop the turn from advancing.
        try
        {
            //清除禁用数组
            if(AimHandler.ins)
            {
                AimHandler.ins.Ban9AxisCalculate(false);
            }

            if (rayHitTargetBody)
            {
                rayHitTargetBody.transform.Find("RedCircle").gameObject.SetActive(false);
            }

            ArrowLightSick.RecoveryAll();
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message+ "\n" + e.StackTrace);
        }

        // The bow reloads only when the game mode allows another shot.
        if (GameMgr.ins.gameMode.DoNextShoot())
        {
            armBow.readyShoot();
        }
    }

    private void UpdateRotate()
    {
        // Scaled by frame time: a 0.02 second frame turns the head 28 degrees.
        Head().Rotate(rotateV3 * Time.deltaTime, Space.Self);
    }

    #endregion



    #region 特效

    //扩散圈特效
    public void activeEffectCyclone(bool value)
    {
        // When enabled, both renderers tween their particle size to 0.4 and 0.8 over 0.6 seconds,
        // keeping the minimum and maximum equal.
        transform.Find("Head/EF_kuosanquan").gameObject.SetActive(value);
        if (!value)
        {
            return;
        }
        var effRenderer =
            transform.Find("Head/EF_kuosanquan/kuosan").GetComponent<ParticleSystemRenderer>();
        DOTween.To(() => effRenderer.minParticleSize, a =>
        {
            effRenderer.minParticleSize = effRenderer.maxParticleSize = a;
        }, 0.4f, 0.6f);
        var effRenderer1 =
            transform.Find("Head/EF_kuosanquan/kuosan (1)").GetComponent<ParticleSystemRenderer>();
        DOTween.To(() => effRenderer1.minParticleSize, a =>
        {
            effRenderer1.minParticleSize = effRenderer1.maxParticleSize = a;
        }, 0.8f, 0.6f);
    }

    //爆点
    private void activeEffectBomb(bool value)
    {
        transform.Find("Head/EF_baodian").gameObject.SetActive(value);
    }

    //拖尾
    private void activeEffectTrail(bool value)
    {
        if (GlobalData.MyDeviceMode == DeviceMode.AirBow)
        {
            // AirBow prefers the guadiantuowei child when present.
            var trans = transform.Find("guadiantuowei");
            if(trans == null)
            {
                transform.Find("EF_tuowei").gameObject.SetActive(value);
                // Trail time 1.6/mySpeed keeps the trail about 1.6 units long at any speed; speed
                // 40 gives 0.04 seconds.
                transform.Find("EF_tuowei/Trail").GetComponent<TrailRenderer>().time = 1.6f / mySpeed;
            }
            else
            {
                trans.gameObject.SetActive(value);
            }
            
        }
        else
        {
            // Other modes use a coroutine so part of the switch waits for frame end.
            StartCoroutine(showTrail(value));
        }
    }

    IEnumerator showTrail(bool value)
    {
        transform.Find("EF_tuowei_bullet").gameObject.SetActive(value);
        yield return new WaitForEndOfFrame();
        // The inner flame child is set active one frame-end later, whatever value was passed.
        transform.Find("EF_tuowei_bullet/GB_flame_FX_1").gameObject.SetActive(true);
    }

    #endregion

    /// <summary>
    /// Integer codes stored in hitType; Arrow itself assigns Animal and NotTarget.
    /// </summary>
    public class HitType
    {
        public static int None = 0;
        public static int TargetInRing = 1;
        public static int TargetOutRing = 2;
        public static int NotTarget = 4;
        public static int Animal = 5;
    }
}
