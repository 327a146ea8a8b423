/*
 * Full-screen about panel that registers with the persistent menu-back controller for its
 * lifetime. It closes itself through the view manager, either from the back button with a click
 * sound or from a menu-back event.
 */
using Codes.UI.model.sys;
using VelnoVel;
using UnityEngine;
using UnityEngine.UI;

public class AboutUsView : ViewBase, MenuBackInterface
{
    void Start()
    {
        RectTransformUtils.MakeRectTransformFullScreen(this.transform as RectTransform);
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
    }

    private void OnDestroy()
    {
        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
    }

    public bool OnMenuBack()
    {
        ViewManager<ViewMgr>.Instance.DestroyView<AboutUsView>();
        return true;
    }

    #region UI
    public void Back()
    {
        AudioMgr.ins.PlayBtn();
        ViewManager<ViewMgr>.Instance.DestroyView<AboutUsView>();
    }
    #endregion UI

}
