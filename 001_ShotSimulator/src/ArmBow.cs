/*
 * Drives the first-person bow or gun. A phase counter steps the arm and bow animations from ready,
 * through the draw, to a held state in which firing is allowed, and each Update starts the
 * matching clip whenever the phase asks for a different one. Animation completion callbacks move
 * the phase forward and resume the game mode's timer. FixedUpdate keeps a short history of camera
 * rotations, and shoot aims from a delayed entry of that history, then spawns the arrow or bullet
 * at the camera with the raycast results and an offset angle. readyShoot must run before a shot,
 * because ADS_fire fires only in phase 2.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

public class ArmBow : MonoBehaviour
{
    //-----------------------------------
    [Header("弓箭飞行时候的参数设置")] [SerializeField] [Tooltip("弓箭飞行部分速度影响曲线")]
    public AnimationCurve customCurveArrow = new AnimationCurve(
        new Keyframe(0.0f, 0.0f),
        new Keyframe(0.7f, 0.6f),
        new Keyframe(1.0f, 1.0f)
    );

    [SerializeField] [Tooltip("相机飞行曲线")] public AnimationCurve customCurveCamera = new AnimationCurve(
        new Keyframe(0.0f, 0.0f),
        new Keyframe(0.7f, 0.6f),
        new Keyframe(1.0f, 1.0f)
    );

    [SerializeField] [Tooltip("弓箭飞行速度")] public float slowFactor = 0.3f;
    [SerializeField] [Tooltip("弓箭未射中靶子的时候飞行速度")] public float notSlowFactor = 0.8f;

    [SerializeField] [Tooltip("相机相对箭的偏移量（Y 是目标靶叠加值 目标Y + Y = 相机高度）")]
    public Vector3 offsetFromArrow = new Vector3(0, 0.8f, -2.5f);

    [SerializeField] [Tooltip("到达终点时候的最终值")] public Vector3 offsetFromArrowEnd = new Vector3(0, 0.8f, -2.5f);

    //-----------------------------------

    public HashSet<TargetBody> validTargets = new HashSet<TargetBody>();

    [SerializeField] private AnimationPlayer AP_arm;
    [SerializeField] private AnimationPlayer AP_bow;

    [SerializeField] public GameObject arrow;

    [SerializeField] public GameObject bullet;
    [SerializeField] private GameObject armObj;
    [SerializeField] private GameObject bowObj;

    private BowCamera _bowCamera;
    /// <summary>
    /// Cached parent lookup. Unity's bool check on the cached field makes it search again after
    /// that camera is destroyed.
    /// </summary>
    private BowCamera bowCamera => _bowCamera ? _bowCamera : (_bowCamera = GetComponentInParent<BowCamera>());

    /// <summary>
    /// Ring of the last six fixed-step camera rotations, newest at index 0 and oldest at index 5.
    /// </summary>
    Quaternion[] cameraRotations = new Quaternion[6];

    public const float localPosZ = -0.1f;

    /// <summary>
    /// Delay depth into cameraRotations set in Awake (0, 2 or 5), so 5 - shootBackTime always stays
    /// within 0..5.
    /// </summary>
    [NonSerialized] public int shootBackTime;
    [NonSerialized] public float shootOffsetAngleScale;

    [NonSerialized] public bool banReady;
    [NonSerialized] public bool banShoot;
    [NonSerialized] public bool banLogic;

    /// <summary>
    /// -1 idle, 0 ready clip, 1 drawing, 2 held and able to shoot, 3 released.
    /// </summary>
    [NonSerialized] public int phase = -1;
    int arm_ani_index_cur = -1;
    int bow_ani_index_cur = -1;

    int cameraRotationHasRecordCount;

    void UpdatePhase()
    {
        // Nothing plays until readyShoot has set phase 0.
        if (phase == -1) return;
        if (phase == 0)
        {
            // The index check starts a clip only once per phase instead of restarting it every
            // frame.
            if (arm_ani_index_cur != 0)
            {
                AP_arm.play(arm_ani_index_cur = 0, WrapMode.Once);
                AP_arm.completeCallback = onComplete;
            }

            if (bow_ani_index_cur != 0)
            {
                AP_bow.play(bow_ani_index_cur = 0, WrapMode.Once);
            }
        }
        else if (phase == 1)
        {
            if (arm_ani_index_cur != 2)
            {
                AP_arm.play(arm_ani_index_cur = 2, WrapMode.Once);
                AP_arm.completeCallback = onComplete;
            }

            if (bow_ani_index_cur != 2)
            {
                AP_bow.play(bow_ani_index_cur = 2, WrapMode.Once);
            }

            bowCamera.updateFollowPullBow();
        }
        else if (phase == 2)
        {
            // Phase 1 already plays clip 2, so entering phase 2 normally starts nothing new and
            // the drawn pose is held.
            if (arm_ani_index_cur != 2)
            {
                AP_arm.play(arm_ani_index_cur = 2, WrapMode.Once);
                AP_arm.completeCallback = onComplete;
            }

            if (bow_ani_index_cur != 2)
            {
                AP_bow.play(bow_ani_index_cur = 2, WrapMode.Once);
            }
        }
        else if (phase == 3)
        {
            if (arm_ani_index_cur != 3)
            {
                AP_arm.play(arm_ani_index_cur = 3, WrapMode.Once);
                AP_arm.completeCallback = onComplete;
            }

            if (bow_ani_index_cur != 3)
            {
                AP_bow.play(bow_ani_index_cur = 3, WrapMode.Once);
            }
        }

        // Runs every frame outside phase 2, including the ready and released phases, not only when
        // a draw is abandoned.
        if (!IsCanShoot())
        {
            bowCamera.updateGiveUpPullBow();
        }
    }

    /// <summary>
    /// Clip 0 finishing moves to the draw and clip 2 finishing makes the bow ready to fire. Clip 3
    /// changes nothing, so after a shot the phase stays 3 until readyShoot runs again. banLogic
    /// freezes both steps.
    /// </summary>
    void onComplete(AnimationPlayerCompleteResult res)
    {
        if (res.index == 0 && !banLogic)
        {
            phase = 1;
        }
        else if (res.index == 2 && !banLogic)
        {
            phase = 2;
            GameMgr.ins.gameMode.ResumeTimeCounting(this);
        }
    }

    public bool IsCanShoot()
    {
        return phase == 2;
    }

    // 单例
    private static ArmBow _ins;

    public static ArmBow ins
    {
        get
        {
            // Falls back to a scene search when Awake has not yet stored an instance.
            if (!_ins) _ins = (ArmBow)FindObjectOfType(typeof(ArmBow));
            return _ins;
        }
    }

    private void Awake()
    {
        _ins = this;

        transform.localPosition = new Vector3(0.0865f, -1.692f, localPosZ);
        var localPosition = transform.localPosition;
        localPosition.z = localPosZ;
        transform.localPosition = localPosition;

        // shootLevel indexes three-entry tables, so it must be 0, 1 or 2 or an
        // IndexOutOfRangeException is thrown.
        var shootLevel = UserSettings.ins.shootLevel;
        var _shootBackTimes = new[] { 0, 2, 5 };
        shootBackTime = _shootBackTimes[shootLevel];
        float[] _shootOffsetAngleScales = { 0, 10f, 10f };
        shootOffsetAngleScale = _shootOffsetAngleScales[shootLevel];

        if (GlobalData.MyDeviceMode == DeviceMode.Gun)
        {
            AP_arm.speed = 20;
            AP_bow.speed = 20;
        }


        // A stored non-zero value hides arm and bow in every device mode and is rewritten as 2.
        if (PlayerPrefs.HasKey("hideInfraredBowAndArrow") &&
            PlayerPrefs.GetInt("hideInfraredBowAndArrow") != 0)
        {
            armObj.SetActive(false);
            bowObj.SetActive(false);
            PlayerPrefs.SetInt("hideInfraredBowAndArrow", 2);
        }
        else
        {
            if (GlobalData.MyDeviceMode == DeviceMode.Gun)
            {
                armObj.SetActive(false);
                bowObj.SetActive(false);
                // Overrides the arm speed of 20 set above for this branch only, while the bow
                // keeps 20.
                AP_arm.speed = 10;
            }
            else
            {
                armObj.SetActive(UserSettings.ins.openBowAndArrow);
                bowObj.SetActive(UserSettings.ins.openBowAndArrow);
            }
        }
    }

    void Start()
    {
        readyShoot();
    }

    void OnDestroy()
    {
        // Clears the static only when it points to this object, so a newer instance stays
        // registered.
        if (_ins == this)
        {
            _ins = null;
        }
    }

    void OnEnable()
    {
        AudioMgr.GetAudioSource(gameObject).clip = null;
    }

    void Update()
    {
        UpdatePhase();
    }

    void FixedUpdate()
    {
        if (bowCamera)
        {
            // Shifts from the end so each slot takes its older neighbour's value before slot 0
            // gets the new rotation.
            for (int i = cameraRotations.Length - 1; i > 0; i--)
            {
                cameraRotations[i] = cameraRotations[i - 1];
            }

            cameraRotations[0] = bowCamera.transform.rotation;
            cameraRotationHasRecordCount++;
        }
    }

    public void readyShoot()
    {
        // The field-of-view reset still happens when banReady is set. Only the timer pause and the
        // phase change are skipped.
        if (banLogic) return;
        bowCamera.SetCameraFieldOfViewRecord(bowCamera.defaultCameraFieldOfView);
        if (banReady) return;
        GameMgr.ins.gameMode.PauseTimeCounting(this);
        GameMgr.ins.gameMode.onBowReady();
        phase = 0;
    }

    public void ADS_fire(bool bAddCount = false)
    {
        // Fires only in phase 2, while the game is neither paused nor over and no ban flag is set.
        if (!IsCanShoot() || banShoot || GameMgr.ins.gamePause || banLogic|| GameMgr.ins.gameOver) return;

        if (Billboard.ins != null  && Billboard.ins.isBulletStatus)
        {
            // With no bullets left the shot is dropped before the game mode or analytics hear of
            // it.
            if (Billboard.ins.bulletManager.bulletZero(PlayerType.FirstPlayer))
            {
                return;
            }
            Billboard.ins.bulletManager.FireBullet();
        }

        GameMgr.ins.gameMode.onBowShoot();

        if (bAddCount)
        {
            GameMgr.ins.userGameAnalyse.onShootEvent();
        }

        // Set before shoot so the next Update plays the release clip.
        phase = 3;
        shoot();
    }

    void shoot()
    {
        var currentCameraRotation = bowCamera.transform.rotation;
        var backCameraRotation = bowCamera.transform.rotation;
        // Until six fixed steps have been recorded, both rotations stay the live camera rotation
        // and the offset angle is zero.
        if (cameraRotationHasRecordCount >= cameraRotations.Length)
        {
            // Aims with the oldest sample, five fixed steps old. With shootBackTime 2 the back
            // rotation is index 3, two steps newer, and with 0 it equals the aim rotation.
            currentCameraRotation = cameraRotations[5];
            backCameraRotation = cameraRotations[5 - shootBackTime];
        }

        var nowCameraRotation = BowCamera.ins.transform.rotation;

        // The crosshair raycasts run with the delayed rotation, and the live rotation is restored
        // right after them.
        BowCamera.ins.transform.rotation = currentCameraRotation;
        var hitInfo = CrossHair.ins.GetRaycastHit();
        var defHitInfo = CrossHair.ins.GetRaycastDefault();

        BowCamera.ins.transform.rotation = nowCameraRotation;

        // 计算射出的位置
        Vector3 shootOutPosition = bowCamera.transform.position;
        var finalAngle = currentCameraRotation.eulerAngles;
        // Roll is dropped so the projectile keeps only pitch and yaw.
        finalAngle.z = 0;
        GameObject instance = Instantiate(
            GlobalData.MyDeviceMode == DeviceMode.Archery ? arrow : bullet,
            shootOutPosition,
            Quaternion.Euler(finalAngle)
        );
        instance.SetActive(true);
        var localScale = instance.transform.localScale;
        var chameraLocalScale = bowCamera.transform.localScale;
        // Multiplies component by component with the camera's local scale, so the projectile keeps
        // its proportions relative to the camera.
        instance.transform.localScale = new Vector3(
            localScale.x * chameraLocalScale.x,
            localScale.y * chameraLocalScale.y,
            localScale.z * chameraLocalScale.z
        );
        Arrow arrowScript = instance.AddComponent<Arrow>();

        arrowScript.armBow = this;
        arrowScript.shootOutPosition = shootOutPosition;
        arrowScript.absoluteRay = hitInfo;
        arrowScript.absoluteRayDef = defHitInfo;

        // A GameDebug instance overrides the angle between the aim rotation and the back rotation.
        arrowScript.offsetAngle = GameDebug.ins
            ? GameDebug.ins.GetOffsetAngle()
            : Quaternion.Angle(currentCameraRotation, backCameraRotation);
        arrowScript.finalAngleAfterOffset = backCameraRotation.eulerAngles;


        if (GlobalData.MyDeviceMode == DeviceMode.Gun)
        {
            // Arrow.speed is static and shared by every projectile. Archery keeps its previous
            // value whenever the ShootCheck branch below is skipped.
            Arrow.speed = 400;
            AudioMgr.ins.PlayGunShoot(AudioMgr.GetAudioSource(instance));
        }
        else
        {
            if (ShootCheck.ins != null && !GameMgr.debugInEditor  && !BowCamera.isTouchMode)
            {
                Arrow.speed = GameMgr.RealSizeToGameSize(ShootCheck.ins.shootSpeed);
            }

            AudioMgr.ins.PlayShoot(AudioMgr.GetAudioSource(instance));
        }


        GameEventCenter.ins.onBowArrowShootOut?.Invoke(this, arrowScript);
        if (AimHandler.ins != null)
        {
            AimHandler.ins.Ban9AxisCalculate(true);
        }
    }

    public void Hide()
    {
        // Zero scale hides the rig without disabling it, so Update and FixedUpdate keep running.
        transform.localScale = Vector3.zero;
    }

    public void Show()
    {
        transform.localScale = new Vector3(1, 1, 1);
    }
}
