/*
 * Builds the course list in a scroll view once, at Start. Entry id 0 always comes first and
 * replays the new-user guide. Every other id maps to a video link. The set of ids is chosen by
 * CommonConfig.bInfraredURL and by whether CommonConfig.AppLanguage is Chinese. Each id gets a
 * clone of the template item, labelled with a running number and the localized "course_title_<id>"
 * text. The clone's button either opens the guide or opens the link through Application.OpenURL.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxNewUser : MonoBehaviour
{
    [SerializeField] private GameObject scrollViewContent;
    [SerializeField] private GameObject scrollViewContentItem;

    /// <summary>
    /// Sets the display order of the entries; id 0 has no link and is handled on its own when
    /// clicked.
    /// </summary>
    private List<int> titleIds = new List<int>();
    /// <summary>
    /// Maps each id to its video link. Every non-zero id in titleIds must be in this map, or the
    /// click lookup throws KeyNotFoundException. Adding the same id twice throws at Start.
    /// </summary>
    private Dictionary<int, string> videoUrlDict = new Dictionary<int, string>();

    void Start()
    {
        // Added before any branch, so in every case the guide is entry 1.
        titleIds.Add(0);

        // The infrared-link lists are the non-infrared lists with extra ids placed in front:
        // 106–108 for Chinese, and 207–210 for the other languages.
        if (CommonConfig.bInfraredURL)
        {
            // The choice of video set follows CommonConfig.AppLanguage. The titles below are
            // looked up through TextAutoLanguage2.
            if (CommonConfig.AppLanguage == (int)LanguageEnum.Chinese)
            {
                titleIds.Add(106);
                videoUrlDict.Add(106, "https://www.bilibili.com/video/BV1SeDpY1Ezb/?share_source=copy_web&vd_source=b791a035cf3891b3cc2848f981d5fe8b");
                titleIds.Add(107);
                videoUrlDict.Add(107, "https://www.bilibili.com/video/BV1SeDpY1EeL/?share_source=copy_web&vd_source=b791a035cf3891b3cc2848f981d5fe8b");
                titleIds.Add(108);
                videoUrlDict.Add(108, "https://www.bilibili.com/video/BV19GCAYCEFz/?share_source=copy_web&vd_source=b791a035cf3891b3cc2848f981d5fe8b");

                // From here on, the entries match the non-infrared Chinese branch in the same
                // order.
                titleIds.Add(15);
                videoUrlDict.Add(15, "https://www.bilibili.com/video/BV1Eu4y1L7gh/?vd_source=ab2d11694c7b3b358b665454a7089856");
                titleIds.Add(16);
                videoUrlDict.Add(16, "https://www.bilibili.com/video/BV1Ku4y1c74Y/?vd_source=ab2d11694c7b3b358b665454a7089856");
                titleIds.Add(17);
                videoUrlDict.Add(17, "https://www.bilibili.com/video/BV1B64y1L7n1/?vd_source=ab2d11694c7b3b358b665454a7089856");
                titleIds.Add(18);
                videoUrlDict.Add(18, "https://www.bilibili.com/video/BV1eC4y1y75u/?vd_source=ab2d11694c7b3b358b665454a7089856");
                titleIds.Add(19);
                videoUrlDict.Add(19, "https://www.bilibili.com/video/BV1qc411Q7Xy/?vd_source=ab2d11694c7b3b358b665454a7089856");
                titleIds.Add(101);
                videoUrlDict.Add(101, "https://www.bilibili.com/video/BV1Se41117qt/");
                titleIds.Add(102);
                videoUrlDict.Add(102, "https://www.bilibili.com/video/BV1394y1K7yT/");
                titleIds.Add(103);
                videoUrlDict.Add(103, "https://www.bilibili.com/video/BV1sc411Y7QW/");
                titleIds.Add(104);
                videoUrlDict.Add(104, "https://www.bilibili.com/video/BV1U5411k7ZT/");
                titleIds.Add(105);
                videoUrlDict.Add(105, "https://www.bilibili.com/video/BV1Cz421Q7f9/");
            }
            else
            {
                // Any app language other than Chinese gets this set, including English and
                // Japanese.
                titleIds.Add(207);
                videoUrlDict.Add(207, "https://youtu.be/IONZrLmuCSg");
                titleIds.Add(208);
                videoUrlDict.Add(208, "https://youtu.be/Krn_ApJz5Vo?feature=shared");
                titleIds.Add(209);
                videoUrlDict.Add(209, "https://youtu.be/W1yyhwqXcLE?feature=shared");
                titleIds.Add(210);
                videoUrlDict.Add(210, "https://youtu.be/pNuhSflI9P8?feature=shared");

                // From here on, the entries match the non-infrared non-Chinese branch in the same
                // order.
                titleIds.Add(20);
                videoUrlDict.Add(20, "https://youtu.be/SWuFjGNDTbk");
                titleIds.Add(21);
                videoUrlDict.Add(21, "https://youtu.be/5Ve9e81fbfc");
                titleIds.Add(22);
                videoUrlDict.Add(22, "https://youtu.be/yvBTbYjEKG4");
                titleIds.Add(23);
                videoUrlDict.Add(23, "https://youtu.be/CEY8LWODknI");
                titleIds.Add(201);
                videoUrlDict.Add(201, "https://youtu.be/DG0oKrXf390");
                titleIds.Add(202);
                videoUrlDict.Add(202, "https://youtu.be/6vV2EcxsRLk");
                titleIds.Add(203);
                videoUrlDict.Add(203, "https://youtu.be/R6jrrifMiiw");
                titleIds.Add(204);
                videoUrlDict.Add(204, "https://youtu.be/as5wvjRVcS0");
                titleIds.Add(205);
                videoUrlDict.Add(205, "https://youtu.be/EOC8bFgF0Zo");
                titleIds.Add(206);
                videoUrlDict.Add(206, "https://youtu.be/QPoVLZMpS-8");
            }
        }
        else
        {
            if (CommonConfig.AppLanguage == (int)LanguageEnum.Chinese)
            {
                // Ids 15–19 and 101–105 form the Chinese set without the infrared extras.
                titleIds.Add(15);
                videoUrlDict.Add(15, "https://www.bilibili.com/video/BV1Eu4y1L7gh/?vd_source=ab2d11694c7b3b358b665454a7089856");
                titleIds.Add(16);
                videoUrlDict.Add(16, "https://www.bilibili.com/video/BV1Ku4y1c74Y/?vd_source=ab2d11694c7b3b358b665454a7089856");
                titleIds.Add(17);
                videoUrlDict.Add(17, "https://www.bilibili.com/video/BV1B64y1L7n1/?vd_source=ab2d11694c7b3b358b665454a7089856");
                titleIds.Add(18);
                videoUrlDict.Add(18, "https://www.bilibili.com/video/BV1eC4y1y75u/?vd_source=ab2d11694c7b3b358b665454a7089856");
                titleIds.Add(19);
                videoUrlDict.Add(19, "https://www.bilibili.com/video/BV1qc411Q7Xy/?vd_source=ab2d11694c7b3b358b665454a7089856");
                titleIds.Add(101);
                videoUrlDict.Add(101, "https://www.bilibili.com/video/BV1Se41117qt/");
                titleIds.Add(102);
                videoUrlDict.Add(102, "https://www.bilibili.com/video/BV1394y1K7yT/");
                titleIds.Add(103);
                videoUrlDict.Add(103, "https://www.bilibili.com/video/BV1sc411Y7QW/");
                titleIds.Add(104);
                videoUrlDict.Add(104, "https://www.bilibili.com/video/BV1U5411k7ZT/");
                titleIds.Add(105);
                videoUrlDict.Add(105, "https://www.bilibili.com/video/BV1Cz421Q7f9/");
            }
            else
            {
                // Ids 20–23 and 201–206 form the non-Chinese set without the infrared extras.
                titleIds.Add(20);
                videoUrlDict.Add(20, "https://youtu.be/SWuFjGNDTbk");
                titleIds.Add(21);
                videoUrlDict.Add(21, "https://youtu.be/5Ve9e81fbfc");
                titleIds.Add(22);
                videoUrlDict.Add(22, "https://youtu.be/yvBTbYjEKG4");
                titleIds.Add(23);
                videoUrlDict.Add(23, "https://youtu.be/CEY8LWODknI");
                titleIds.Add(201);
                videoUrlDict.Add(201, "https://youtu.be/DG0oKrXf390");
                titleIds.Add(202);
                videoUrlDict.Add(202, "https://youtu.be/6vV2EcxsRLk");
                titleIds.Add(203);
                videoUrlDict.Add(203, "https://youtu.be/R6jrrifMiiw");
                titleIds.Add(204);
                videoUrlDict.Add(204, "https://youtu.be/as5wvjRVcS0");
                titleIds.Add(205);
                videoUrlDict.Add(205, "https://youtu.be/EOC8bFgF0Zo");
                titleIds.Add(206);
                videoUrlDict.Add(206, "https://youtu.be/QPoVLZMpS-8");
            }
        }

        // The template is hidden so that only the clones appear; each clone is activated after it
        // is set up.
        scrollViewContentItem.SetActive(false);
        // Kept apart from the loop index so the numbering starts at 1: the guide is labelled "1、…"
        // and the next entry "2、…".
        int index = 1;
        for (int i = 0; i < titleIds.Count; i++)
        {
            int titleId = titleIds[i];

            // For id 15, the key is "course_title_15".
            string text = TextAutoLanguage2.GetTextByKey("course_title_" + titleId);

            GameObject item = Instantiate(scrollViewContentItem, scrollViewContent.transform);

            var com = item.GetComponentInChildren<Text>();
            com.text = index + "、" + text;
            if(TextAutoLanguage2.GetLanguage() == LanguageEnum.Japan)
            {
                // Only Japanese text gets a fixed size of 43; the other languages keep the
                // template's size.
                com.fontSize = 43;
            }
            index += 1;

            Button button = item.transform.Find("Btn").GetComponent<Button>();
            // titleId is declared inside the loop, so each lambda captures its own id, not the
            // last one.
            button.onClick.AddListener(() =>
            {
                AudioMgr.ins.PlayBtn();
                if (titleId == 0)
                {
                    NewUserGuiderManager.ins.ReviewNewUserGuide();
                }
                else
                {
                    Application.OpenURL(videoUrlDict[titleId]);
                }
            });

            item.SetActive(true);
        }
    }
}
