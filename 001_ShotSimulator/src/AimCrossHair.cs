/*
 * Keeps one player's crosshair image on screen and turns its position into aim data. Update shows
 * the image only while onlyShow is set and that player's ArmBowDoublePlayer reports it can shoot,
 * and SetVisiable touches the Image only when that flag changes. The crosshair is placed either by
 * UpdatePostionWhenFixedCamera, which projects the bow camera's forward hit point through the
 * fixed camera into the parent rect, or by openDisplayToCenter. UpdatePositionByModuleRotation
 * stores a clamped rotation and sets the outbound flags. GetRaycastHit casts from mainCamera
 * through crosshairTran against a layer owned by that player, so mainCamera and crosshairTran must
 * be assigned first.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using Newtonsoft.Json;

public class AimCrossHair : MonoBehaviour {
	
	public Camera mainCamera;

	/** 归哪个玩家，仇恨判断用 */
	[HideInInspector]
	public PlayerType playerType;
    [NonSerialized]
    public bool outboundLeft;
    [NonSerialized]
    public bool outboundRight;
    [NonSerialized]
    public bool outboundUp;
    [NonSerialized]
    public bool outboundDown;

    bool onlyShow = true;
    bool visiable = false;

    [NonSerialized]
    public int shootBackTime = 0;
    [NonSerialized]
    public float shootOffsetAngleScale = 0f;

    Quaternion currentRotation = Quaternion.identity;


    #region 测试
    class MouseTest
    {
        Quaternion quat = Quaternion.identity;
        float moveSensitivity = 30;
        /// <summary>
        /// type 0 reads WASD and type 1 the arrow keys; any other value returns the orientation
        /// unchanged. The else-if chain applies at most one key per call, and left-multiplying
        /// turns about the world up and right axes at 30 degrees per second.
        /// </summary>
        public Quaternion Update(int type)
        {
            if (type == 0)
            {
                if (Input.GetKey(KeyCode.A))
                {
                    quat = Quaternion.AngleAxis(-moveSensitivity * Time.deltaTime, Vector3.up) * quat;
                }
                else if (Input.GetKey(KeyCode.D))
                {
                    quat = Quaternion.AngleAxis(moveSensitivity * Time.deltaTime, Vector3.up) * quat;
                }
                else if (Input.GetKey(KeyCode.W))
                {
                    quat = Quaternion.AngleAxis(-moveSensitivity * Time.deltaTime, Vector3.right) * quat;
                }
                else if (Input.GetKey(KeyCode.S))
                {
                    quat = Quaternion.AngleAxis(moveSensitivity * Time.deltaTime, Vector3.right) * quat;
                }
            }
            else if (type == 1)
            {
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    quat = Quaternion.AngleAxis(-moveSensitivity * Time.deltaTime, Vector3.up) * quat;
                }
                else if (Input.GetKey(KeyCode.RightArrow))
                {
                    quat = Quaternion.AngleAxis(moveSensitivity * Time.deltaTime, Vector3.up) * quat;
                }
                else if (Input.GetKey(KeyCode.UpArrow))
                {
                    quat = Quaternion.AngleAxis(-moveSensitivity * Time.deltaTime, Vector3.right) * quat;
                }
                else if (Input.GetKey(KeyCode.DownArrow))
                {
                    quat = Quaternion.AngleAxis(moveSensitivity * Time.deltaTime, Vector3.right) * quat;
                }
            }
            return quat;
        }
    }
    #endregion

    void Start()
    {
        // shootLevel indexes three-entry tables, so it must be 0, 1 or 2; level 1 gives
        // shootBackTime 2 and shootOffsetAngleScale 10.
        var n = UserSettings.ins.shootLevel;
        shootBackTime = new int[] { 0, 2, 5 }[n];

        shootOffsetAngleScale = new float[] { 0, 10, 10 }[n];
    }

    private void OnDestroy()
    {
    }
    void Update () {
        // Evaluated every frame; IsCanShoot is true only in phase 2 while no arrow camera is
        // following.
        SetVisiable(onlyShow && GameController.ins.GetArmBowDoublePlayer(playerType).IsCanShoot());
    }
    public void SetOnlyShow(bool onlyShow) {
        this.onlyShow = onlyShow;
    }
    public bool GetOnlyShow()
    {
        return onlyShow;
    }
    private int GetPlayerIndex()
    {
        if (playerType == 0)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }
    public void UpdatePositionByModuleRotation(Quaternion moduleRotation, Vector4 bound) {

        // eulerAngles come back in 0..360, so values above 180 are shifted negative before
        // clamping: x 350 becomes -10, and y 200 becomes -160 and is clamped to -80. Roll is kept.
        Vector3 euler = moduleRotation.eulerAngles;
        euler.x = Mathf.Clamp((euler.x > 180) ? euler.x - 360 : euler.x, -80, 80);
        euler.y = Mathf.Clamp((euler.y > 180) ? euler.y - 360 : euler.y, -80, 80);
        moduleRotation= Quaternion.Euler(euler);

        currentRotation = moduleRotation;

        // The module rotation is applied in the camera's frame, then a point one unit along it is
        // projected to screen pixels.
        Vector3 forward = mainCamera.transform.rotation * moduleRotation * Vector3.forward;

        Vector3 moveTargetPos = mainCamera.transform.position + forward;

        Vector3 moveTargetScreenPos = mainCamera.WorldToScreenPoint(moveTargetPos);
        // bound packs the screen rectangle as x = left, y = right, z = top, w = bottom, in pixels
        // with y growing upward.
        outboundLeft = moveTargetScreenPos.x < bound.x;
        outboundRight = moveTargetScreenPos.x > bound.y;
        outboundUp = moveTargetScreenPos.y > bound.z;
        outboundDown = moveTargetScreenPos.y < bound.w;
        moveTargetScreenPos.x = Mathf.Clamp(moveTargetScreenPos.x, bound.x, bound.y);
        moveTargetScreenPos.y = Mathf.Clamp(moveTargetScreenPos.y, bound.w, bound.z);
    }

    public RaycastHit GetRaycastHit()
    {
        float raycastDistance = 100;

        // The player index is only ever 0 or 1, so the mask ends as layer 6 for the first player
        // and layer 7 for the second.
        int layerMask = 0x0100;
        if (GetPlayerIndex() == 0)
        {
            layerMask = (1 << 6);
        }
        else if (GetPlayerIndex() == 1)
        {
            layerMask = (1 << 7);
        }

        Ray ray = mainCamera.ScreenPointToRay(this.crosshairTran.position);
        Debug.DrawRay(ray.origin, ray.direction * 1000, Color.yellow, 5f);
        // When nothing on the mask lies within 100 units, rayHit stays default with a null
        // collider, and that value is returned.
        bool ret = Physics.Raycast(ray.origin, ray.direction, out RaycastHit rayHit, raycastDistance, layerMask);
        return rayHit;
        
    }

    /// <summary>
    /// Sets the named layer on every descendant, children first, then on this transform.
    /// </summary>
    private void ChangeLayer(Transform transform, string layer)
    {
        if(transform.childCount > 0)
        {
            for(int i = 0; i < transform.childCount; i++)
            {
                ChangeLayer(transform.GetChild(i), layer);
            }
            transform.gameObject.layer = LayerMask.NameToLayer(layer);
        }
        else
        {
            transform.gameObject.layer = LayerMask.NameToLayer(layer);
        }

        if(transform.name == "_hunse_jian")
        {
            Debug.Log(transform.gameObject.layer);
        }
    }



   

    private RectTransform _parentRTF;
    private RectTransform parentRTF
    {
        get
        {
            // Unity's overloaded bool check also refetches a destroyed cache; the crosshair's
            // direct parent must carry a RectTransform.
            if (!_parentRTF)
            {
                _parentRTF = transform.parent.GetComponent<RectTransform>();
            }
            return _parentRTF;
        }
    }


    Vector3 centerPoint = new Vector3(0f, 1f, 0f);
    Vector3 targetPosition;
    public void UpdatePostionWhenFixedCamera(BowCameraDoublePlayer bowCameraDoublePlayer)  //当使用固定相机，校准屏幕方位后，需要随着瞄准镜方向及时设置瞄准镜在屏幕上的位置，该方法完成此需求
    {

        Transform point = bowCameraDoublePlayer.transform;
        RaycastHit _hit;
        if (Physics.Raycast(new Ray(point.position, point.forward), out _hit, 100))//射线检测在100m之前是否碰到了模型
        {
            targetPosition = _hit.point;
        }
        else
        {
            targetPosition = point.position + point.forward * 100;
        }

        // Viewport values run 0..1; subtracting centerPoint leaves x in 0..1 and turns y into
        // -1..0, measured from the parent's top-left corner.
        var screen_foucs_position = bowCameraDoublePlayer.bowCameraFixed.camera.WorldToViewportPoint(targetPosition) - this.centerPoint;

        // x is scaled by half the parent width and y by the full height, so a viewport centre
        // (0.5, 0.5) lands at (0.25 width, -0.5 height), the spot openDisplayToCenter uses.
        screen_foucs_position.x *= this.parentRTF.rect.width * 0.5f;
        screen_foucs_position.y *= this.parentRTF.rect.height;
        screen_foucs_position.z = 0;

        crosshairTran.localPosition = screen_foucs_position;
        if (this.action_UpdatePostionWhenFixedCamera != null)
        {
            this.action_UpdatePostionWhenFixedCamera();
        }
    }

    private void SetVisiable(bool value)
    {
        // Skipping unchanged values avoids a GetComponent call on every Update.
        if (visiable == value)
            return;
        visiable = value;
        crosshairTran.GetComponent<Image>().enabled = visiable;
    }

    public void SyncVisiable()
    {
        // Sets the Image from onlyShow alone, without the can-shoot check; the next Update changes
        // it if the combined condition differs.
        visiable = GetOnlyShow();
        crosshairTran.GetComponent<Image>().enabled = visiable;
    }

    public Transform crosshairTran;
    public void openDisplayToCenter()
    {
        if (this.GetPlayerIndex() == 0)
        {
            crosshairTran.transform.localPosition = new Vector3(0.25f * parentRTF.rect.width, -parentRTF.rect.height * 0.5f, 0);
        }else if (this.GetPlayerIndex() == 1)
        {
            crosshairTran.transform.localPosition = new Vector3(0.25f * parentRTF.rect.width, -parentRTF.rect.height * 0.5f, 0);
        }
    }

    public Action action_UpdatePostionWhenFixedCamera;
}
