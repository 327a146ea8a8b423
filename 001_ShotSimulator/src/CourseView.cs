/*
 * Builds the course list once in Awake by cloning a hidden template row for each title id and
 * wiring each row's icon button. Id 0 always comes first and replays the new-user guide. The
 * remaining ids depend on the app language, and each opens the video link looked up in
 * videoUrlDict. Start and OnDestroy register and unregister the view with the menu-back
 * controller.
 */
using Codes.UI.model.sys;
using VelnoVel;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CourseView : ViewBase, MenuBackInterface
{
    /// <summary>
    /// Title ids in display order. Every id other than 0 needs an entry in videoUrlDict, or
    /// clicking its row throws KeyNotFoundException.
    /// </summary>
    private List<int> titleIds = new List<int>();

    private Dictionary<int, string> videoUrlDict = new Dictionary<int, string>();

    [SerializeField]
    private GameObject scrollViewContent;
    [SerializeField]
    private GameObject scrollViewContentItem;

    public void Awake()
    {
        this.titleIds.Add(0);
        if (CommonConfig.AppLanguage == 0)
        {
            this.titleIds.Add(12);
            this.videoUrlDict.Add(12, "https://www.bilibili.com/video/BV1o84y1K7C9/?vd_source=b030b3eb3477713cd294deb164dcb109");

            this.titleIds.Add(13);
            this.videoUrlDict.Add(13, "https://www.bilibili.com/video/BV1hj411c7Mx/?vd_source=b030b3eb3477713cd294deb164dcb109");
        }
        else
        {
            this.titleIds.Add(14);
            this.videoUrlDict.Add(14, "https://youtu.be/5AfYbdeFv54");
        }


        // The template and both of its icons are hidden first, so every clone starts hidden and
        // only the chosen icon is switched on below.
        scrollViewContentItem.transform.Find("Icon").gameObject.SetActive(false);
        scrollViewContentItem.transform.Find("Icon-1").gameObject.SetActive(false);

        scrollViewContentItem.SetActive(false);

        // Rows are numbered from 1. With language 0, ids 0, 12 and 13 become rows 1, 2 and 3;
        // otherwise ids 0 and 14 become rows 1 and 2.
        int i = 1;
        foreach (int titleId in this.titleIds)
        {
            string title = TextAutoLanguage2.GetTextByKey("course_title_" + titleId);
            GameObject obj = Instantiate(scrollViewContentItem, scrollViewContent.transform);
            obj.GetComponent<Text>().text = i + "、" + title;
            i++;
            bool playColor = true;

            var iconObj = obj.transform.Find(playColor ? "Icon-1" : "Icon");
            iconObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                AudioMgr.ins.PlayBtn();
                if (titleId == 0)
                {
                    //重播新手引导
                    NewUserGuiderManager.ins.ReviewNewUserGuide();
                }
                else
                {
                    Application.OpenURL(this.videoUrlDict[titleId]);
                }
            });

            iconObj.gameObject.SetActive(true);

            obj.SetActive(true);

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

    #region UI
    public void back()
    {
        AudioMgr.ins.PlayBtn();
        ViewManager<ViewMgr>.Instance.DestroyView<CourseView>();
    }

    #endregion UI
  

    public bool OnMenuBack()
    {
        ViewManager<ViewMgr>.Instance.DestroyView<CourseView>();
        return true;
    }

}
