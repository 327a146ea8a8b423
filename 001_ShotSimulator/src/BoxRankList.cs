/*
 * Fetches a season leaderboard from the server and fills a scroll list, plus a separate row for
 * the local user. The area (0 for global, otherwise regional) comes from the parent RankingView,
 * and the game type comes from the sibling BoxRankGames. Refresh clears the list and sends both
 * values along with the user's country, state and city. The reply callback rebuilds the rows from
 * clones of a hidden template. Replies whose area or game type differ from the current selection
 * are dropped.
 */
using System;
using VelnoVel;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = System.Random;

public class BoxRankList : MonoBehaviour
{
    public Text seasonBar;
    private int rankArea { get { return GetComponentInParent<RankingView>().currentBtnIndex; } }
    /// <summary>
    /// Offsets the BoxRankGames index by 9, so its default index of 4 requests game type 13.
    /// </summary>
    private int rankGameType { get { return 9 + GetComponentInParent<RankingView>().GetComponentInChildren<BoxRankGames>().currentBtnIndex; } }
    
    private void Awake()
    {
        // The template row stays inactive and each rendered row is an activated clone of it;
        // ClearRankList relies on the template being child 0.
        GetRankListItemPrefab().SetActive(false);
    }

    private void OnEnable()
    {
        Refresh();
    }

    private Transform GetRankListItemParent()
    {
        return transform.Find("ScrollView/Viewport/Content");
    }

    private GameObject GetRankListItemPrefab()
    {
        return GetRankListItemParent().Find("Item").gameObject;
    }

    private GameObject GetMyRankItem()
    {
        return transform.Find("MyRankItem").gameObject;
    }
        
    public void Refresh()
    {
        GetMyRankItem().SetActive(false);
        ClearRankList();
        
        // Copies the selection at request time so the reply callback can compare it with the live
        // values.
        int rankArea_copy = rankArea,rankGameType_copy = rankGameType;
        string myCountry = LoginMgr.myUserInfo.country, stateCode = LoginMgr.myUserInfo.state, cityCode = LoginMgr.myUserInfo.city;

        // Any area other than 0 needs a country, so with none set the request is skipped and a tip
        // is shown instead.
        if (rankArea_copy!=0&&string.IsNullOrWhiteSpace(myCountry))
        {
            PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("你尚未设置所属地区，无法查看该排行榜！"));
            return;
        }
        
