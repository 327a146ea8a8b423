/*
 * Swaps an Image's sprite to match the current language. Instances register in a static set when
 * they start. ChangeLanguage stores the language under the PlayerPrefs key "Language" and
 * re-applies it to every registered image. Init reads that saved value once, defaulting to 0.
 * ApplyToImage picks the matching entry from languageImages, falls back to the first entry, and
 * can also resize the image to the entry's size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageAutoLanguage : MonoBehaviour
{
    /// <summary>
    /// Chinese only until Init runs; after that it is the saved or chosen language.
    /// </summary>
    static LanguageEnum currentLanguageEnum = LanguageEnum.Chinese;
    static HashSet<ImageAutoLanguage> imageAutoLanguages = new HashSet<ImageAutoLanguage>();

    [SerializeField]
    private LanguageImage[] languageImages = new LanguageImage[0];

    [SerializeField]
    private bool resetSize = false;

    static bool inited = false;
    public static void Init()
    {
        // The static flag makes Init run once per session, even though every Awake and every
        // GetLanguage call invokes it.
        if (inited) return;
        inited = true;
        ChangeLanguage((LanguageEnum)PlayerPrefs.GetInt("Language", 0));
    }

    public static void ChangeLanguage(LanguageEnum languageEnum)
    {
        currentLanguageEnum = languageEnum;
        PlayerPrefs.SetInt("Language", (int)languageEnum);
        foreach (var imageAutoLanguage in imageAutoLanguages)
        {
            // Each image is wrapped on its own, so one failing image is logged and the rest are
            // still updated.
            try
            {
                imageAutoLanguage.ApplyToImage();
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
        return currentLanguageEnum;
    }

    private void Awake()
    {
        Init();
    }

    void Start()
    {
        // Registered in Start rather than Awake, so objects that have woken but not started are
        // skipped by ChangeLanguage; their own Start then applies the current language.
        imageAutoLanguages.Add(this);
        ApplyToImage();
    }
    private void OnDestroy()
    {
        imageAutoLanguages.Remove(this);
    }

    public void ApplyToImage()
    {
        Image image = GetComponent<Image>();
        LanguageImage languageImage = null;
        foreach (var li in languageImages)
        {
            if (li.language == currentLanguageEnum)
            {
                languageImage = li;
                break;
            }
        }
        // With no matching entry the first one is used; with an empty array the sprite is left as
        // it is.
        if(languageImage == null&& languageImages.Length > 0)
        {
            languageImage = languageImages[0];
        }
        if (languageImage!= null)
        {
            image.sprite = languageImage.sprite;
            if (resetSize)
            {
                // Only runs when resetSize is set in the inspector, and uses the chosen entry's
                // size.
                VelnoVel.RectTransformUtils.SetRectTransformSize(image.transform as RectTransform, languageImage.size);
            }
        }
    }
}

/// <summary>
/// One inspector entry: the sprite and size to use for one language.
/// </summary>
[Serializable]
public class LanguageImage
{
    public LanguageEnum language;
    public Sprite sprite;
    public Vector2 size;
}
