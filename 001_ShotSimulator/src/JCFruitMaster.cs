using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// FruitMaster's aim crosshair switch, on the crosshair image. The image shows while the crosshair
/// is open in the settings and onlyShow is set, and always while AutoResetView is open. The
/// crosshair button (OverallLogics) and the simulated mouse switch onlyShow, as in the other games.
/// </summary>
public class JCFruitMaster : MonoBehaviour
{
    public static JCFruitMaster ins;

    private bool open;
    private bool onlyShow = true;
    private Image image;

    void Awake()
    {
        ins = this;
        image = GetComponent<Image>();
    }

    void Start()
    {
        open = UserSettings.ins.openCrossHair;
        UpdateHideShow(SB_EventSystem.ins && SB_EventSystem.ins.simulateMouseIsAwaked);
        GlobalEventCenter.ins.onSimulateMouseAwakeChanged += UpdateHideShow;

        // Outside 9-axis aiming the stored crosshair value overrides the mouse-based choice.
        if (AimHandler.ins && !AimHandler.ins.bRuning9Axis() && InfraredDemo._ins)
        {
            SetOnlyShow(InfraredDemo._ins.getCrosshairValue() == 1);
        }
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
        GlobalEventCenter.ins.onSimulateMouseAwakeChanged -= UpdateHideShow;
    }

    void Update()
    {
        image.enabled = AutoResetView.ins != null || (open && onlyShow);
    }

    private void UpdateHideShow(bool mouseAwaked)
    {
        SetOnlyShow(!mouseAwaked);
    }

    public void SetOnlyShow(bool onlyShow)
    {
        this.onlyShow = onlyShow;
    }

    public bool GetOnlyShow()
    {
        return onlyShow;
    }
}
