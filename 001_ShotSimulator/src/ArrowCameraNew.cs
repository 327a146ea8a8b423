/*
 * Drives the camera that follows a fired arrow, either a local ArrowNew2 or a replicated
 * ArrowSync. While an ArrowCameraNew exists it marks its player's BowCameraDoublePlayer as
 * following, which keeps IsCanShoot false, and OnDestroy clears the mark. Start picks a behaviour
 * object and FixedUpdate hands it every physics step. ArrowCameraTemplateNew1 trails the arrow and
 * settles behind the hit, ArrowCameraTemplateNew2 watches from a fixed world point and snaps to
 * the arrow on hit, and ArrowCameraTemplateNew3 adds a backward sweep for tree colliders and
 * reports its flags through the arrow's sync data. Behaviours end by destroying the camera or its
 * container, calling nextShoot for local arrows.
 */
using UnityEngine;
using DG.Tweening;

public class ArrowCameraNew : MonoBehaviour
{
    public int playerIndex;
    [System.NonSerialized]
    public ArrowNew2 arrow;
    [System.NonSerialized]
    public ArrowCameraTemplateNew arrowCameraTemplate;
    
    [System.NonSerialized]
    public bool isArrowSync;
    [System.NonSerialized]
    public ArrowSync arrowSync;

    /// <summary>
    /// Must run before Start, since the behaviour constructors read isArrowSync to choose their
    /// target.
    /// </summary>
    public void SetArrowSync(ArrowSync arrowSync)
    {
        this.isArrowSync = true;
        this.arrowSync = arrowSync;
    }

    /// <summary>
    /// Returns this so the call can be chained after AddComponent.
    /// </summary>
    public ArrowCameraNew setInitData(ArrowNew2 _arrow, int _playerIndex)
    {
        arrow = _arrow;
        playerIndex = _playerIndex;
        return this;
    }

    private void Awake()
    {
    }

    void Start()
    {
        if (playerIndex == 0)
        {
            GameController.ins.GetBowCameraDoublePlayer(PlayerType.FirstPlayer).SetArrowFollowing(true);
        }
        else
        {
            GameController.ins.GetBowCameraDoublePlayer(PlayerType.SecondPlayer).SetArrowFollowing(true);
        }

        var sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        // In these two scenes the camera uses ArrowCameraTemplateNew1.
        if (sceneName == "GameDouble" || sceneName == "InfraredGameDouble")
        {
            arrowCameraTemplate = new ArrowCameraTemplateNew1(this);
        }
    }

    private void OnDestroy()
    {
        // Any exception from the lookup is swallowed so the camera's teardown finishes.
        try
        {
            if (playerIndex == 0)
            {
                GameController.ins.GetBowCameraDoublePlayer(PlayerType.FirstPlayer).SetArrowFollowing(false);
            }
            else
            {
                GameController.ins.GetBowCameraDoublePlayer(PlayerType.SecondPlayer).SetArrowFollowing(false);
            }
        }
        catch (System.Exception)
        {
        }
    }

    void FixedUpdate()
    {
        arrowCameraTemplate.Update();
    }
}

/// <summary>
/// Base behaviour whose three hooks do nothing; subclasses override the ones they need.
/// </summary>
public class ArrowCameraTemplateNew
{
    public ArrowCameraNew arrowCamera;
    public ArrowCameraTemplateNew(ArrowCameraNew arrowCamera)
    {
        this.arrowCamera = arrowCamera;
    }
    public virtual void Update()
    {

    }
    public virtual void beforeHit()
    {

    }
    public virtual void SendMsg(int id, object msg)
    {

    }
}

