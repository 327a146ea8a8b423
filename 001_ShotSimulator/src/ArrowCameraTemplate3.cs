using DG.Tweening;
using UnityEngine;

/// <summary>
/// Hunt camera (scene GameChallenge): follows the arrow, and after the hit eases back to watch it
/// stuck; a tree right behind the hit brings the camera in close. ArrowCameraTemplateNew3 is the
/// same for ArrowNew2; this one also mirrors a synced arrow.
/// </summary>
public class ArrowCameraTemplate3 : ArrowCameraTemplate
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

    public ArrowCameraTemplate3(ArrowCamera arrowCamera) : base(arrowCamera)
    {
        if (!arrowCamera.isArrowSync)
        {
            arrowCamera.arrow.activeEffectCyclone(true);
        }
        else
        {
            arrowCamera.arrowSync.activeEffectCyclone(true);
        }

        var camera = arrowCamera.transform.GetComponent<Camera>();
        if (camera)
        {
            camera.fieldOfView = 25;
        }
    }

    Transform ArrowHead()
    {
        return arrowCamera.isArrowSync ? arrowCamera.arrowSync.Head() : arrowCamera.arrow.Head();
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
            if (hasBlockByTree)
            {
                trans.LookAt(blockByTreeLookAtPoint);
            }

            if (Vector3.Distance(localPosition, cameraFinalPosition) < 0.001f)
            {
                cameraMoveFinish = true;

                var sequence = DOTween.Sequence();
                // The wolf hunt moves straight on to the next arrow.
                if (!quicklyNextShoot)
                {
                    sequence.AppendInterval(1);
                }
                sequence.AppendCallback(delegate
                {
                    if (!arrowCamera.isArrowSync) arrowCamera.arrow.nextShoot();
                    Object.Destroy(container ? container : arrowCamera.gameObject);
                });
            }
        }
        else
        {
            localPosition = Vector3.Lerp(localPosition, cameraToRunPosition, Time.deltaTime * 6);
            trans.localPosition = localPosition;
            trans.LookAt(ArrowHead());
        }
    }

    /// <summary>
    /// Parks the camera in a container at the arrow, so it stays put while the arrow sticks, and
    /// probes a fan of rays behind the arrow for trees.
    /// </summary>
    public override void beforeHit()
    {
        if (!container)
        {
            var arrow = arrowCamera.arrow;
            container = new GameObject("CameraContainer");
            container.transform.position = arrow.transform.position;
            container.transform.rotation = arrow.transform.rotation;
            arrowCamera.transform.SetParent(container.transform);

            var backRotation = container.transform.rotation * Quaternion.AngleAxis(180, Vector3.up);
            // -36° to +36° in 3° steps, 6 units long.
            for (int i = -36; i <= 36 && !hasBlockByTree; i += 3)
            {
                var dir = backRotation * Quaternion.AngleAxis(i, Vector3.up) * Vector3.forward;
                foreach (var hit in Physics.RaycastAll(container.transform.position, dir, 6))
                {
                    if (hit.transform && hit.transform.name.StartsWith("TreeCollider"))
                    {
                        cameraFinalPosition = cameraFinalPosition_whenBlockByTree;
                        hasBlockByTree = true;
                        blockByTreeLookAtPoint = arrow.Head().position - arrow.transform.forward * 0.5f;
                        break;
                    }
                }
            }
        }

        if (arrowCamera.arrow.outputSyncData != null)
        {
            arrowCamera.arrow.outputSyncData.SetArrowCameraTemplate3(hasBlockByTree, quicklyNextShoot);
        }
    }

    /// <summary>
    /// The synced arrow's hit, with the tree flag its owner found.
    /// </summary>
    public void beforHitWhenSync(bool hasBlockByTree)
    {
        this.hasBlockByTree = hasBlockByTree;
        container = new GameObject("CameraContainer");
        container.transform.position = arrowCamera.arrowSync.transform.position;
        container.transform.rotation = Quaternion.LookRotation(arrowCamera.arrowSync.transform.forward, Vector3.up);
        arrowCamera.transform.SetParent(container.transform);
        arrowCamera.transform.localRotation = Quaternion.identity;

        if (hasBlockByTree)
        {
            cameraFinalPosition = cameraFinalPosition_whenBlockByTree;

            var arrow = arrowCamera.arrowSync;
            blockByTreeLookAtPoint = arrow.Head().position - arrow.transform.forward * 0.5f;
        }
    }
}
