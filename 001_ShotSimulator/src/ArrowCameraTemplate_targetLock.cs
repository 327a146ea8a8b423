using DG.Tweening;
using UnityEngine;

/// <summary>
/// Target camera (scene Game). An arrow whose aim is on the target face is followed with the
/// target locked in view: the camera rides at the bow's offsetFromArrow, eased toward
/// offsetFromArrowEnd along its customCurveCamera as the arrow closes in, its height taken from
/// the target; a long shot may instead be watched from beside the target. Any other arrow is
/// simply followed. After the hit the camera holds on it, then flies back to the bow and deletes
/// itself, handing over to the next shot.
/// </summary>
public class ArrowCameraTemplate_targetLock : ArrowCameraTemplate
{
    Transform target;
    bool lockTarget;
    bool sideCamera;
    float startDistance = -1;
    bool hit;

    /// <summary>The return flight to the bow, which ends in the camera's own deletion.</summary>
    public bool IsDeleting { get; private set; }

    public ArrowCameraTemplate_targetLock(ArrowCamera arrowCamera, Transform target, bool lockTarget) : base(arrowCamera)
    {
        this.target = target;
        this.lockTarget = lockTarget;
        sideCamera = lockTarget && (arrowCamera.isArrowSync ? arrowCamera.arrowSync.canUseSideCamera : arrowCamera.arrow.canUseSideCamera);
        if (arrowCamera.isArrowSync)
        {
            arrowCamera.arrowSync.activeEffectCyclone(true);
        }
        else
        {
            arrowCamera.arrow.activeEffectCyclone(true);
        }
    }

    Transform ArrowHead()
    {
        return arrowCamera.isArrowSync ? arrowCamera.arrowSync.Head() : arrowCamera.arrow.Head();
    }

    public override void Update()
    {
        var trans = arrowCamera.transform;
        if (IsDeleting)
        {
            // Back to the bow camera's view, then the bow camera takes over again.
            Transform bow = BowCamera.ins.transform;
            trans.position = Vector3.Lerp(trans.position, bow.position, Time.deltaTime * 8);
            trans.rotation = Quaternion.Lerp(trans.rotation, bow.rotation, Time.deltaTime * 8);
            if (Vector3.Distance(trans.position, bow.position) < 0.05f)
            {
                if (!arrowCamera.isArrowSync)
                {
                    arrowCamera.arrow.nextShoot();
                }
                Object.Destroy(arrowCamera.gameObject);
            }
            return;
        }
        // A synced arrow's hit arrives with its data, not through beforeHit.
        if (!hit && arrowCamera.isArrowSync && arrowCamera.arrowSync.isHit)
        {
            beforeHit();
        }
        if (hit)
        {
            // Holds still on the struck arrow.
            return;
        }

        Vector3 head = ArrowHead().position;
        if (startDistance < 0)
        {
            startDistance = Mathf.Max(Vector3.Distance(head, target.position), 0.01f);
        }
        float progress = Mathf.Clamp01(1 - Vector3.Distance(head, target.position) / startDistance);
        ArmBow armBow = ArmBow.ins;

        if (sideCamera)
        {
            // Waits beside the target, looking across the arrow's path.
            trans.position = target.position + target.right * 4 + Vector3.up * 0.5f - target.forward * 2;
            trans.LookAt(target);
        }
        else if (lockTarget)
        {
            Vector3 offset = Vector3.Lerp(armBow.offsetFromArrow, armBow.offsetFromArrowEnd, armBow.customCurveCamera.Evaluate(progress));
            Vector3 pos = head + Quaternion.LookRotation(target.position - head) * new Vector3(offset.x, 0, offset.z);
            pos.y = target.position.y + offset.y;
            trans.position = pos;
            trans.LookAt(target);
        }
        else
        {
            Transform arrowT = ArrowHead().parent;
            trans.position = Vector3.Lerp(trans.position, head + arrowT.rotation * armBow.offsetFromArrow, Time.deltaTime * 6);
            trans.LookAt(head);
        }
    }

    public override void beforeHit()
    {
        if (hit)
        {
            return;
        }
        hit = true;
        var trans = arrowCamera.transform;
        // Leaves the arrow, so the camera holds where it is while the arrow sticks.
        trans.SetParent(null);
        trans.LookAt(ArrowHead());
        var sequence = DOTween.Sequence();
        sequence.AppendInterval(1.5f);
        sequence.AppendCallback(() => { IsDeleting = true; });
    }
}
