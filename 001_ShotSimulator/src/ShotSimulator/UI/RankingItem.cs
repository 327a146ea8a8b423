/*
 * Fills one leaderboard row from a RankingData. Ranks 1 to 3 show a medal sprite from rankSprits;
 * any other rank shows its number as text. avatarId picks the avatar source: int.MinValue clears
 * the image, other negative ids download it from avatarUrl in a coroutine, and non-negative ids
 * load a sprite from Resources. Reset clears the row so it can be reused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace ShotSimulator.UI
{
    public class RankingItem : MonoBehaviour
    {
        public Sprite[] rankSprits;
        public Image rankImage;
        public Text rankText;
        public Image avatarImage;
        public Text userNameText;
        public Text scoreText;

        public void SetRankData(RankingData data)
        {
            // rankSprits needs at least three entries, indexed by rank minus one.
            if (data.rank >= 1 && data.rank <= 3)
            {
                rankImage.gameObject.SetActive(true);
                rankText.gameObject.SetActive(false);
                rankImage.sprite = rankSprits[data.rank - 1];
                rankImage.SetNativeSize();
            }
            else
            {
                rankImage.gameObject.SetActive(false);
                rankText.gameObject.SetActive(true);
                rankText.text = data.rank.ToString();
            }

            if (data.avatarId == int.MinValue)
            {
                if(avatarImage)
                {
                    avatarImage.sprite = null;
                }
            }
            else if (data.avatarId < 0)
            {
                if (data.avatarUrl != string.Empty)
                {
                    // The download coroutine runs on MonoManager, not on this row. An empty URL
                    // leaves the current sprite in place.
                    MonoManager.GetInstance().StartCoroutine(LoadTexture2D(data.avatarUrl));
                }
            }
            else
            {
                string avatarPath = "Textures/Avatar/";
                // Ids 0 to 6 load "Textures/Avatar/Player" plus the id. From 7 upward, the id is
                // shifted down by 7, so id 9 loads "Textures/Avatar/2".
                if (data.avatarId < 7)
                {
                    avatarPath += "Player" + data.avatarId.ToString();
                }
                else
                {
                    avatarPath += (data.avatarId - 7).ToString();
                }
                if (avatarImage)
                {
                    avatarImage.sprite = Resources.Load<Sprite>(avatarPath);
                }
            }
            
            userNameText.text = data.userName;
            scoreText.text = data.score.ToString();
        }
        public IEnumerator LoadTexture2D(string path)
        {
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(path);
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                Texture2D log = DownloadHandlerTexture.GetContent(request);
                // The sprite covers the whole downloaded texture and uses a centered pivot.
                Sprite logSP = Sprite.Create(log, new Rect(0, 0, log.width, log.height), new Vector2(0.5f, 0.5f));
                avatarImage.sprite = logSP;
            }
            else
            {
                // On failure the avatar keeps its current sprite, and only the result code is
                // logged.
                Debug.LogWarning(request.result);
            }
        }

        public void Reset()
        {
            rankImage.gameObject.SetActive(false);
            rankText.gameObject.SetActive(false);
            avatarImage.sprite = null;
            userNameText.text = string.Empty;
            scoreText.text = string.Empty;
        }
    }
}