//跟随弓箭，正在飞行与击中后镜头连续
class ArrowCameraTemplateNew1 : ArrowCameraTemplateNew
{
    /// <summary>
    /// The flight offset grows with Arrow.speed, read once at construction: speed 10 gives 3, so z
    /// is -4; 20 or more caps at 6, so z is -7.
    /// </summary>
    Vector3 cameraToRunPosition = new Vector3(0.4f, 0.3f, -1f - Mathf.Clamp(Arrow.speed / 20f * 6, 0, 6));
    Vector3 cameraFinalPosition = new Vector3(-0.3f, 0.2f, -1.3f);

    bool cameraMoveFinish = false;

    public ArrowCameraTemplateNew1(ArrowCameraNew arrowCamera) : base(arrowCamera)
    {
        // The cyclone effect goes on whichever arrow the camera follows.
        if (!arrowCamera.isArrowSync)
        {
            this.arrowCamera.arrow.activeEffectCyclone(true);
        }
        else
        {
            this.arrowCamera.arrowSync.activeEffectCyclone(true);
        }
    }

    public override void Update()
    {
        if (cameraMoveFinish)
        {
            return;
        }

        var trans = arrowCamera.transform;
        var localPosition = trans.localPosition;
        if ((!arrowCamera.isArrowSync && arrowCamera.arrow.isHit) || (arrowCamera.isArrowSync && arrowCamera.arrowSync.isHit))
        {
            // Each step covers a fixed fraction of the remaining gap, so the camera eases in; with
            // a 0.02 s physics step the fraction is 0.16.
            localPosition = Vector3.Lerp(localPosition, cameraFinalPosition, Time.deltaTime * 8);
            // cameraMoveFinish ends further updates, so the sequence below is created once.
            if (Vector3.Distance(localPosition, cameraFinalPosition) < 0.001f)
            {
                cameraMoveFinish = true;

                var sequence = DOTween.Sequence();
                sequence.AppendInterval(2.2f);
                sequence.AppendCallback(delegate
                {
                    // Only local arrows start the next shot; destroying the camera runs OnDestroy,
                    // which clears the following mark.
                    if (!arrowCamera.isArrowSync) arrowCamera.arrow.nextShoot();
                    Object.Destroy(arrowCamera.gameObject);
                });
            }
        }
        else
        {
            localPosition = Vector3.Lerp(localPosition, cameraToRunPosition, Time.deltaTime * 6);
        }
        // The camera points at the arrow head both in flight and while settling after the hit.
        if (arrowCamera.isArrowSync)
        {
            trans.LookAt(arrowCamera.arrowSync.Head());
        }
        else
        {
            trans.LookAt(arrowCamera.arrow.Head());
        }
        trans.localPosition = localPosition;
    }
}
//击中后切弓箭角
class ArrowCameraTemplateNew2 : ArrowCameraTemplateNew
{

    bool isHit;
    public ArrowCameraTemplateNew2(ArrowCameraNew arrowCamera) : base(arrowCamera)
    {
        // Detached to the scene root, so the local values below are the world pose.
        this.arrowCamera.transform.parent = null;
        arrowCamera.transform.localPosition = new Vector3(8.33f, 2.45f, 6.4f);
        arrowCamera.transform.localEulerAngles = new Vector3(0, -42, 0);
    }
    public override void Update()
    {
        if (arrowCamera.isArrowSync)
        {
            if (!isHit)
            {
                // isHit latches on the first hit, so the reparent and the 2.2 s timer run once.
                isHit = arrowCamera.arrowSync.isHit;
                if (isHit)
                {
                    arrowCamera.transform.SetParent(arrowCamera.arrowSync.transform);
                    arrowCamera.transform.localPosition = new Vector3(-0.3f, 0.2f, -1.3f);
                    arrowCamera.transform.LookAt(arrowCamera.arrowSync.Head());

                    var sequence = DOTween.Sequence();
                    // On an empty sequence PrependInterval places the 2.2 s wait before the
                    // callback.
                    sequence.PrependInterval(2.2f);
                    sequence.AppendCallback(delegate
                    {
                        Object.Destroy(arrowCamera.gameObject);
                    });
                }
            }
            // Unity's destroyed-object check: when the followed arrow is gone, the camera goes
            // too.
            if (!arrowCamera.arrowSync)
            {
                Object.Destroy(arrowCamera.gameObject);
            }
        }
        else
        {
            if (!isHit)
            {
                isHit = arrowCamera.arrow.isHit;
                if (isHit)
                {
                    arrowCamera.transform.SetParent(arrowCamera.arrow.transform);
                    arrowCamera.transform.localPosition = new Vector3(-0.3f, 0.2f, -1.3f);
                    arrowCamera.transform.LookAt(arrowCamera.arrow.Head());

                    var sequence = DOTween.Sequence();
                    sequence.PrependInterval(2.2f);
                    sequence.AppendCallback(delegate
                    {
                        arrowCamera.arrow.nextShoot();
                        Object.Destroy(arrowCamera.gameObject);
                    });
                }
            }
            if (!arrowCamera.arrow)
            {
                Object.Destroy(arrowCamera.gameObject);
            }
        }
    }
}
//跟随弓箭，正在飞行与击中后镜头连续
//加入穿透逻辑
class ArrowCameraTemplateNew3 : ArrowCameraTemplateNew
{
    bool cameraMoveFinish = false;

