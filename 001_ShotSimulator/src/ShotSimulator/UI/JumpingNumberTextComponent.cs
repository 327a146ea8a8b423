/*
 * Animates an integer text toward a new value over two seconds with DOTween, while a second text
 * briefly shows the signed change. SetNum measures the change against the last target, not the
 * value on screen. A call made mid-animation kills the running tween and continues from whatever
 * the display had reached. Init kills any tween and sets both values back to zero.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace ShotSimulator.UI
{
    public class JumpingNumberTextComponent : MonoBehaviour
    {
        public Text viewText;
        public Text incNumText;
        Tweener m_Tweener = null;

        private int currentValue;
        private int endValue;

        public void Init()
        {
            if (m_Tweener != null)
            {
                m_Tweener.Kill();
            }
            viewText.text = "0";
            incNumText.gameObject.SetActive(false);

            currentValue = 0;
            endValue = 0;
        }

        public void SetNum(int end)
        {
            // If endValue is 40, SetNum(55) shows "+15" in red; a later SetNum(50) shows "-5" in
            // green, where the minus comes from ToString.
            int add = end - endValue;
            endValue = end;
            string pre = string.Empty;
            incNumText.gameObject.SetActive(true);
            if(add > 0)
            {
                pre = "+";
                incNumText.color = Color.red;
            }
            else if(add < 0)
            {
                incNumText.color = Color.green;
            }
            else
            {
                // With no change, the increment text is hidden again.
                incNumText.gameObject.SetActive(false);
            }
            incNumText.text = pre + add.ToString();

            if (m_Tweener != null)
            {
                m_Tweener.Kill();
            }
            m_Tweener = DOTween.To(GetCurrentValue, SetCurrentValue, end, 2f);
            // Hides the increment once the two-second tween completes. A tween killed by a newer
            // call never reaches this callback.
            m_Tweener.onComplete = () => {
                incNumText.gameObject.SetActive(false);
            };
        }

        private int GetCurrentValue()
        {
            return currentValue;
        }
        private void SetCurrentValue(int value)
        {
            currentValue = value;
            viewText.text = currentValue.ToString();
        }
    }
}
