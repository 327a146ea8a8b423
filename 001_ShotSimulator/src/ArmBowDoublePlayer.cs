/*
 * Runs one player's arm and bow as a phase machine and launches the projectile. readyShoot sets
 * phase 0; Update plays the matching arm and bow clips, and arm clip completion moves phase 0 to 1
 * and 1 to 2, where IsCanShoot holds until an arrow camera is following. ADS_fire, after checking
 * ban flags, game state and bullet stock, sets phase 3 and calls shoot, which spawns an arrow or
 * bullet carrying ArrowNew2, aimed from camera rotations that FixedUpdate buffers. banReady stops
 * restarts, banShoot stops firing and banLogic freezes the whole cycle.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArmBowDoublePlayer: MonoBehaviour {

    [HeaderAttribute("当前脚本属于的玩家是？")]
    public PlayerType playerType;
    [SerializeField] AnimationPlayer AP_arm;
    [SerializeField] AnimationPlayer AP_bow;
    [SerializeField] public GameObject arrow;
    [SerializeField] GameObject armObj;
    [SerializeField] GameObject bowObj;
    [SerializeField] GameObject bullet;

    BowCameraDoublePlayer _bowCamera;

    public const float localPosZ = -0.1f;

    [System.NonSerialized]
    public int shootBackTime = 0;
    [System.NonSerialized]
    public float shootOffsetAngleScale = 0f;
    public HashSet<TargetBody> validTargets = new HashSet<TargetBody>();

    /// <summary>
    /// Last six bow camera rotations, index 0 newest, refreshed once per physics step.
    /// </summary>
    Quaternion[] cameraRotations = new Quaternion[6];

    BowCameraDoublePlayer bowCamera
    {
        get
        {
            if (!_bowCamera)
            {
                _bowCamera = GetComponentInParent<BowCameraDoublePlayer>();
            }
            return _bowCamera;
        }
    }

    /// <summary>
    /// Clip indices now playing; comparing against them keeps Update from restarting a clip every
    /// frame.
    /// </summary>
    int arm_ani_index_cur = -1;
    int bow_ani_index_cur = -1;

    /// <summary>
    /// -1 idle, 0 first clip, 1 pulling with the camera following, 2 ready, 3 released.
    /// </summary>
    [System.NonSerialized]
    public int phase = -1;
    
    [System.NonSerialized]
    public bool banReady = false;
    [System.NonSerialized]
    public bool banShoot = false;
    [System.NonSerialized]
    public bool banLogic = false;

    private void UpdatePhase()
    {
        if (phase == -1)
        {
            return;
        }
        if (phase == 0)
        {
            // The callback is attached whenever a new arm clip starts, so only arm clips advance
            // the phase.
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

        // Runs in every phase but 2, and in phase 2 while an arrow is followed; phase 1 thus
        // drives both camera updates each frame.
        if (!IsCanShoot())
        {
            bowCamera.updateGiveUpPullBow();
        }
    }

    /// <summary>
    /// Clip 0 ending gives phase 1 and clip 2 ending gives phase 2; clip 3 ending changes nothing,
    /// so after a shot the bow waits in phase 3 until readyShoot.
    /// </summary>
    void onComplete(AnimationPlayerCompleteResult res)
    {
        if(res.index == 0)
        {
            if (!banLogic)
            {
                phase = 1;
            }
        }
        else if (res.index == 2)
        {
            if (!banLogic)
            {
                phase = 2;
            }
        }
    }

    public bool IsCanShoot()
    {
        return phase == 2 && !bowCamera.GetArrowFollowing();
    }

    void Awake()
    {
        transform.localPosition = new Vector3(0.0865f, -1.692f, localPosZ);
        var localPosition = transform.localPosition;
        localPosition.z = localPosZ;
        transform.localPosition = localPosition;

        // Same tables as AimCrossHair; level 2 gives shootBackTime 5, which shoot uses to pick a
        // buffered rotation.
        var n = UserSettings.ins.shootLevel;
        shootBackTime = new int[] { 0, 2, 5 }[n];

        shootOffsetAngleScale = new float[] { 0, 10, 10 }[n];

        armObj.SetActive(UserSettings.ins.openBowAndArrow);
        bowObj.SetActive(UserSettings.ins.openBowAndArrow);
    }

    void Start()
    {
        readyShoot();
    }

    private void OnDestroy()
    {
    }

    private void OnEnable()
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
            // Shift each entry back one slot and store the newest at 0; the count tells shoot when
            // all six slots hold real data.
            for (int i = cameraRotations.Length - 1; i > 0; i--)
                cameraRotations[i] = cameraRotations[i - 1];
            cameraRotations[0] = bowCamera.transform.rotation;
            cameraRotationHasRecordCount++;
        }
    }

    //发射箭后复位
    public void readyShoot()
    {
        if (banLogic)
        {
            return;
        }

        // The field of view is reset even when banReady keeps the phase.
        bowCamera.SetCameraFieldOfViewRecord(bowCamera.defaultCameraFieldOfView);

        if (banReady)
        {
            return;
        }

        phase = 0;
    }


    private int cameraRotationHasRecordCount = 0;

    public void ADS_fire(bool bAddCount = false, float shootSpeedNow = 60)
    {
        Debug.Log("GameController.ins.gameOver:" + GameController.ins.gameOver.ToString());

        // Any failed guard returns before the phase changes, so no animation or ammo is spent.
        if (!IsCanShoot() || banShoot || banLogic || GameController.ins.gameOver == true)
            return;
        // In bullet mode each player draws from its own manager; an empty magazine cancels the
        // shot, otherwise one bullet is used before firing.
        if (Billboard.ins && Billboard.ins.isBulletStatus)
        {
            if (playerType == PlayerType.FirstPlayer)
            {
                if (Billboard.ins.bulletManager.bulletZero(playerType))
                {
                    return;
                }
                Billboard.ins.bulletManager.FireBullet();
            }
            else
            {
                if (Billboard.ins.bulletManagerSecond.bulletZero(playerType))
                {
                    return;
                }
                Billboard.ins.bulletManagerSecond.FireBullet();
            }
        }
        phase = 3;
        shoot(shootSpeedNow);
    }

    void shoot(float shootSpeedNow = 60)
    {
        Quaternion rotation1;
        Quaternion rotation2;
        // Until six ticks are recorded both rotations are the live one. Afterwards rotation1 is
        // the oldest entry and rotation2 sits shootBackTime ticks newer: 2 reads slot 3, 5 reads
        // slot 0, and 0 makes both equal with a zero offset angle.
        if (cameraRotationHasRecordCount >= cameraRotations.Length)
        {
            rotation1 = cameraRotations[5];
            rotation2 = cameraRotations[5 - shootBackTime];
        }
        else
        {
            rotation1 = bowCamera.transform.rotation;
            rotation2 = bowCamera.transform.rotation;
        }

        // The bow camera holds rotation1 only while the crosshair raycast runs, then gets its live
        // rotation back.
        var savedRotation = bowCamera.transform.rotation;
        bowCamera.transform.rotation = rotation1;
        RaycastHit absoluteRay = GameController.ins.GetAimCrossHair(playerType).GetRaycastHit();
        bowCamera.transform.rotation = savedRotation;

        Vector3 shootOutPosition = bowCamera.transform.position;
        // Roll is dropped so the projectile starts level about its forward axis.
        Vector3 eulerAngles = rotation1.eulerAngles;
        eulerAngles.z = 0;
        GameObject go = Instantiate(GlobalData.MyDeviceMode == DeviceMode.Archery ? this.arrow : bullet, shootOutPosition, Quaternion.Euler(eulerAngles));
        go.SetActive(true);

        if (GlobalData.MyDeviceMode == DeviceMode.Gun)
        {
            // Gun bullets go on layer 20 for the first player and 21 for the second, through the
            // whole hierarchy.
            SetLayerRecursively(go, playerType == PlayerType.FirstPlayer ? 20 : 21);
        }

        var arrowLocalScale = go.transform.localScale;
        var armBowParentLocalScale = bowCamera.transform.localScale;
        // Component-wise product with the bow camera's scale: prefab scale 1 under a parent scaled
        // 0.5 becomes 0.5.
        go.transform.localScale = new Vector3(arrowLocalScale.x * armBowParentLocalScale.x, arrowLocalScale.y * armBowParentLocalScale.y, arrowLocalScale.z * armBowParentLocalScale.z);

        ArrowNew2 arrow = go.AddComponent<ArrowNew2>();
        arrow.armBow = this;
        arrow.playerIndex = playerType == PlayerType.FirstPlayer ? 0 : 1;

        arrow.shootOutPosition = shootOutPosition;
        arrow.absoluteRay = absoluteRay;
        // A present GameDebug replaces the angle between the two buffered rotations.
        arrow.offsetAngle = GameDebug.ins ? GameDebug.ins.GetOffsetAngle() : Quaternion.Angle(rotation1, rotation2);

        //初速度方向
        arrow.finalAngleAfterOffset = rotation2.eulerAngles;
        // ArrowNew2.speed is static and shared; in editor debug or touch mode it keeps whatever
        // value it already had.
        if (!GameController.ins.debugInEditor && !GameController.ins.GetBowCameraDoublePlayer(playerType).isTouchMode)
        {
            ArrowNew2.speed = GameMgr.RealSizeToGameSize(shootSpeedNow);
        }

        AudioMgr.ins.PlayShoot(AudioMgr.GetAudioSource(go));
    }

    private void SetLayerRecursively(GameObject obj, int layer)
    {
        obj.layer = layer;
        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    public void Hide()
    {
        transform.localScale = Vector3.zero;
    }


    public void Show()
    {
        transform.localScale = new Vector3(1, 1, 1);
    }
}
