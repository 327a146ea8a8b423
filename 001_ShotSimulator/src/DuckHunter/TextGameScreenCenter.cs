using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DuckHunter
{
    /// <summary>
    /// The hint in the middle of the screen before a game (shoot the duck to start). When the game
    /// starts it is hidden at once, or faded out over the 1 s the start duck takes to fly off.
    /// </summary>
    public class TextGameScreenCenter : MonoBehaviour
    {
        public enum TextName
        {
            GAME_START_HIDE,
            GAME_START_FADEOUT
        }

        public static TextGameScreenCenter Instance;

        [SerializeField]
        Text text;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void ShowText(TextName textName)
        {
            switch (textName)
            {
                case TextName.GAME_START_HIDE:
                    text.gameObject.SetActive(false);
                    break;
                case TextName.GAME_START_FADEOUT:
                    var sequence = DOTween.Sequence();
                    sequence.Append(text.DOFade(0, 1f));
                    sequence.AppendCallback(() => text.gameObject.SetActive(false));
                    break;
            }
        }
    }
}
