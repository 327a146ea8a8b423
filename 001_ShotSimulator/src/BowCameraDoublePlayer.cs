using System;
using UnityEngine;

/// <summary>
/// A player's bow camera. It turns with that player's aim (CameraToLook for the first player,
/// CameraToLookNew for the second) unless banLogic holds it, closes in a little while the bow is
/// drawn, gives the view to the arrow camera while an arrow is followed, and keeps the field of
/// view the scope sets. With UserSettings.bowCameraFixed the still camera shows the scene and the
/// crosshair moves over it, except while the scope is up.
/// </summary>
public class BowCameraDoublePlayer : MonoBehaviour
{
    [NonSerialized] public PlayerType playerType;
    /// <summary>Aiming by touch: shots keep the last arrow speed instead of the sensor's.</summary>
    public bool isTouchMode;
    public BowCameraFixed bowCameraFixed;

    [NonSerialized] public bool banLogic;
    [NonSerialized] public bool banCameraFieldOfView;
    [NonSerialized] public float defaultCameraFieldOfView;

    Camera cameraComp;
    float fieldOfViewRecord;
    bool arrowFollowing;
    bool scaleAimDisplaying;
    int pullBowFrame = -1;

    /// <summary>Field of view while drawn, as a share of the resting one.</summary>
    const float pullBowFieldOfViewScale = 0.85f;

    protected virtual void Awake()
    {
        cameraComp = GetComponent<Camera>();
        defaultCameraFieldOfView = fieldOfViewRecord = cameraComp.fieldOfView;
    }

    void LateUpdate()
    {
        if (!banLogic)
        {
            if (playerType == PlayerType.FirstPlayer)
            {
                if (CameraToLook.ins)
                {
                    transform.localRotation = CameraToLook.ins.localRotation;
                }
            }
            else if (CameraToLookNew.ins)
            {
                transform.localRotation = CameraToLookNew.ins.localRotation2P;
            }
        }

        bool useFixed = UseFixedCamera();
        cameraComp.enabled = !useFixed && !arrowFollowing;
        Camera fixedCamera = FixedCamera();
        if (fixedCamera)
        {
            fixedCamera.enabled = useFixed && !arrowFollowing;
        }
        if (useFixed)
        {
            CrossHairOfPlayer().UpdatePostionWhenFixedCamera(this);
        }
    }

    Camera FixedCamera()
    {
        return bowCameraFixed ? bowCameraFixed.camera : null;
    }

    bool UseFixedCamera()
    {
        return UserSettings.ins.bowCameraFixed && FixedCamera() && !scaleAimDisplaying;
    }

    protected virtual AimCrossHair CrossHairOfPlayer()
    {
        return GameController.ins.GetAimCrossHair(playerType);
    }

    /// <summary>
    /// The camera that shows this player's view now.
    /// </summary>
    public Camera GetRenderCamera()
    {
        return UseFixedCamera() ? FixedCamera() : cameraComp;
    }

    public void SetArrowFollowing(bool following)
    {
        arrowFollowing = following;
    }

    public bool GetArrowFollowing()
    {
        return arrowFollowing;
    }

    public void SetCameraFieldOfView(float fieldOfView)
    {
        cameraComp.fieldOfView = fieldOfView;
    }

    /// <summary>
    /// The resting field of view; it is shown at once unless the scope holds the view.
    /// </summary>
    public void SetCameraFieldOfViewRecord(float fieldOfView)
    {
        fieldOfViewRecord = fieldOfView;
        if (!banCameraFieldOfView)
        {
            cameraComp.fieldOfView = fieldOfView;
        }
    }

    /// <summary>
    /// Putting the scope down brings back the resting field of view it replaced.
    /// </summary>
    public void SetScaleAimDisplaying(bool displaying)
    {
        if (scaleAimDisplaying && !displaying)
        {
            cameraComp.fieldOfView = fieldOfViewRecord;
        }
        scaleAimDisplaying = displaying;
    }

    /// <summary>Each frame of the draw closes the view in a little more.</summary>
    public void updateFollowPullBow()
    {
        pullBowFrame = Time.frameCount;
        if (!banCameraFieldOfView)
        {
            cameraComp.fieldOfView = Mathf.Lerp(cameraComp.fieldOfView, fieldOfViewRecord * pullBowFieldOfViewScale, Time.deltaTime * 2);
        }
    }

    /// <summary>
    /// Each frame the bow is not drawn the view eases back; a frame that is drawing is left to
    /// updateFollowPullBow.
    /// </summary>
    public void updateGiveUpPullBow()
    {
        if (pullBowFrame == Time.frameCount || banCameraFieldOfView)
        {
            return;
        }
        cameraComp.fieldOfView = Mathf.Lerp(cameraComp.fieldOfView, fieldOfViewRecord, Time.deltaTime * 6);
    }
}
