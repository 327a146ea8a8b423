/*
 * Shows a row of game-selection buttons for the ranking screen. The clicked child is enlarged and
 * marked, and the others are shrunk and unmarked. A remapped index is stored, which BoxRankList
 * reads through currentBtnIndex before the parent RankingView refreshes the list.
 */
using VelnoVel;
using UnityEngine;

public class BoxRankGames : MonoBehaviour
{
    private int _btnIndex = 4;
    public int currentBtnIndex
    {
        get { return _btnIndex; }
    }

    public void OnClick_Item(Transform target)
    {
        foreach (Transform child in transform)
        {
            GameObject selGo = child.Find("Select").gameObject;
            RectTransform rt = child as RectTransform;
            if (child == target)
            {
                bool selOld = selGo.activeSelf;
                selGo.SetActive(true);
                rt.sizeDelta = new Vector2(168,168);

                // Only a button that was not already selected plays the click sound and reloads
                // the list.
                if (!selOld)
                {
                    AudioMgr.ins.PlayBtn();
                    int btnIndex = ConvertIndex(child.GetSiblingIndex());
                    ChangeGame(btnIndex);
                }
            }
            else
            {
                selGo.SetActive(false);
                rt.sizeDelta = new Vector2(135,135);
            }
        }
    }

    private void ChangeGame(int btnIndex)
    {
        _btnIndex = btnIndex;
        GetComponentInParent<RankingView>().RefreshBoxRankList();
    }

    /// <summary>
    /// Swaps the two halves of the sibling order. With 8 children, half is 4, so sibling 1 maps to
    /// 5 and sibling 6 maps to 2.
    /// </summary>
    private int ConvertIndex(int index)
    {
        int half = transform.childCount / 2;
        if (index < half)
        {
            return index + half;
        }
        return index - half;
    }
}
