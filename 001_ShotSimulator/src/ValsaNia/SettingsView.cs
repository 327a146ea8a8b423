/*
 * Drives the settings screen: a left menu of buttons under panelLeftContent, and matching boxes
 * under PanelContent shown one at a time. Start picks the menu entries and their order from
 * CommonConfig.OP and bInfraredApp, then SortChildObjects hides the rest and reorders the ones
 * kept. Clicking an entry highlights it and, if it was not already lit, ShowBox hides every box
 * and shows the one mapped to that entry's name. While alive, the view is registered in
 * PersistenHandler's back-button list.
 */
using JCEngineCore;
using VelnoVel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ValsaNia
{
    public class SettingsView : ViewBase, MenuBackInterface
    {
        [SerializeField] Transform panelLeftContent;
        [SerializeField] Transform BtnNewUserObj;
        [SerializeField] Text GameVersionText;

        void Start()
        {
            PersistenHandler.ins?.menuBackCtr.views.Add(this);
            // Each map lists entry names in display order; values start null and are filled in by
            // SortChildObjects.
            Dictionary<string, Transform> actionMap;
            switch (CommonConfig.OP)
            {
                case OperatingPlatform.A:
                case OperatingPlatform.C:
                    // ✅ 基础数据
                    actionMap = new Dictionary<string, Transform>
                    {
                        { "BtnSound", null },
                        { "BtnLanguage", null },
                    };

                    // The infrared app leaves out BtnScreenDistance and sorts at once; otherwise
                    // the same list is built with BtnScreenDistance after BtnLanguage.
                    if (CommonConfig.bInfraredApp)
                    {
                        actionMap.Add("BtnLevel", null);
                        actionMap.Add("BtnUserAgreement", null);
                        actionMap.Add("BtnPrivacyPolicy", null);
                        actionMap.Add("BtnAboutUs", null);
                        actionMap.Add("BtnSignOut", null);

                        SortChildObjects(actionMap);
                        return;
                    }

                    actionMap.Add("BtnScreenDistance", null);

                    actionMap.Add("BtnLevel", null);

                    // ✅ 三项关于软件
                    actionMap.Add("BtnUserAgreement", null);
                    actionMap.Add("BtnPrivacyPolicy", null);

                    // ✅ version按钮
                    actionMap.Add("BtnAboutUs", null);
                    // ✅ 退出登录
                    actionMap.Add("BtnSignOut", null);

                    break;
                // Platform B drops screen distance, the agreement pages and sign out, and adds
                // BtnUserSettings and BtnBackStageManagement.
                case OperatingPlatform.B:
                    actionMap = new Dictionary<string, Transform>
                    {
                        { "BtnSound", null },
                        { "BtnLanguage", null },
                        { "BtnLevel", null },
                        { "BtnUserSettings", null },
                        { "BtnBackStageManagement", null },
                        { "BtnAboutUs", null },
                    };
                    break;
                // Any other platform returns before sorting, so every menu child keeps its scene
                // state and order.
                default:
                    return;
            }
            SortChildObjects(actionMap);
        }

        void SortChildObjects(Dictionary<string, Transform> actionMap)
        {
            // Children whose names are map keys become the map values; all others are deactivated.
            // For example, on platform B a BtnNewUser child is hidden, and with no
            // BtnBackStageManagement child BtnAboutUs ends up at index 4.
            foreach (Transform child in panelLeftContent)
            {
                if (actionMap.ContainsKey(child.name))
                    actionMap[child.name] = child;
                else
                    child.gameObject.SetActive(false);
            }
            // Keys with no matching child stay null and are dropped. The kept entries take sibling
            // indices 0, 1, 2… in the order actionMap yields its values, and only after the scan,
            // so moving siblings cannot disturb the child enumeration.
            var sortedTransforms = actionMap.Values.Where(child => child != null).ToList();
            for (int i = 0; i < sortedTransforms.Count; i++)
            {
                sortedTransforms[i].SetSiblingIndex(i);
            }
        }
        void OnDestroy()
        {
            PersistenHandler.ins?.menuBackCtr.views.Remove(this);
        }


        /// <summary>
        /// Same path as OnClick_Back, but plays no button sound.
        /// </summary>
        public bool OnMenuBack()
        {
            ViewManager2.HideView("Home/SettingsView");
            return true;
        }

        /// <summary>
        /// BtnNewUser is in no menu map, so SortChildObjects hides it if it sits under
        /// panelLeftContent, yet this still selects it. If BtnNewUserObj is not a child of
        /// panelLeftContent, nothing matches: every entry is dimmed and no box changes.
        /// </summary>
        public void OnClick_BtnNewUser()
        {
            OnClick_PanelLeftItem(BtnNewUserObj.transform);
        }

        // ------------------------------------------------------------------------
        // 点击左侧菜单
        public void OnClick_PanelLeftItem(Transform target)
        {
            foreach (Transform child in panelLeftContent)
            {
                // BtnSignOut is skipped entirely, so it is never lit or dimmed and never opens a
                // box.
                if (child.name == "BtnSignOut")
                    continue;
                // Every other menu child must have Text and LightMask children.
                Text uiText = child.Find("Text").GetComponent<Text>();
                if (child == target)
                {
                    uiText.fontStyle = FontStyle.Bold;
                    uiText.color = Color.white;
                    var boxLightMask = child.Find("LightMask");
                    bool b = boxLightMask.gameObject.activeSelf;
                    boxLightMask.gameObject.SetActive(true);
                    // LightMask also marks the current selection: clicking the lit entry again
                    // finds it active, so no sound plays and the boxes are not switched again.
                    if (!b) // 从来没有显示
                    {
                        AudioMgr.ins.PlayBtn();
                        ShowBox(child.name);
                    }
                }
                else
                {
                    uiText.fontStyle = FontStyle.Normal;
                    uiText.color = Color.gray;
                    child.Find("LightMask").gameObject.SetActive(false);
                }
            }
        }

        void ShowBox(string itemName)
        {
            var showFunctionDict = new Dictionary<string, System.Action<bool>>
            {
            { "BtnSound", ShowBoxSound },
            { "BtnLevel", ShowBoxLevel },
            { "BtnNewUser", ShowBoxNewUser },
            { "BtnUserSettings", ShowBoxUserSettings },
            { "BtnBackStageManagement", ShowBackStageManagement },
            { "BtnLanguage", ShowBoxLanguage },
            { "BtnUserAgreement", ShowBoxUserAgreement },
            { "BtnPrivacyPolicy", ShowBoxPrivacyPolicy },
            { "BtnAboutUs", ShowBoxAboutUs },
            };

            // In the infrared app BoxScreenDistance is left as it is, neither hidden nor shown
            // here.
            if (!CommonConfig.bInfraredApp)
                showFunctionDict["BtnScreenDistance"] = ShowBoxScreenDistance;

            // Every box is hidden first, so a name with no mapping leaves no box visible.
            foreach (var fun in showFunctionDict.Values)
            {
                fun(false);
            }
            if (showFunctionDict.TryGetValue(itemName, out var func))
            {
                func(true);
            }
        }

        public void ShowBoxUserSettings(bool show)
        {
            transform.Find("PanelContent/BoxUserSettings").gameObject.SetActive(show);
        }
        public void ShowBackStageManagement(bool show)
        {
            transform.Find("PanelContent/BoxBackStageManagement").gameObject.SetActive(show);
        }
        public void ShowBoxSound(bool show)
        {
            transform.Find("PanelContent/BoxSound").gameObject.SetActive(show);
        }
        void ShowBoxLevel(bool show)
        {
            transform.Find("PanelContent/BoxLevel").gameObject.SetActive(show);
        }
        void ShowBoxNewUser(bool show)
        {
            transform.Find("PanelContent/BoxNewUser").gameObject.SetActive(show);
        }
        void ShowBoxScreenDistance(bool show)
        {
            transform.Find("PanelContent/BoxScreenDistance").gameObject.SetActive(show);
        }

        void ShowBoxLanguage(bool show)
        {
            transform.Find("PanelContent/BoxLanguage").gameObject.SetActive(show);
        }
        void ShowBoxUserAgreement(bool show)
        {
            transform.Find("PanelContent/BoxUserAgreement").gameObject.SetActive(show);
        }
        void ShowBoxPrivacyPolicy(bool show)
        {
            transform.Find("PanelContent/BoxPrivacyPolicy").gameObject.SetActive(show);
        }
        void ShowBoxAboutUs(bool show)
        {
            transform.Find("PanelContent/BoxAboutUs").gameObject.SetActive(show);
            // The version label is rewritten on every call, including the hide pass that ShowBox
            // makes on each selection.
            GameVersionText.text = "V" + Application.version;
        }

        public void ShowModalConfirmSignOut(bool show)
        {
            transform.Find("ModalConfirmSignOut").gameObject.SetActive(show);
        }

        public void OnClick_QuitGame()
        {
            AudioMgr.ins.PlayBtn();
            Application.Quit();
        }
        /// <summary>
        /// Only opens the dialog; the sign-out itself happens in ModalConfirmSignOut.OnCLick_Yes.
        /// </summary>
        public void OnClick_SignOut()
        {
            AudioMgr.ins.PlayBtn();
            ShowModalConfirmSignOut(true);
        }
        public void OnClick_Back()
        {
            AudioMgr.ins.PlayBtn();
            ViewManager2.HideView("Home/SettingsView");
        }
    }
}
