/*
 * Shows an integer as a row of digit sprites. Setting Text stores the value and calls UpdateNum.
 * UpdateNum splits the number's decimal string into single-character strings, parses each back to
 * an int and uses it to index sprites. Image slots in coms are filled left to right, and any slot
 * past the last digit is hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Font2 : MonoBehaviour
{
    public List<Sprite> sprites = new(){};
    public List<Image> coms = new(){};
    
    private int _num;
    public int Text
    {
        set
        {
            _num = value;
            UpdateNum();
        }
    }
    
    /// <summary>
    /// 更新显示的数字
    /// </summary>
    public void UpdateNum()
    {
        string[] nums = DefinitionScore(_num);
        List<int> items = SplitDigits(nums);
        for (var index = 0; index < coms.Count; index++)
        {
            if (items.Count <= index)
            {
                coms[index].gameObject.SetActive(false);
            }
            else
            {
                var value = items[index];
                // The digit value is used directly as an index into sprites, so a 7 shows
                // sprites[7]; digits beyond coms.Count are not shown.
                coms[index].sprite = sprites[value];
                coms[index].gameObject.SetActive(true);
            }
            
        }
    }

    /// <summary>
    /// 得到数字的列表
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public string[] DefinitionScore(int num)
    {
        // 使用列表来动态存储字符串
        List<string> count = new List<string>();
        
        // 将整数转换为字符串以便遍历每个字符
        string numString = num.ToString();
        
        // 遍历字符串中的每个字符，将其转为字符串后添加到列表中
        for (int i = 0; i < numString.Length; i++)
        {
            count.Add(numString.Substring(i, 1));
        }

        // 将列表转换为数组并返回
        return count.ToArray();
    }
    
    public List<int> SplitDigits(string[] num)
    {
        List<int> digits = new List<int>();
        // 逐个字符解析
        foreach (string c in num)
        {
            digits.Add(int.Parse(c));
        }

        return digits;
    }

}
