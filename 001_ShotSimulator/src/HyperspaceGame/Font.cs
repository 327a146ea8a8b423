/*
 * Draws an integer score as digit images. Setting Text pads the number with zeros, splits it into
 * single digits and uses each digit to pick a sprite for a row of Image slots. The coms row uses a
 * five-digit form. The overScore row uses a three-digit form and hides slots it does not need.
 * Start sets Text to 0, so both rows begin showing zeros.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace HyperspaceGame
{
    public class Font : MonoBehaviour
    {
        /// <summary>
        /// Each digit value is used directly as the index, so entries 0 to 9 must be the images for
        /// those digits, in order.
        /// </summary>
        public List<Sprite> sprites = new List<Sprite>();
        public List<Image> coms = new List<Image>();

        public List<Image> overScore = new List<Image>();
        public List<Image> Clips = new List<Image>();
        private int _num;
        private int bullet;
        public int Text
        {
            // Both rows are redrawn on every assignment, even when the value has not changed.
            set
            {
                _num = value;
                //这里开始更新
                UpdateNum();
                UpdateNum1();
            }

        }

        public int Clip
        {
            get => bullet;
            set
            {
                bullet = value;
                UpdateClip();
            }
        }

        private void Start()
        {
            Text = 0;
        }

        public void UpdateNum()
        {
            string[] num = DefinitionScore(_num);

            List<int> nums = SplitDigits(num);

            // Each slot takes the digit at the same position, reading left to right; 42 becomes
            // "00042", so the slots show 0, 0, 0, 4, 2.
            for (int i = 0; i < coms.Count; i++)
            {
                coms[i].sprite = sprites[nums[i]];
            }
        }

        public void UpdateNum1()
        {
            string[] num = DefinitionScore(_num, 3);

            List<int> nums = SplitDigits(num);

            // Slots past the digit count are turned off; 7 becomes "007", so the first three slots
            // show 0, 0, 7 and any others are hidden.
            for (int i = 0; i < overScore.Count; i++)
            {
                if (nums.Count > i)
                {
                    overScore[i].sprite = sprites[nums[i]];
                    overScore[i].gameObject.SetActive(true);
                }
                else
                {
                    overScore[i].gameObject.SetActive(false);
                }
            }
        }
        public void UpdateClip()
        {
        }

        public string[] DefinitionScore(int num, int count = 5)
        {
            List<string> list = new List<string>();
            string str = "";
            // Only 5 and 3 are handled; any other count leaves str empty, and the method returns
            // an empty array.
            if (count == 5)
            {
                str = string.Format("{0:D5}", num);
            }
            else
            {
                if (count == 3)
                {
                    str = string.Format("{0:D3}", num);
                }
            }

            for (int i = 0; i < str.Length; i++)
            {
                list.Add(str.Substring(i, 1));
            }

            return list.ToArray();
        }

        public List<int> SplitDigits(string[] num)
        {
            List<int> digits = new List<int>();
            foreach (var consStr in num)
            {
                digits.Add(int.Parse(consStr));
            }

            return digits;
        }
    }
}