    bool hasBlockByTree = false;
    Vector3 blockByTreeLookAtPoint;

    Vector3 cameraToRunPosition = new Vector3(0.4f, 0.5f, -1f - Mathf.Clamp(Arrow.speed / 20f * 6, 0, 6));
    Vector3 cameraFinalPosition = new Vector3(0.4f, 0.8f, -5f);

    Vector3 cameraFinalPosition_whenBlockByTree = new Vector3(0.15f, 0.3f, -1.2f);

    //马上驱动下一支弓箭
    public bool quicklyNextShoot = ChallengeGameMode.IsChallengeWolf();
    GameObject container;
    public ArrowCameraTemplateNew3(ArrowCameraNew arrowCamera) : base(arrowCamera)
    {
        if (!arrowCamera.isArrowSync)
        {
            this.arrowCamera.arrow.activeEffectCyclone(true);
        }
        else
        {
            this.arrowCamera.arrowSync.activeEffectCyclone(true);
        }

        var camera = arrowCamera.transform.GetComponent<Camera>();
        if (camera)
        {
            // Field of view is set to 25 degrees when the object carries a Camera.
            camera.fieldOfView = 25;
        }
    }

    public override void Update()
    {
        if (cameraMoveFinish)
        {
            return;
        }

        var trans = arrowCamera.transform;
        var localPosition = trans.localPosition;
        if ((!arrowCamera.isArrowSync && arrowCamera.arrow.isHit) || (arrowCamera.isArrowSync && arrowCamera.arrowSync.isHit))
        {
            localPosition = Vector3.Lerp(localPosition, cameraFinalPosition, Time.deltaTime * 6);
            trans.localPosition = localPosition;
            // Without a tree block the camera keeps its last orientation while it backs away.
            if (hasBlockByTree)
            {
                trans.LookAt(blockByTreeLookAtPoint);
            }

            if (Vector3.Distance(localPosition, cameraFinalPosition) < 0.001f)
            {
                cameraMoveFinish = true;

                var sequence = DOTween.Sequence();
                // quicklyNextShoot drops the one-second wait so the next shot follows at once.
                if (!quicklyNextShoot)
                {
                    sequence.AppendInterval(1);
                }
                sequence.AppendCallback(delegate
                {
                    if (!arrowCamera.isArrowSync) arrowCamera.arrow.nextShoot();
                    // The container, when present, holds the camera as a child, so destroying it
                    // removes both.
                    Object.Destroy(container ? container : arrowCamera.gameObject);
                });
            }
        }
        else
        {
            localPosition = Vector3.Lerp(localPosition, cameraToRunPosition, Time.deltaTime * 6);
            trans.localPosition = localPosition;
            if (arrowCamera.isArrowSync)
            {
                trans.LookAt(arrowCamera.arrowSync.Head());
            }
            else
            {
                trans.LookAt(arrowCamera.arrow.Head());
            }
        }
    }

