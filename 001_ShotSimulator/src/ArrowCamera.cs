/*
 * Runs the camera attached to a flying arrow by picking a camera template from the scene and
 * calling its Update every physics step. Awake switches the bow camera into arrow-following mode
 * and OnDestroy switches it back, ignoring any exception. In the Game scene the lock-on choice
 * comes from the ArrowSync when one was set, otherwise from the Arrow.
 */
using System;
using UnityEngine;


public class ArrowCamera : MonoBehaviour
{


    [NonSerialized] public Arrow arrow;
    [NonSerialized] public ArrowCameraTemplate arrowCameraTemplate;

    [NonSerialized] public bool isArrowSync;
    [NonSerialized] public ArrowSync arrowSync;

    /// <summary>
    /// Must be called before Start for the synced lock flag to affect the template choice.
    /// </summary>
    public void SetArrowSync(ArrowSync arrowSync)
    {
        this.isArrowSync = true;
        this.arrowSync = arrowSync;
    }

    private void Awake()
    {
        BowCamera.ins.SetArrowFollowing(true);
    }

    // Start is called before the first frame update
    void Start()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Game")
        {
            // The lock flag only changes the last argument passed to the same target-lock
            // template.
            if ((isArrowSync && arrowSync.canUserLockCamera) || (!isArrowSync && arrow.canUserLockCamera))
            {
                //真正的逻辑
                arrowCameraTemplate = new ArrowCameraTemplate_targetLock(this, TargetBody.ins.transform, true);
            }
            else
            {
                //看傻箭飞行
                arrowCameraTemplate = new ArrowCameraTemplate_targetLock(this, TargetBody.ins.transform, false);
            }
        }
        else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameChallenge")
        {
            arrowCameraTemplate = new ArrowCameraTemplate3(this);
        }
    }

    private void OnDestroy()
    {
        try
        {
            BowCamera.ins.SetArrowFollowing(false);
        }
        catch (Exception)
        {

        }


    }

    /// <summary>
    /// Template movement is driven at the physics rate.
    /// </summary>
    private void FixedUpdate()
    {
        arrowCameraTemplate.Update();
    }
}
