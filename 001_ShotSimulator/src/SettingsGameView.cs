/*
 * Drives the in-game settings panel. Start reads each stored option from UserSettings into its
 * checkbox or label, and each button handler changes one option, saves UserSettings at once and
 * re-renders that control. The screen-size field writes UserSettings.bowRotateConvert and shows
 * the suggested screen distance derived from it. The view stays registered with the menu-back
 * controller from Start until OnDestroy, and CommonConfig flags hide some rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UVCInfrared;
using VelnoVel;
using OBVATO;

public class SettingsGameView : ViewBase, MenuBackInterface
{
    /// <summary>
    /// Two check images: index 0 is enabled when the crosshair is on and index 1 when it is off, so
    /// exactly one shows at a time.
    /// </summary>
    [SerializeField]
    Image[] crossHairOptionChecks;
    InputField inputSize;
    Text inputDistanceText;

    private void Start()
    {
        // Registering here and removing in OnDestroy lets the menu-back controller call OnMenuBack
        // while the view exists; the null-conditional skips this when there is no
        // PersistenHandler.
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
        transform.Find("Items/BGM/Check").gameObject.SetActive(UserSettings.ins.openBGM);
        transform.Find("Items/Effect/Check").gameObject.SetActive(UserSettings.ins.openEffect);
        transform.Find("Items/BowCameraFixed/Check").gameObject.SetActive(UserSettings.ins.bowCameraFixed);
        transform.Find("Items/TrainMode/Check").gameObject.SetActive(UserSettings.ins.trainMode);
        RenderSelectCrossHairOption();
        RenderShootLevel();
        RenderActualArrowWeight();
        InitForRotateConvert();
        // When language switching is banned, the Language row is hidden and the TrainMode row is
        // widened to fill the space.
        if (CommonConfig.banLanguageChangeSwitch)
        {
            transform.Find("Items/Language").gameObject.SetActive(false);
            StartCoroutine(FixMaxRow(transform.Find("Items/TrainMode") as RectTransform));
        }
    }

    private System.Collections.IEnumerator FixMaxRow(RectTransform rtf)
    {
        // Waits one frame so the GridLayoutGroup has placed the rows before it is disabled; the
        // rows keep those positions while TrainMode is stretched to its parent's full width.
        yield return null;
        rtf.GetComponentInParent<UnityEngine.UI.GridLayoutGroup>().enabled = false;
        Vector2 v = rtf.sizeDelta;
        v.x = (rtf.parent as RectTransform).rect.width;
        rtf.sizeDelta = v;
    }

    private void OnDestroy()
    {
        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
    }

    public bool OnMenuBack()
    {
        ViewMgr.Instance.DestroyView<SettingsGameView>();
        return true;
    }

    void InitForRotateConvert()
    {
        inputSize = transform.Find("RotateConvert/InputSize").GetComponent<InputField>();
        inputDistanceText = transform.Find("RotateConvert/InputDistance").GetComponentInChildren<Text>();
        // Runs when editing ends. The field is cleared so that its placeholder, which
        // ShowScreenSize fills, shows the stored value; text that does not parse is dropped with
        // no message.
        UnityAction<string> callback = new UnityAction<string>((string str) =>
        {
            inputSize.SetTextWithoutNotify("");
            double parsed;
            if (!double.TryParse(str, out parsed))
            {
                return;
            }
            // The value is rounded to two decimals before the range check, so "55.678" becomes
            // 55.68. A value outside 1 to 120 inclusive, such as 0.5, only shows a tip and changes
            // nothing.
            float size = (float)Math.Round(parsed, 2);
            if (size < 1 || size > 120) 
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("输入值不在常规范围内"));
                return;
            }
            ShowScreenSize(size);
            UserSettings.ins.bowRotateConvert.screenSize = size;
            UserSettings.ins.Save();
            // The advised distance is read back after the new size is stored, so it reflects the
            // value just saved.
            ShowScreenDistance(UserSettings.ins.bowRotateConvert.GetAdviseScreenDistance());
            
        });
        inputSize.onEndEdit.AddListener(callback);
        ShowScreenSize(UserSettings.ins.bowRotateConvert.screenSize);
        ShowScreenDistance(UserSettings.ins.bowRotateConvert.GetAdviseScreenDistance());
        // Release builds hide both the screen-size input row and the BowCameraFixed row.
        if (CommonConfig.isReleaseVersion)
        {
            inputSize.transform.parent.gameObject.SetActive(false);
            transform.Find("Items/BowCameraFixed").gameObject.SetActive(false);
        }
    }
    void ShowScreenSize(float v)
    {
        // The value is shown through the placeholder's localized format, not as input text.
        // "#0.00" always gives two decimals, so 7 is shown as "7.00".
        string str = v.ToString("#0.00");
        TextAutoLanguage2 lang = inputSize.transform.Find("Placeholder").GetComponent<TextAutoLanguage2>();
        lang.textFormatArgs = new object[] { str };
        lang.ApplyToText();
    }
    void ShowScreenDistance(float v)
    {
        TextAutoLanguage2 lang = inputDistanceText.GetComponent<TextAutoLanguage2>();
        lang.textFormatArgs = new object[] { v.ToString("#0.00") };
        lang.ApplyToText();
    }

    /// <summary>
    /// Receives a check image, flips it, and chooses the setting from the prefix of the parent
    /// object's name, testing BGM, Effect, BowCameraFixed and TrainMode in that order. A parent
    /// that matches none of them flips on screen but saves nothing.
    /// </summary>
    public void CheckBox(GameObject checkBox)
    {
        AudioMgr.ins.PlayBtn();
        checkBox.SetActive(!checkBox.activeSelf);
        if (checkBox.transform.parent.gameObject.name.StartsWith("BGM"))
        {
            UserSettings.ins.openBGM = checkBox.activeSelf;
            UserSettings.ins.Save();
        }
        else if (checkBox.transform.parent.gameObject.name.StartsWith("Effect"))
        {
            UserSettings.ins.openEffect = checkBox.activeSelf;
            UserSettings.ins.Save();
        }
        else if (checkBox.transform.parent.gameObject.name.StartsWith("BowCameraFixed"))
        {
            UserSettings.ins.bowCameraFixed = checkBox.activeSelf;
            UserSettings.ins.Save();
        }
        else if (checkBox.transform.parent.gameObject.name.StartsWith("TrainMode"))
        {
            UserSettings.ins.trainMode = checkBox.activeSelf;
            UserSettings.ins.Save();
        }
    }

    public void SelectCrossHairOption(bool on)
    {
        AudioMgr.ins.PlayBtn();
        UserSettings.ins.openCrossHair = on;
        UserSettings.ins.Save();
        RenderSelectCrossHairOption();
    }

    private void RenderSelectCrossHairOption()
    {
        crossHairOptionChecks[0].enabled = UserSettings.ins.openCrossHair;
        crossHairOptionChecks[1].enabled = !UserSettings.ins.openCrossHair;
    }

    /// <summary>
    /// Switches between English and Chinese by updating all three localization components together;
    /// any other current language leaves everything unchanged.
    /// </summary>
    public void ChangeLanguage()
    {
        AudioMgr.ins.PlayBtn();
        if (TextAutoLanguage2.GetLanguage() == LanguageEnum.English)
        {
            TextAutoLanguage.ChangeLanguage(LanguageEnum.Chinese);
            TextAutoLanguage2.ChangeLanguage(LanguageEnum.Chinese);
            ImageAutoLanguage.ChangeLanguage(LanguageEnum.Chinese);
        }
        else if (TextAutoLanguage2.GetLanguage() == LanguageEnum.Chinese)
        {
            TextAutoLanguage.ChangeLanguage(LanguageEnum.English);
            TextAutoLanguage2.ChangeLanguage(LanguageEnum.English);
            ImageAutoLanguage.ChangeLanguage(LanguageEnum.English);
        }
    }

    /// <summary>
    /// Cycles shootLevel through 0, 1, 2 and back to 0; any stored value of 2 or above resets to 0.
    /// </summary>
    public void ChangeShootLevel()
    {
        AudioMgr.ins.PlayBtn();
        int n = UserSettings.ins.shootLevel;
        if (n < 2)
        {
            n++;
        }
        else
        {
            n = 0;
        }
        UserSettings.ins.shootLevel = n;
        UserSettings.ins.Save();
        RenderShootLevel();
    }

    private void RenderShootLevel()
    {
        int n = UserSettings.ins.shootLevel;
        // These text ids are indexed by shootLevel, so the level must stay within 0 to 2.
        int[] strs = {310, 311, 312};
        transform.Find("Items/ShootLevel/Value").GetComponent<TextAutoLanguage>().SetText(strs[n]);
    }

    public void ChangeActualArrowWeight()
    {
        AudioMgr.ins.PlayBtn();
        // Cycles through the listed weights: 20 goes to 27, 27 goes to 30.5, and 30.5 wraps to 20.
        // The last value is tested first so that the loop never reads weights[i + 1] past the end.
        // A stored weight that is not in the list is left unchanged.
        float[] weights = {20, 27, 30.5f};
        float currentWeight = UserSettings.ins.actualArrowWeight;
        if (currentWeight == weights[weights.Length - 1])
        {
            currentWeight = weights[0];
        }
        else
        {
            for (int i = 0;i < weights.Length; i++)
            {
                if (weights[i] == currentWeight)
                {
                    currentWeight = weights[i + 1];
                    break;
                }
            }
        }
        UserSettings.ins.actualArrowWeight = currentWeight;
        UserSettings.ins.Save();
        RenderActualArrowWeight();
    }

    private void RenderActualArrowWeight()
    {
        TextAutoLanguage v = transform.Find("Items/ActualArrowHeight/Value").GetComponent<TextAutoLanguage>();
        // The weight is passed as the format argument of text 314, so 30.5 is shown as "30.5".
        v.textFormatArgs = new string[] { UserSettings.ins.actualArrowWeight.ToString()};
        v.SetText(314);
    }

    public void Back()
    {
        AudioMgr.ins.PlayBtn();
        ViewMgr.Instance.DestroyView<SettingsGameView>();
    }
}
