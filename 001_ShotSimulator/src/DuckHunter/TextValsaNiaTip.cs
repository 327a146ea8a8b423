/*
 * Shows a single on-screen tip label that hides itself. Awake stores the instance in a static
 * field and hides the object. Show sets the text, rebuilds the layout so the box fits, and
 * restarts a 3-second hide timer. Show does nothing when no instance exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DuckHunter
{
    public class TextValsaNiaTip : MonoBehaviour
    {
        static TextValsaNiaTip _Instance;
        void Awake()
        {
            _Instance = this;
            gameObject.SetActive(false);
        }

        void Notify(string text)
        {
            gameObject.SetActive(true);
            GetComponentInChildren<Text>().text = text;
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
            // Stopping the hide coroutine by name before starting it resets the timer, so each new
            // message stays up for the full 3 seconds.
            StopCoroutine("DelayHide");
            StartCoroutine("DelayHide");
        }

        IEnumerator DelayHide()
        {
            yield return new WaitForSeconds(3f);
            gameObject.SetActive(false);
        }

        public static void Show(string text)
        {
            if (_Instance)
            {
                _Instance.Notify(text);
            }
        }
    }
}
