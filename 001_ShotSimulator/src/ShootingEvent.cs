/*
 * Moves a crosshair across the parent canvas and fires rays along its forward axis.
 * OnPositionUpdate places the crosshair from a screen point. OnShooting sets a flag and casts a
 * ray that either scores a hit target or reports a miss. ShootUIBtn casts the same ray to press
 * the restart, next or last button by name. InitForLimitBound must run before LimitAngles, which
 * clamps rotation angles to the camera's view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BelraLio;
using UnityEngine.UI;
using UnityEngine.Events;

public class ShootingEvent : MonoBehaviour
{
    ValsaNiaHelper valsaNiaHelper;

    public Transform aimTransform;
    public bool limitAimInScrren;

    private RectTransform _rectTransform;
    private RectTransform _canvasRectTransform;

    bool shooting = false;
    /// <summary>
    /// Set by LimitAngles: -1 within bounds, 0 or 1 when y passes the low or high limit, and 2 or 3
    /// for x, with y tested first.
    /// </summary>
    [System.NonSerialized]
    public int outBoundIndex = -1;
    
    private Vector2 _point;

    private float _screenWidthHalf;      //屏宽的一半
    private float _screenHeightHalf;     //屏幕高度的一半
    private float _screenNormal;

    private float _rangeRotateY;
    private float _rangeRotateX;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _canvasRectTransform = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
    }

    void Start()
    {
        
    }

    void LateUpdate()
    {
    }
    public void OnPositionUpdate(Vector2 point)
    {
        _point = point;

        //屏幕坐标转视口坐标
        Vector3 pos = Camera.main.ScreenToViewportPoint(point);

        float width = _canvasRectTransform.sizeDelta.x;
        float height = _canvasRectTransform.sizeDelta.y;

        // Scaling viewport coordinates by the canvas size and subtracting half centres the origin:
        // on a 1920 by 1080 canvas, viewport (0.75, 0.5) becomes (480, 0).
        point.x = width * pos.x;
        point.y = height * pos.y;

        Vector3 canvasPosition = new Vector3(point.x - width * 0.5f, point.y - height * 0.5f, -275);

        //转转换坐标系得准星
        _rectTransform.localPosition = canvasPosition;
        
    }

    public void OnShooting()
    {
        shooting = true;
        Camera.main.ScreenToWorldPoint(_point);

        UpdateCrossHairPosition();

    }

    public bool ShootUIBtn() {
        //射线检测  检测UI的障碍物
        RaycastHit hit;
        if (Physics.Raycast(new Ray(transform.position, transform.forward), out hit))
        {
            GameObject obst = hit.transform.gameObject;  
            if (obst.GetComponent<Button>())
            {
                if (obst.name == "BtnRestart")
                {
                    GeneratingTarget.gm.OnRestart();
                }
                else if (obst.name == "BtnNext")
                {
                    GeneratingTarget.gm.OnBtnNext();
                }
                else if (obst.name == "BtnLast")
                {
                    GeneratingTarget.gm.OnBtnLast();
                }

            }

        }
        // Returns false on every path; the button actions happen only as side effects.
        return false;

    }

    private void Update()
    {
        
      Ray ray = new Ray(transform.position, transform.forward);

      Debug.DrawRay(ray.origin, ray.direction*5000, Color.red);
    }


    void UpdateCrossHairPosition()
    {
        //以游戏物体为原点，向前方发射射线，检测目标
        
        Ray ray = new Ray(transform.position, transform.forward);
        RaycastHit hitInfo;

        bool fire = false;

        if (shooting)
        {
            fire = true;
        }

        // A hit while gm.stop is set returns early, which also skips the reset of shooting at the
        // end.
        if (Physics.Raycast(ray, out hitInfo))
        {
            //停止时射击事件
            if (GeneratingTarget.gm.stop)
            {
                return;
            }
            Debug.LogWarning("打中目标");
            Vector3 hit = hitInfo.point;//击中点的位置
            // Only objects whose names contain "target" are scored, and such objects need a
            // SpineAnimationLoader because its CalculateScore is called directly.
            if (shooting && hitInfo.transform.name.Contains("target"))
            {
                fire = false;
                SpineAnimationLoader tempSpine = hitInfo.transform.GetComponent<SpineAnimationLoader>();
                tempSpine.CalculateScore(hitInfo.point);
            }

        }
        // fire is still true when a shot hit nothing or hit a non-target, and in that case a miss
        // is shown at the crosshair.
        if (fire)
        {
            GeneratingTarget.gm.ShowMiss(transform.position);

        }
        shooting = false;//射击关闭
    }

    void OnFunctionKeyLongPress()
    {
    }
    void InitForLimitBound()
    {
        Camera cam = Camera.main;
        // Half the vertical field of view. _screenNormal is the eye-to-screen distance in pixels,
        // and _rangeRotateY is the matching horizontal half-angle. At 1920 by 1080 with
        // fieldOfView 60, these come to 30, about 935.3 and about 45.7.
        _rangeRotateX = cam.fieldOfView / 2;
        _screenWidthHalf = Screen.width * 0.5f;
        _screenHeightHalf = Screen.height * 0.5f;
        _screenNormal = _screenHeightHalf / Mathf.Tan(_rangeRotateX / 180f * Mathf.PI);
        _rangeRotateY = Mathf.Atan(_screenWidthHalf / _screenNormal) / Mathf.PI * 180;
    }

    Vector3 LimitAngles(Vector3 angles)
    {
        // Euler angles arrive in the range 0 to 360; folding values above 180 to negative, e.g.
        // 350 to -10, lets the limits be symmetric.
        angles.y = angles.y > 180 ? angles.y - 360 : angles.y;
        angles.x = angles.x > 180 ? angles.x - 360 : angles.x;

        float valueY = angles.y;
        float valueX = angles.x;

        if (valueY < -_rangeRotateY)
        {
            outBoundIndex = 0;
        }
        else if (valueY > _rangeRotateY)
        {
            outBoundIndex = 1;
        }
        else if (valueX < -_rangeRotateX)
        {
            outBoundIndex = 2;
        }
        else if (valueX > _rangeRotateX)
        {
            outBoundIndex = 3;
        }
        else
        {
            outBoundIndex = -1;
        }

        //保证y轴转动范围小于180
        angles.y = Mathf.Clamp(valueY, -_rangeRotateY, _rangeRotateY);
        {
            //通过y轴角度计算，长度变化
            float n = _screenNormal / Mathf.Cos(Mathf.Abs(angles.y) / 180f * Mathf.PI);
            // Turning sideways lengthens the distance to the screen, so the vertical limit
            // shrinks: y 45 gives n about 1322.7 and range about 22.2, so an x of 30 is cut to
            // 22.2.
            float range = Mathf.Atan(_screenHeightHalf / n) / Mathf.PI * 180;

            if (Mathf.Abs(valueX) > Mathf.Abs(range))
            {
                angles.x = range * (valueX > 0 ? 1 : -1);
            }
        }
        return angles;
    }
}
