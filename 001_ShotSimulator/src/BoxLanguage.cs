/*
 * Drives the language picker. Each child of layoutContent stands for the Languages entry with the
 * same sibling index. A click applies that language to the three localization systems in turn and
 * then redraws the selection. OnEnable redraws the selection from the current language each time
 * the panel opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxLanguage : MonoBehaviour
{
    [SerializeField] private Sprite spriteItemOn;
    [SerializeField] private Sprite spriteItemOff;
    [SerializeField] private Transform layoutContent;

    /// <summary>
    /// The order must match the child order under layoutContent, because a clicked child's sibling
    /// index selects the entry here.
    /// </summary>
    private static readonly LanguageEnum[] Languages = new LanguageEnum[]
    {
        LanguageEnum.English,
        LanguageEnum.Japan,
        LanguageEnum.Chinese
    };

    void OnEnable()
    {
        RenderLanguageSelect();
    }

    public void OnClick_LanguageItem(Transform target)
    {
        LanguageEnum newLanguage = Languages[target.GetSiblingIndex()];
        if (newLanguage != TextAutoLanguage2.GetLanguage())
        {
            // The button sound plays only on a real change, but the three ChangeLanguage calls run
            // even when the same language is clicked again.
            AudioMgr.ins.PlayBtn();
        }

        TextAutoLanguage.ChangeLanguage(newLanguage);
        TextAutoLanguage2.ChangeLanguage(newLanguage);
        ImageAutoLanguage.ChangeLanguage(newLanguage);

        RenderLanguageSelect();
    }

    private void RenderLanguageSelect()
    {
        // If the current language is not in the list, index is -1 and every item is drawn as
        // unselected.
        int index = System.Array.IndexOf(Languages, TextAutoLanguage2.GetLanguage());
        for (int i = 0; i < layoutContent.childCount; i++)
        {
            // Each child needs an Image plus "IconCheck" and "TextB" children, which are shown
            // only on the selected item.
            Transform child = layoutContent.GetChild(i);
            if (i == index)
            {
                child.GetComponent<Image>().sprite = spriteItemOn;
                child.Find("IconCheck").gameObject.SetActive(true);
                child.Find("TextB").gameObject.SetActive(true);
            }
            else
            {
                child.GetComponent<Image>().sprite = spriteItemOff;
                child.Find("IconCheck").gameObject.SetActive(false);
                child.Find("TextB").gameObject.SetActive(false);
            }
        }
    }
}
