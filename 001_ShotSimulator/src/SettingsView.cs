/*
 * Drives the top-level settings menu. Each button plays the click sound, then opens a sub-view or
 * an agreement page, quits the app or logs out. Awake adjusts labels and buttons from CommonConfig
 * flags before the view shows. The view stays registered with the menu-back controller from Start
 * until OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using VelnoVel;
using UnityEngine.SceneManagement;

public class SettingsView : ViewBase, MenuBackInterface
{
    private void Awake()
    {
        // Under this flag, two labels are replaced with the alternative text ids shown.
        if (CommonConfig.needToExamine)
        {
            transform.Find("Items/GameSetup").GetComponentInChildren<TextAutoLanguage>().SetText(1234560);
            transform.Find("Items/BtnsRow/BtnQuitGame").GetComponentInChildren<TextAutoLanguage>().SetText(1234561);
        }

        // In standalone mode the logout button is hidden and the quit button moves to local zero,
        // its parent's origin.
        if (CommonConfig.StandaloneMode)
        {
            transform.Find("Items/BtnsRow/BtnQutiLogin").gameObject.SetActive(false);
            transform.Find("Items/BtnsRow/BtnQuitGame").transform.localPosition = Vector3.zero;
        }
    }

    private void Start()
    {
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
    }
    
    private void OnDestroy()
    {
        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
    }

    public bool OnMenuBack()
    {
        ViewMgr.Instance.DestroyView<SettingsView>();
        return true;
    }

    public void GoToGameSetupView()
    {
        AudioMgr.ins.PlayBtn();
        ViewMgr.Instance.ShowView<SettingsGameView>();
    }

    public void GoToGameCourse()
    {
        AudioMgr.ins.PlayBtn();
        ViewMgr.Instance.ShowView<CourseView>();
    }
    
    public void AboutUs()
    {
        AudioMgr.ins.PlayBtn();
        ViewMgr.Instance.ShowView<AboutUsView>();
    }

    public void GoToUserAgreement()
    {
        AudioMgr.ins.PlayBtn();
        // Each tap instantiates a new agreement view from Resources, so repeated taps create
        // separate instances.
        GameObject agreementView = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Views/AgreementView"));
        CanvasUtils.PlusSortOrder(this.gameObject, agreementView);
        agreementView.GetComponent<AgreementView>().EnterUserAgreement();
    }

    public void GoToPrivacyAgreement()
    {
        AudioMgr.ins.PlayBtn();
        GameObject agreementView = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Views/AgreementView"));
        CanvasUtils.PlusSortOrder(this.gameObject, agreementView);
        agreementView.GetComponent<AgreementView>().EnterPrivacyAgreement();
    }

    public void QuitGame()
    {
        AudioMgr.ins.PlayBtn();
        Application.Quit();
    }

    public void QuitLogin()
    {
        AudioMgr.ins.PlayBtn();
        // The stored login token is deleted before the Login scene loads; UserPlayer is closed
        // only if one exists.
        PlayerPrefs.DeleteKey("LoginToken");
        UserPlayer.ins?.Close();
        SceneManager.LoadScene("Login");
    }

    public void Back()
    {
        AudioMgr.ins.PlayBtn();
        ViewMgr.Instance.DestroyView<SettingsView>();
    }
}
