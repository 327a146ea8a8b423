/*
 * Plays back an arrow's state on a receiving client from flat SyncData snapshots. On the sending
 * side SyncData.SetData copies an Arrow's pose and flags into plain fields. On the receiving side
 * SetSyncData copies them into a target pose and flags, and Update eases the transform toward that
 * pose each frame. The first call (apply true) snaps the arrow and sets up the camera, the shoot
 * sound and the trail. Later calls handle the hit: fixing the arrow to an animal part, the
 * quick-next-shoot flag, and hit audio and effects that each play only once.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class ArrowSync : MonoBehaviour
{
    /// <summary>
    /// Flat snapshot of one arrow for sync; rotation is kept as quaternion components and position
    /// as xyz. inited records whether this instance already has an id, and is marked NonSerialized
    /// so serializers that honor the attribute leave it out.
    /// </summary>
    public class SyncData
    {
        [System.NonSerialized]
        public bool inited;

        public int id;
        public float rx;
        public float ry;
        public float rz;
        public float rw;
        public float px;
        public float py;
        public float pz;
        public bool cl;
        public bool cs;
        public bool ih;
        public int ht;
        public float sp;
        public bool dns;
        public string act3;

        public string[] htai;

        private static int autoID;

        /// <summary>
        /// Takes rotation from the arrow root but position from its Head child, so the receiver's
        /// target position is the head's world position.
        /// </summary>
        public void SetData(Arrow arrow)
        {
            Quaternion rotation = arrow.transform.rotation;
            Vector3 position = arrow.Head().transform.position;
            rx = rotation.x;
            ry = rotation.y;
            rz = rotation.z;
            rw = rotation.w;
            px = position.x;
            py = position.y;
            pz = position.z;
            cs = arrow.canUseSideCamera;
            cl = arrow.canUserLockCamera;
            ih = arrow.isHit;
            ht = arrow.hitType;
            sp = arrow.mySpeed;
            dns = arrow.hasDoneNextShoot;
            htai = arrow.hitTargetAnimalInfo;

            // The id is assigned only on the first SetData for this instance, from a counter
            // shared by all instances. After id 1000 is handed out the counter goes to 1001, which
            // is over 1000, so it resets to 0; ids run 0..1000.
            if (inited == false)
            {
                id = autoID;
                autoID++;
                if (autoID > 1000) autoID = 0;
            }
            inited = true;
        }

        /// <summary>
        /// Stored as text such as "True,False" from bool.ToString; GetArrowCameraTemplate3 parses
        /// it back. Item1 is hasBlockByTree and Item2 is quicklyNextShoot.
        /// </summary>
        public void SetArrowCameraTemplate3(bool hasBlockByTree, bool quicklyNextShoot)
        {
            this.act3 = hasBlockByTree.ToString() + "," + quicklyNextShoot.ToString();
        }

        public bool HasArrowCameraTemplate3() { return act3 != null; }

        /// <summary>
        /// Requires act3 to be non-null, so call HasArrowCameraTemplate3 first.
        /// </summary>
        public System.Tuple<bool, bool> GetArrowCameraTemplate3()
        {
            var ss = act3.Split(',');
            return new System.Tuple<bool, bool>(bool.Parse(ss[0]), bool.Parse(ss[1]));
        }
    }


    /// <summary>
    /// Whichever trail transform activeEffectTrail found decides the head offset in
    /// UpdatePosAndRot. rotation and position hold the target pose from the latest sync.
    /// </summary>
    Transform guadiantuowei;
    Transform tuowei;
    Quaternion rotation;
    Vector3 position;

    [System.NonSerialized]
    public bool isHit = false;
    [System.NonSerialized]
    public bool hasDoneNextShoot = false;

    [System.NonSerialized]
    public bool canUserLockCamera = false;
    [System.NonSerialized]
    public bool canUseSideCamera = false;
    [System.NonSerialized]
    public bool hasSetSyncData = false;
    /// <summary>
    /// Speed from the latest sync; used to size the AirBow trail time and exposed as mySyncSpeed.
    /// </summary>
    float mySpeed = 0;

    

    /// <summary>
    /// One-shot guards: SetSyncData keeps arriving with isHit true, and these stop the hit sound
    /// and burst from repeating.
    /// </summary>
    bool hasPlayHitAudio;
    bool hasPlayHitEffect;
    /// <summary>
    /// Set once the arrow is parented to an animal part; Update then stops easing so the local
    /// placement stays.
    /// </summary>
    bool hasAttachAnything;

    private void Awake()
    {
        transform.Find("Head/_hunse_jian").gameObject.layer = 0;
    }

    private void Update()
    {
        if (hasAttachAnything == false)
        {
            // t = deltaTime * 15 is about 0.25 at 60 fps, so the arrow covers a quarter of the
            // remaining gap each frame. Lerp clamps t to 1, so at roughly 15 fps or slower it
            // snaps.
            UpdatePosAndRot(Time.deltaTime * 15);
        }
    }

    void UpdatePosAndRot(float t)
    {
        transform.position = Vector3.Lerp(transform.position, position, t);
        transform.rotation = Quaternion.Lerp(transform.rotation, rotation, t);
        // With guadiantuowei the head sits 0.78 ahead in world z, and with tuowei 0.78 behind. The
        // trail then copies the head's local x and y but keeps its own local z. If neither is set,
        // the head is not moved.
        if (guadiantuowei)
        {
            Head().position = transform.position + new Vector3(0, 0, 0.78f);
            guadiantuowei.localPosition = new Vector3(Head().localPosition.x, Head().localPosition.y, guadiantuowei.localPosition.z);
        }
        else if (tuowei)
        {
            Head().position = transform.position + new Vector3(0, 0, -0.78f);
            tuowei.localPosition = new Vector3(Head().localPosition.x, Head().localPosition.y, tuowei.localPosition.z);
        }
    }

    /// <summary>
    /// Snaps without easing and puts the head on the root with no offset; used right before handing
    /// the arrow to the hit camera.
    /// </summary>
    void UpdatePosAndRotImmediate()
    {
        transform.position = position;
        Head().position = transform.position;
        transform.rotation = rotation;
    }

    /// <summary>
    /// Looks the child up by name on every call.
    /// </summary>
    public Transform Head()
    {
        return transform.Find("Head");
    }

    /// <summary>
    /// A hit arrow never shows the cyclone. When shown, the two particle renderers tween their size
    /// to 0.4 and 0.8 over 0.6 s, with min and max kept equal so all particles are the same size.
    /// </summary>
    public void activeEffectCyclone(bool value)
    {
        if (isHit) value = false;
        transform.Find("Head/EF_kuosanquan").gameObject.SetActive(value);
        if (value == false) return;
        var ps = transform.Find("Head/EF_kuosanquan/kuosan").GetComponent<ParticleSystemRenderer>();
        var ps1 = transform.Find("Head/EF_kuosanquan/kuosan (1)").GetComponent<ParticleSystemRenderer>();
        DG.Tweening.DOTween.To(() => ps.minParticleSize, (a) =>
        {
            ps.minParticleSize = a;
            ps.maxParticleSize = a;
        }, 0.4f, 0.6f);
        DG.Tweening.DOTween.To(() => ps1.minParticleSize, (a) =>
        {
            ps1.minParticleSize = a;
            ps1.maxParticleSize = a;
        }, 0.8f, 0.6f);
    }

    void activeEffectBomb(bool value)
    {
        transform.Find("Head/EF_baodian").gameObject.SetActive(value);
    }
    /// <summary>
    /// On AirBow the guadiantuowei child is preferred; otherwise EF_tuowei is used, with trail time
    /// 1.6 / mySpeed (speed 80 gives 0.02 s). Other device modes use the bullet trail.
    /// </summary>
    void activeEffectTrail(bool value)
    {
        if (GlobalData.MyDeviceMode == DeviceMode.AirBow)
        {
            guadiantuowei = transform.Find("guadiantuowei");
            if (guadiantuowei == null)
            {
                tuowei = transform.Find("EF_tuowei");
                tuowei.gameObject.SetActive(value);
                tuowei.Find("Trail").GetComponent<TrailRenderer>().time = 1.6f / mySpeed;
            }
            else
            {
                guadiantuowei.gameObject.SetActive(value);
            }
        }
        else
        {
            StartCoroutine(showTrail(value));
        }
    }

    /// <summary>
    /// The flame child is activated only at the end of the frame, one frame step after the trail
    /// object is toggled.
    /// </summary>
    IEnumerator showTrail(bool value)
    {
        transform.Find("EF_tuowei_bullet").gameObject.SetActive(value);
        yield return new WaitForEndOfFrame();
        transform.Find("EF_tuowei_bullet/GB_flame_FX_1").gameObject.SetActive(true);
    }

    public float mySyncSpeed { get { return mySpeed; } }
    /// <summary>
    /// Created only on the first apply in AirBow mode; later syncs use it to reach the camera
    /// template.
    /// </summary>
    ArrowCamera arrowCameraComp;
    string[] hitTargetAnimalInfo;
    /// <summary>
    /// True while hit-animal handling is still pending; it is re-armed when the camera template
    /// does not exist yet.
    /// </summary>
    bool needCheckHitAnimal;
    /// <summary>
    /// Call once with apply true when the arrow first appears, then with apply false on every later
    /// sync. Audio and effects below run on both paths.
    /// </summary>
    public void SetSyncData(SyncData syncData, bool apply = false)
    {
        #region assignment syncdata
        rotation.x = syncData.rx;
        rotation.y = syncData.ry;
        rotation.z = syncData.rz;
        rotation.w = syncData.rw;

        position.x = syncData.px;
        position.y = syncData.py;
        position.z = syncData.pz;

        canUserLockCamera = syncData.cl;
        canUseSideCamera = syncData.cs;
        isHit = syncData.ih;
        hasDoneNextShoot = syncData.dns;

        hitTargetAnimalInfo = syncData.htai;

        mySpeed = syncData.sp;
        #endregion
        if (apply == true)
        {
            // step at the first time inited arrow shoot

            transform.position = position;
            transform.rotation = rotation;

            // Still in flight: a camera and a shoot sound for the bow, and a trail.
            if (isHit == false || hasDoneNextShoot == false)
            {
                needCheckHitAnimal = true;
                if (GlobalData.MyDeviceMode == DeviceMode.AirBow)
                {
                    var armCameraT = transform.Find("Camera");
                    armCameraT.gameObject.SetActive(true);
                    arrowCameraComp = armCameraT.gameObject.AddComponent<ArrowCamera>();
                    arrowCameraComp.SetArrowSync(this);
                    AudioMgr.ins.PlayShoot(AudioMgr.GetAudioSource(gameObject));
                }

                activeEffectTrail(true);
            }
            else if (isHit)
            {
                hasPlayHitAudio = true;
                hasPlayHitEffect = true;
                activeEffectCyclone(false);
                activeEffectTrail(false);
            }
        }
        else
        {
            // step at isHit changed
            if (arrowCameraComp && isHit && needCheckHitAnimal)
            {
                needCheckHitAnimal = false;
                var act = arrowCameraComp.arrowCameraTemplate;
                if (act == null)
                {
                    needCheckHitAnimal = true;
                }
                else if (act.GetType().Equals(typeof(ArrowCameraTemplate3)))
                {
                    // arrow hit animal ! remain
                    var act3 = (ArrowCameraTemplate3)act;
                    bool aBool = false;
                    if (syncData.HasArrowCameraTemplate3())
                    {
                        aBool = syncData.GetArrowCameraTemplate3().Item1;
                    }
                    // Snaps to the synced pose before the camera template reacts and before any
                    // reparenting.
                    UpdatePosAndRotImmediate();
                    act3.beforHitWhenSync(aBool);
                    // htai layout: [0] animal online id, [1] part index, [2] local position text,
                    // [3] local rotation text. The arrow is parented to that part and its local
                    // pose restored. If no animal has that id, the arrow stays unattached.
                    if (hitTargetAnimalInfo != null)
                    {
                        int animalOnlineID = int.Parse(hitTargetAnimalInfo[0]);
                        int partIndex = int.Parse(hitTargetAnimalInfo[1]);
                        var animals = GameObject.FindObjectsOfType<TargetAnimal>();
                        foreach (var animal in animals)
                        {
                            if (animal.GetOnlineID() == animalOnlineID)
                            {
                                transform.SetParent(animal.targetAnimalParts[partIndex]);

                                transform.localPosition = SyncDataUtil.StrToVec3(hitTargetAnimalInfo[2]);
                                transform.localRotation = SyncDataUtil.StrToQuat(hitTargetAnimalInfo[3]);
                                hasAttachAnything = true;
                                break;
                            }
                        }
                    }
                }
            }

            /* 快速连射状态 */
            if (syncData.HasArrowCameraTemplate3() && arrowCameraComp && arrowCameraComp.arrowCameraTemplate != null && arrowCameraComp.arrowCameraTemplate.GetType().Equals(typeof(ArrowCameraTemplate3)))
            {
                var act3 = (ArrowCameraTemplate3)arrowCameraComp.arrowCameraTemplate;
                act3.quicklyNextShoot = syncData.GetArrowCameraTemplate3().Item2;
            }
        }

        // Hit type picks the sound. On AirBow a target hit plays on the target body and an animal
        // hit plays the arrow-enter sound. A miss (NotTarget) plays PlayCheer(false) in the scene
        // "Game" and the arrow-enter sound elsewhere.
        if (isHit && !hasPlayHitAudio)
        {
            hasPlayHitAudio = true;
            int tof = syncData.ht;
            // The gun uses the gun sound for both target and animal hits.
            if (tof == Arrow.HitType.TargetInRing || tof == Arrow.HitType.TargetOutRing)
            {
                if (GlobalData.MyDeviceMode == DeviceMode.AirBow)
                    AudioMgr.ins.PlayHit(AudioMgr.GetAudioSource(TargetBody.ins.gameObject));
                else AudioMgr.ins.PlayGunShoot(AudioMgr.GetAudioSource(TargetBody.ins.gameObject));
            }
            else if (tof == Arrow.HitType.Animal)
            {
                if (GlobalData.MyDeviceMode == DeviceMode.AirBow)
                    AudioMgr.ins.PlayArrowEnter();
                else AudioMgr.ins.PlayGunShoot(AudioMgr.GetAudioSource(TargetBody.ins.gameObject));
            }
            else if (tof == Arrow.HitType.NotTarget)
            {
                if (SceneManager.GetActiveScene().name == "Game")
                {
                    AudioMgr.ins.PlayCheer(false);
                }
                else
                    AudioMgr.ins.PlayArrowEnter();
            }
        }

        // Once per arrow: turns on the burst and turns off the cyclone and the trail.
        if (isHit && !hasPlayHitEffect)
        {
            hasPlayHitEffect = true;
            activeEffectBomb(true);
            activeEffectCyclone(false);
            activeEffectTrail(false);
        }
    }


}
