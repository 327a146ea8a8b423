/*
 * Shows a two-step infrared guide. Start lowers and spaces both layouts, one button swaps layout1
 * for layout2, and another replaces Home/InfraredView with the screen-positioning view; back hides
 * Home/InfraredView. The simulated mouse of SB_EventSystem is awakened again on Start when it is
 * already awake, and on back when it is not.
 */
using VelnoVel;
using UnityEngine;
using UnityEngine.UI;

public class InfraredGuidanceView : ViewBase
{
    [SerializeField]
    private GameObject layout1;

    [SerializeField]
    private GameObject layout2;

    void Start()
    {
        // Logs the simulated mouse state only when SB_EventSystem has an instance.
        if (SB_EventSystem.ins != null) Debug.Log("Start*********************************AwakenSimulateMouse:" + SB_EventSystem.ins.simulateMouseIsAwaked.ToString());
        // Calls AwakenSimulateMouse only when the mouse is already marked awake; a missing
        // SB_EventSystem instance skips the call.
        if (SB_EventSystem.ins != null && SB_EventSystem.ins.simulateMouseIsAwaked)
        {
            SB_EventSystem.ins.AwakenSimulateMouse();
        }
        //让第二层ui下降
        layout1.transform.GetComponent<RectTransform>().localPosition = new Vector3(0, -100, 0);
        layout1.GetComponent<VerticalLayoutGroup>().spacing = 30f;
        //让第三层ui比二层ui下降
        layout2.transform.GetComponent<RectTransform>().localPosition = new Vector3(0, -115, 0);
        layout2.GetComponent<VerticalLayoutGroup>().spacing = 30f;
    }


    void OnDestroy()
    {
        
    }

    public void OnClick_EnterLayout2()
    {
        AudioMgr.ins.PlayBtn();
        layout1.SetActive(false);
        layout2.SetActive(true);
    }

    public void OnClick_EnterScreenPositioningView()
    {
        AudioMgr.ins.PlayBtn();
        //切换到校准界面
        ViewManager2.HideView("Home/InfraredView");
        ViewManager2.ShowView("Home/InfraredScreenPositioningView");
    }

    public void OnClick_Back()
    {
        AudioMgr.ins.PlayBtn();
        ViewManager2.HideView("Home/InfraredView");
        //模拟鼠标未唤醒时将其唤醒
        if (SB_EventSystem.ins != null && !SB_EventSystem.ins.simulateMouseIsAwaked)
        {
            SB_EventSystem.ins.AwakenSimulateMouse();
        }
    }
}
