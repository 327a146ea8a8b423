/*
 * A persistent singleton that drives a simulated mouse pointer from either device orientation or
 * infrared screen points, and sends clicks to MouseConfirm. MoveSimulateMouse only stores a target
 * rotation. Update smooths that rotation and maps it to a screen position, but only while the
 * pointer is awake and AimHandler reports a running 9-axis sensor. After any click attempt, a
 * one-second cooldown blocks rotation input, infrared moves and further clicks. Hovering a target
 * marks it selectable, and standalone mode adds KeyBoardSelector for keyboard selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class SB_EventSystem : MonoBehaviour
{
    public static SB_EventSystem ins;

    [SerializeField] public MouseConfirm mouseConfirm;
    [SerializeField] public OBVATO.Unity.SimulateMouse simulateMouse;

    [System.NonSerialized] public bool simulateMouseIsAwaked = false;

    Quaternion newAxisQuat = Quaternion.identity;
    Quaternion nowAxisQuat = Quaternion.identity;
    Vector2 mousePointerPosition;

    void Awake()
    {
        if (ins)
        {
            Destroy(gameObject);
            return;
        }
        ins = this;
        DontDestroyOnLoad(gameObject);

        // AwakenSimulateMouse toggles the pointer, so this call turns it on only if the
        // simulateMouse object starts out inactive.
        AwakenSimulateMouse();
    }

    private void Start()
    {
        InitListenerForMouseHoverHightColor();

        //模拟鼠标键盘导航(PC)
        if (CommonConfig.StandaloneMode)
        {
            gameObject.AddComponent<KeyBoardSelector>();
        }
    }

    void Update()
    {
        // The pointer is driven from orientation except in the CALRAREX demo debug mode.
        if (!ScreenLocate.Main || !ScreenLocate.Main.DebugOnCALRAREXDemo)
            UpdateMoveSimulateMouse();
    }

    void InitListenerForMouseHoverHightColor()
    {
        simulateMouse.OnPointerEnter += (target) =>
        {
            mouseConfirm.SetSelectable(target);
        };
    }

    /// <summary>
    /// 唤醒模拟鼠标
    /// </summary>
    public void AwakenSimulateMouse()
    {
        // The awake flag is the pointer's new active state, which is the opposite of its current
        // one.
        simulateMouseIsAwaked = !simulateMouse.gameObject.activeSelf;
        simulateMouse.gameObject.SetActive(simulateMouseIsAwaked);
        try
        {
            // Listener exceptions are logged, so the toggle still takes effect.
            GlobalEventCenter.ins.onSimulateMouseAwakeChanged?.Invoke(simulateMouseIsAwaked);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    /// <summary>
    /// 移动模拟鼠标(或摄像头)
    /// </summary>
    /// <param name="axisQuat">轴心四元数</param>
    public void MoveSimulateMouse(Quaternion axisQuat)
    {
        if (IsClickMouseCooling()) return;

        newAxisQuat = axisQuat;
    }
    void UpdateMoveSimulateMouse()
    {
        if (!simulateMouseIsAwaked)
            return;

        if (!AimHandler.ins.bRuning9Axis())
            return;

        // Each frame the pointer moves 26.4% of the remaining rotation toward the target.
        nowAxisQuat = Quaternion.Lerp(nowAxisQuat, newAxisQuat, 0.264f);
        Vector3 eulerAngles = FormatQuat(nowAxisQuat).eulerAngles;
        // Euler angles come in the range 0 to 360. They are shifted to signed values, then pitch
        // is clamped to ±12.5 degrees and yaw to ±22.2 degrees.
        eulerAngles.x = Mathf.Clamp((eulerAngles.x > 180f)? (eulerAngles.x - 360f) : eulerAngles.x, -12.5f, 12.5f);
        eulerAngles.y = Mathf.Clamp((eulerAngles.y > 180f) ? (eulerAngles.y - 360f) : eulerAngles.y, -22.2f, 22.2f);

        // Example: yaw 0 gives half the screen width and yaw 22.2 gives the full width. Pitch 0
        // gives half the height, and pitch -12.5 gives the full height.
        mousePointerPosition.x = (eulerAngles.y + 22.2f) / 44.4f * Screen.width;
        mousePointerPosition.y = (12.5f - eulerAngles.x) / 25f * Screen.height;
        simulateMouse.SetMousePointerPosition(mousePointerPosition);
    }
    Quaternion FormatQuat(Quaternion quat)
    {
        // Rebuilding the rotation from its forward direction alone drops any roll.
        return Quaternion.LookRotation(quat * Vector3.forward);
    }

    /// <summary>
    /// 移动模拟鼠标(用于红外)
    /// </summary>
    /// <param name="point">像素点(注:虚拟屏幕标准点,不需要换算像素)</param>
    public void MoveSimulateMouseByInfrared(Vector2 point)
    {
        // Infrared points are applied as given, with no smoothing and no 9-axis check.
        if (!simulateMouseIsAwaked)
            return;

        if (IsClickMouseCooling()) return;

        simulateMouse.SetMousePointerPosition(point);
    }

    MouseTest mouseTest = new MouseTest();
    /// <summary>
    /// A keyboard test driver: A and D turn yaw and W and S turn pitch at 30 degrees per second, E
    /// toggles the pointer, and R clicks.
    /// </summary>
    class MouseTest
    {
        Quaternion quat = Quaternion.identity;
        float moveSensitivity = 30f;
        public void Update()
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

            ins.MoveSimulateMouse(quat);

            if (Input.GetKeyDown(KeyCode.E))
            {
                ins.AwakenSimulateMouse();
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                ins.ClickMouse();
            }
        }
    }

    void RecordClickMouseTime()
    {
        _lastClickMouseTime = Time.realtimeSinceStartup;
    }
    bool IsClickMouseCooling()
    {
        return Time.realtimeSinceStartup - _lastClickMouseTime < 1f;
    }

    /// <summary>
    /// The start value of -100 means no cooldown is active when the app launches.
    /// </summary>
    float _lastClickMouseTime = -100f;

    /// <summary>
    /// 模拟鼠标点击
    /// </summary>
    public void ClickMouse()
    {
        // The cooldown is checked before the time is recorded, so even a blocked click restarts
        // the window. For example, clicks at 0.0, 0.6 and 1.2 s: only the first fires.
        bool bShootCooling = IsClickMouseCooling();
        RecordClickMouseTime();
        if (bShootCooling) return;
        mouseConfirm.OnClikc_Confirm(true);
        Debug.Log("射击触发按钮："+Time.realtimeSinceStartup);
    }
}
