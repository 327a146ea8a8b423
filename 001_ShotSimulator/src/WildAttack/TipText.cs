/*
 * Shows a tip banner through the static Show, hiding it three seconds after the latest message.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace WildAttack
{
    public class TipText : MonoBehaviour
    {
        static TipText _Instance;

        void Awake()
        {
            _Instance = this;
            gameObject.SetActive(false);
        }

        void Notify(string text)
        {
            // Activated first because a coroutine cannot start on an inactive object, and the
            // layout is rebuilt so it fits the new text at once.
            gameObject.SetActive(true);
            GetComponentInChildren<Text>().text = text;
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
            // Restarting gives each tip a full 3 seconds.
            StopCoroutine("DelayHide");
            StartCoroutine("DelayHide");
        }

        IEnumerator DelayHide()
        {
            yield return new WaitForSeconds(3.0f);
            gameObject.SetActive(false);
        }

        public static void Show(string text)
        {
            if (_Instance)
            {
                _Instance.Notify("<color=#2FFFEC>提示</color>\n" + text);
            }
        }
    }
}
