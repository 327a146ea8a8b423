/*
 * Hosts the slider check. On `Start` it finds the puzzle and the drag bar among its children,
 * randomizes the target, and makes every drag and release move the puzzle piece by the bar's
 * fraction. A fit on release disables the bar, shows `Frame/MaskValidateOK`, and after one second
 * destroys the view and calls `onComplete`. `OnClick_Close` destroys it and calls `onQuit`
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VelnoVel.UI
{
    public class ValidateJigsawView : MonoBehaviour
    {
        ValidateJigsaw _validateJigsaw;
        ValidateJigsawDragBar _validateJigsawDragBar;
        public UnityAction onQuit;
        public UnityAction onComplete;

        void Start()
        {
            _validateJigsaw = GetComponentInChildren<ValidateJigsaw>();
            _validateJigsawDragBar = GetComponentInChildren<ValidateJigsawDragBar>();
            _validateJigsaw.InitRandomPosition();

            _validateJigsawDragBar.onDrag += v =>
            {
                _validateJigsaw.SetCurrentPositionByPercent(v);
            };
            _validateJigsawDragBar.onEndDrag += v =>
            {
                _validateJigsaw.SetCurrentPositionByPercent(v);
                if (_validateJigsaw.IsFit())
                {
                    // Disabling the bar stops its `Update` from sliding it back, so the piece
                    // stays where it fit.
                    _validateJigsawDragBar.enabled = false;
                    transform.Find("Frame/MaskValidateOK").gameObject.SetActive(true);
                    StartCoroutine(DelayClose());
                }
            };
        }

        public void OnClick_Close()
        {
            Destroy(gameObject);
            onQuit?.Invoke();
        }

        IEnumerator DelayClose()
        {
            yield return new WaitForSeconds(1f);
            Destroy(gameObject);
            onComplete?.Invoke();
        }

        /// <summary>
        /// These setters look up children by fixed path, so they need `Frame/Label`, `Frame/Tip`
        /// and `Frame/MaskValidateOK/Text` to exist.
        /// </summary>
        public void SetTextLabel(string text)
        {
            transform.Find("Frame/Label").GetComponent<Text>().text = text;
        }

        public void SetTextTip(string text)
        {
            transform.Find("Frame/Tip").GetComponent<Text>().text = text;
        }

        public void SetTextOK(string text)
        {
            transform.Find("Frame/MaskValidateOK/Text").GetComponent<Text>().text = text;
        }
    }
}
