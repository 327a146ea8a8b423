/*
 * Shows a floating number that rises 40 units per second and hides itself one second after being
 * enabled; the Fixed type also drifts right.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace WildAttack
{
    public class Flotage: MonoBehaviour
    {
        private FlotageTypeEnum typeEnum;
        private Text _text;

        private void OnEnable()
        {
            StartCoroutine(DestroySelf());
            // _text is cached here, so the object must be active before Init is called.
            _text = transform.GetComponent<Text>();
        }

        private void Update()
        {
            transform.position = new Vector2(transform.position.x, transform.position.y + 40 * Time.deltaTime);
            if (typeEnum == FlotageTypeEnum.Fixed)
            {
                transform.position = new Vector2(transform.position.x + 40 * Time.deltaTime, transform.position.y);
            }
        }

        public void Init(Vector2 pos, int num, string rgb, string word, FlotageTypeEnum typeEnum)
        {
            this.typeEnum = typeEnum;
            transform.position = pos;
            // Positive values get a plus sign: 5 with word "X" shows "+5X", while 0 or -3 show
            // "0X" and "-3X".
            _text.text = num > 0 ? string.Format("+{0}{1}", num, word) : string.Format("{0}{1}", num, word);
            _text.color = ColorUtils.HexToColor(rgb);
        }

        private IEnumerator DestroySelf()
        {
            yield return new WaitForSeconds(1);
            gameObject.SetActive(false);
        }
    }
}
