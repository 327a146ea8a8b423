/*
 * Puts localized strings into a Text, TMP_Text or TMP input field placeholder. ChangeLanguage
 * picks a language object, saves the choice under the PlayerPrefs key "Language" and re-applies
 * text to every registered instance. SetText reads the string from the language object's field
 * named "text" plus the ID, formats it with textFormatArgs, sets the per-language font size, and
 * can force a layout rebuild. Legacy Text is tried first; TextMeshPro targets are used only when
 * the object has no Text component.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextAutoLanguage : MonoBehaviour
{
    static LanguageEnum currentLanguageEnum = LanguageEnum.Chinese;
    /// <summary>
    /// The string source; SetText looks up its fields by reflection and GetLanguage derives the
    /// language from its type.
    /// </summary>
    static LanguageDefault language = null;
    static HashSet<TextAutoLanguage> textAutoLanguages = new HashSet<TextAutoLanguage>();

    [SerializeField]
    private int textID;
    public string[] textFormatArgs = new string[0];

    [SerializeField]
    private RectTransform layoutRebuildObject = null;

    [SerializeField]
    private LanguageFontSize[] languageFontSizes = new LanguageFontSize[0];

    /// <summary>
    /// -1 until the first SetText records the component's own size; later calls restore it before
    /// any override, so an override from one language does not carry over to the next.
    /// </summary>
    private int defaultFontSize = -1;

    static bool inited = false;
    public static void Init()
    {
        // The flag lets Init run only once; every Awake and every GetLanguage call goes through
        // it.
        if (inited) return;
        inited = true;
        ChangeLanguage((LanguageEnum)PlayerPrefs.GetInt("Language", 0));
    }

    public static void ChangeLanguage(LanguageEnum languageEnum)
    {
        currentLanguageEnum = languageEnum;
        // Every value other than English and Japan, including Chinese, gets LanguageDefault.
        if (languageEnum == LanguageEnum.English)
        {
            language = new LanguageEnglish();
        }
        else if (languageEnum == LanguageEnum.Japan)
        {
            language = new LanguageJapan();
        }
        else
        {
            language = new LanguageDefault();
        }
        PlayerPrefs.SetInt("Language", (int)languageEnum);
        foreach (var textAutoLanguage in textAutoLanguages)
        {
            // Per-instance try/catch, so a bad ID or a format error in one text is logged and the
            // loop goes on.
            try
            {
                textAutoLanguage.ApplyText();
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
    }

    public static LanguageEnum GetLanguage()
    {
        Init();

        // Taken from the language object's type, so Chinese is returned for any other language
        // that LanguageDefault serves.
        if (language is LanguageEnglish)
        {
            return LanguageEnum.English;
        }
        else if (language is LanguageJapan)
        {
            return LanguageEnum.Japan;
        }
        else
        {
            return LanguageEnum.Chinese;
        }
    }

    private void Awake()
    {
        Init();
    }

    void Start()
    {
        // Start registers and applies without a try/catch, so a missing field throws here rather
        // than being logged.
        textAutoLanguages.Add(this);
        ApplyText();
    }

    void OnDestroy()
    {
        textAutoLanguages.Remove(this);
    }

    public void SetText(int textID)
    {
        this.textID = textID;
        // Example: textID 12 reads field "text12". A missing field makes GetField return null, and
        // the GetValue call then throws.
        string text = language.GetType().GetField("text" + textID).GetValue(language).ToString();
        if (textFormatArgs.Length > 0)
        {
            // Format placeholders such as {0} are filled from textFormatArgs in order.
            text = string.Format(text, textFormatArgs);
        }
        var uiText = GetComponent<Text>();
        if (uiText != null)
        {
            uiText.text = text;
            if (defaultFontSize == -1)
            {
                defaultFontSize = uiText.fontSize;
            }
            else
            {
                uiText.fontSize = defaultFontSize;
            }
            if (languageFontSizes.Length > 0)
            {
                // The loop does not stop at the first match, so the last entry for the current
                // language wins, and any value, even 0, is applied.
                foreach (var item in languageFontSizes)
                {
                    if (item.language == currentLanguageEnum)
                    {
                        uiText.fontSize = item.fontSize;
                    }
                }
            }
            if (layoutRebuildObject)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(layoutRebuildObject);
            }
            return;
        }

        ApplyLocalizationToTmpText(text);
        if (layoutRebuildObject)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutRebuildObject);
        }
    }

    /// <summary>
    /// Returns the TMP_Text that TextAutoLanguage should update.
    /// For a TMP_InputField this is the placeholder (hint) Text;
    /// for a plain TextMeshProUGUI this is the label directly.
    /// </summary>
    private static TMP_Text ResolveTmpTextTarget(TMP_InputField inputField, TextMeshProUGUI tmpOnSameObject)
    {
        if (inputField != null)
        {
            // A placeholder that is not a TMP_Text falls through to the field's text component,
            // then to the TextMeshProUGUI on this object.
            if (inputField.placeholder != null)
            {
                TMP_Text placeholderText = inputField.placeholder as TMP_Text;
                if (placeholderText != null)
                    return placeholderText;
            }
            if (inputField.textComponent != null)
                return inputField.textComponent;
            return tmpOnSameObject;
        }
        return tmpOnSameObject;
    }

    /// <summary>
    /// Applies the localized string to the TMP_Text resolved for this GameObject,
    /// along with the per-language font size and line spacing.
    /// </summary>
    private void ApplyLocalizationToTmpText(string text)
    {
        TMP_InputField inputField = GetComponent<TMP_InputField>();
        TextMeshProUGUI tmpOnSameObject = GetComponent<TextMeshProUGUI>();
        TMP_Text tmpText = ResolveTmpTextTarget(inputField, tmpOnSameObject);
        // Objects with neither a Text nor a TMP target are left unchanged.
        if (tmpText == null)
        {
            return;
        }
        tmpText.text = text;
        if (defaultFontSize == -1)
        {
            // The TMP size is a float and is truncated to int, so e.g. 36.5 is later restored as
            // 36.
            defaultFontSize = (int)tmpText.fontSize;
        }
        else
        {
            tmpText.fontSize = defaultFontSize;
        }
        if (languageFontSizes.Length > 0)
        {
            foreach (var item in languageFontSizes)
            {
                if (item.language == currentLanguageEnum)
                {
                    // Unlike the legacy Text path, only positive values are applied and the first
                    // match wins; lineSpacing is not restored to a default.
                    if (item.fontSize > 0)
                        tmpText.fontSize = item.fontSize;
                    if (item.lineSpacing > 0)
                    {
                        tmpText.lineSpacing = item.lineSpacing;
                    }
                    break;
                }
            }
        }
    }

    public int GetTextID()
    {
        return textID;
    }

    private void ApplyText()
    {
        SetText(this.textID);
    }
}