    public override void beforeHit()
    {
        // The sweep runs once; later calls only resend the result.
        if (!container)
        {
            container = new GameObject("CameraContainer");
            // The container takes the arrow's pose, and reparenting keeps the camera's world pose,
            // so it stops moving with the arrow.
            container.transform.position = arrowCamera.arrow.transform.position;
            container.transform.rotation = arrowCamera.arrow.transform.rotation;
            arrowCamera.transform.SetParent(container.transform);

            // Directions come from the arrow's rotation turned 180 degrees about up, so the rays
            // point back along the flight path.
            var localRotation = container.transform.rotation * Quaternion.AngleAxis(180, Vector3.up);
            var step = 3;
            // i runs -36 to 36 in steps of 3, giving 25 rays of 6 units fanned over 72 degrees.
            for (int i = -18 - 18; i <= 18 + 18; i += step)
            {
                var angle = (float)i;
                var rotation = Quaternion.AngleAxis(angle, Vector3.up);
                var dir = localRotation * rotation * Vector3.forward;
                var hits = Physics.RaycastAll(container.transform.position, dir, 6);
                var len = hits.Length;
                for (int j = 0; j < len; j++)
                {
                    var hit = hits[j];

                    var transform = hit.transform;
                    if (!transform)
                    {
                        continue;
                    }

                    // A collider with this name prefix moves the camera to the close position,
                    // aimed 0.5 units back from the arrow head; break leaves only this ray's hits,
                    // so later rays may set the same values again.
                    if (transform.name.StartsWith("TreeCollider"))
                    {
                        cameraFinalPosition = cameraFinalPosition_whenBlockByTree;
                        hasBlockByTree = true;

                        var arrow = arrowCamera.arrow;
                        blockByTreeLookAtPoint = arrow.Head().position - arrow.transform.forward * 0.5f;
                        break;
                    }
                }
            }
        }

        // Local arrows with sync output pass both flags so the remote camera can repeat them.
        if (!arrowCamera.isArrowSync && arrowCamera.arrow.outputSyncData != null)
        {
            arrowCamera.arrow.outputSyncData.SetArrowCameraTemplate3(hasBlockByTree, quicklyNextShoot);
        }
    }

    /// <summary>
    /// Remote counterpart of beforeHit: takes the tree flag instead of casting rays, and aligns the
    /// container with the synced arrow's forward and world up, so it has no roll.
    /// </summary>
    public void beforHitWhenSync(bool hasBlockByTree)
    {
        this.hasBlockByTree = hasBlockByTree;
        container = new GameObject("CameraContainer");
        container.transform.position = arrowCamera.arrowSync.transform.position;
        container.transform.rotation = Quaternion.LookRotation(arrowCamera.arrowSync.transform.forward, Vector3.up);
        arrowCamera.transform.SetParent(container.transform);
        //校准第二步，相机旋转水平
        arrowCamera.transform.localRotation = Quaternion.identity;

        if (hasBlockByTree)
        {
            cameraFinalPosition = cameraFinalPosition_whenBlockByTree;

            var arrow = arrowCamera.arrowSync;
            blockByTreeLookAtPoint = arrow.Head().position - arrow.transform.forward * 0.5f;
        }
    }

    /// <summary>
    /// id 0 requests an immediate next shot; any id resends the current flags when sync output
    /// exists.
    /// </summary>
    public override void SendMsg(int id, object msg)
    {
        if (id == 0)
        {
            quicklyNextShoot = true;
        }
        if (!arrowCamera.isArrowSync && arrowCamera.arrow.outputSyncData != null)
        {
            arrowCamera.arrow.outputSyncData.SetArrowCameraTemplate3(hasBlockByTree, quicklyNextShoot);
        }
    }
}