        Action<JArray,JArray,string, JArray> f = (rankList,myRank,seasonName,seasonDate) =>
        {
            if (rankArea_copy!=rankArea ||rankGameType_copy!=rankGameType)
            {
                //已经换了查询类型了，那么这个结果就作废
                return;
            }
            
            // Clears again because an earlier accepted reply for the same selection may have
            // filled the list after Refresh's own clear.
            GetMyRankItem().SetActive(false);
            ClearRankList();
            if (seasonBar)
            {
                string seasonName1 = $"{seasonName} (";
                // Joins the dates with "~", each in yyyy.M.d form without leading zeros; two dates
                // give "Name (start~end)", and an empty array gives "Name ()".
                for (int i = 0; i < seasonDate.Count; i++)
                {
                    DateTime dateTime = Convert.ToDateTime(seasonDate[i]);
                    seasonName1 += $"{dateTime:yyyy.M.d}";
                    if (i!=seasonDate.Count-1)
                    {
                        seasonName1 += "~";
                    }
                }
                seasonName1 += ")";
                seasonBar.text = seasonName1;
            }

            foreach (var item in rankList)
            {
                int rankNum = item.Value<int>("rankNum");
                int userID = item.Value<int>("userID");
                int score = item.Value<int>("score");
                int avatarID = item.Value<int>("avatarID");
                string avatarUrl = item.Value<string>("avatarUrl");
                string nickname = item.Value<string>("nickname");
                string country = item.Value<string>("country");
                // Entries with a score of 0 or less get no row, but the rank numbers of the other
                // entries are shown as the server sent them.
                if (score > 0)
                {
                    GameObject go = Instantiate(GetRankListItemPrefab(), GetRankListItemParent());
                    go.SetActive(true);
                    // Ranks 1 to 3 show a medal object instead of the number text, and rank 4 and
                    // above show the number; a rank of 0 or below shows neither.
                    go.transform.Find("Rank1").gameObject.SetActive(rankNum==1);
                    go.transform.Find("Rank2").gameObject.SetActive(rankNum==2);
                    go.transform.Find("Rank3").gameObject.SetActive(rankNum==3);
                    go.transform.Find("RankNum").gameObject.SetActive(rankNum>=4);
                    if (rankNum>=4)
                    {
                        go.transform.Find("RankNum").GetComponent<Text>().text = rankNum.ToString();
                    }
                    RoleMgr.SetAvatarToImage(go.transform.Find("Avatar/Sprite").GetComponent<Image>(), avatarID, avatarUrl);
                    Transform name = go.transform.Find("Name");
                    Transform score1 = go.transform.Find("Score");
                    Transform country1 = go.transform.Find("Country");
                    name.GetComponent<Text>().text = RankNicknameMask.ForRankDisplay(nickname);
                    score1.GetComponent<Text>().text = score.ToString();
                    // Global lists show the entry's own country. Regional lists show the local
                    // user's state code on every row, not a value from the entry.
                    if (rankArea == 0)
                    {
                        country1.GetComponent<Text>().text = FormatRankCountryDisplay(country);
                    }
                    else
                    {
                        country1.GetComponent<Text>().text = stateCode;
                    }
                    if (rankNum<=3)
                    {
                        name.GetComponent<Text>().fontStyle = FontStyle.Bold;
                        score1.GetComponent<Text>().fontStyle = FontStyle.Bold;
                        country1.GetComponent<Text>().fontStyle = FontStyle.Bold;
                    }
                }
            }

            // Only the first element of myRank is used; an empty array leaves the personal row
            // hidden from the clear at the top of the callback.
            if (myRank.Count > 0)
            {
                var item = myRank[0];
                int rankNum = item.Value<int>("rankNum");
                int userID = item.Value<int>("userID");
                int score = item.Value<int>("score");
                int avatarID = item.Value<int>("avatarID");
                string avatarUrl = item.Value<string>("avatarUrl");
                string nickname = item.Value<string>("nickname");
                string country = item.Value<string>("country");
                
                GameObject go = GetMyRankItem();
                go.SetActive(true);
                go.transform.Find("Rank1").gameObject.SetActive(rankNum==1);
                go.transform.Find("Rank2").gameObject.SetActive(rankNum==2);
                go.transform.Find("Rank3").gameObject.SetActive(rankNum==3);
                go.transform.Find("RankNum").gameObject.SetActive(rankNum>=4);
                if (rankNum>=4)
                {
                    go.transform.Find("RankNum").GetComponent<Text>().text = rankNum.ToString();
                }
                RoleMgr.SetAvatarToImage(go.transform.Find("Avatar/Sprite").GetComponent<Image>(), avatarID, avatarUrl);
                go.transform.Find("Name").GetComponent<Text>().text = RankNicknameMask.ForRankDisplay(nickname);
                go.transform.Find("Score").GetComponent<Text>().text = score.ToString();
                if (rankArea == 0)
                {
                    go.transform.Find("Country").GetComponent<Text>().text = FormatRankCountryDisplay(country);
                }
                else
                {
                    go.transform.Find("Country").GetComponent<Text>().text = stateCode;
                }
            }
        };
        
        // Sends area, game type, country, state and city in that order; the reply reaches f as the
        // rank list, the user's own rank, the season name and the season dates.
        UserPlayer.ins.call("rankComp.getSeasonRankListByGameType", new object[]{rankArea_copy, rankGameType_copy, myCountry, stateCode, cityCode }, f);
    }

    private void ClearRankList()
    {
        Transform content = GetRankListItemParent();
        // Starts at 1 so that child 0, the template row, survives; this holds only while the
        // template is the first child. Destroy takes effect at the end of the frame, so childCount
        // stays stable during the loop.
        for (int i = 1; i < content.childCount; i++)
        {
            Destroy(content.GetChild(i).gameObject);
        }
    }

    /// <summary>与个人资料国家选择一致，显示为「中国」；服务端仍写入中文。</summary>
    private static string FormatRankCountryDisplay(string country)
    {
        // Values that are not China, including null or blank ones, are returned unchanged.
        if (!IsChinaCountry(country))
        {
            return country;
        }

        return TextAutoLanguage2.GetLanguage() == LanguageEnum.Chinese
            ? "中国"
            : "China";
    }

    /// <summary>
    /// Trims the value, then matches the two Chinese names exactly and "China" or "CN" in any case,
    /// so " cn " counts but blank or null does not.
    /// </summary>
    private static bool IsChinaCountry(string country)
    {
        if (string.IsNullOrWhiteSpace(country))
        {
            return false;
        }

        string c = country.Trim();
        return c == "中国" ||
               string.Equals(c, "China", StringComparison.OrdinalIgnoreCase) ||
               string.Equals(c, "CN", StringComparison.OrdinalIgnoreCase) ||
               c == "中华人民共和国";
    }
}
