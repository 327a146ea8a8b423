/*
 * Registers ordered button lists for keyboard stepping, but only in standalone mode, because Awake
 * removes the component otherwise. OnEnable and OnDisable keep NavigationSet equal to the enabled
 * instances. Next walks the list with wrap-around and skips buttons that are missing, inactive or
 * not interactable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 键盘导航组件 (非物体级导航,指可切换选项航父类)
/// </summary>
public class KeyBoardNavigation : MonoBehaviour
{
    public static HashSet<KeyBoardNavigation> NavigationSet = new HashSet<KeyBoardNavigation>();

    public List<Button> buttons;

    /// <summary>
    /// Returns true if any enabled navigation lists this button.
    /// </summary>
    public static bool IsNavigationButton(Button btn)
    {
        foreach (KeyBoardNavigation nav in NavigationSet)
        {
            if (nav.buttons.Contains(btn))
                return true;
        }

        return false;
    }

    /// <summary>
    /// 获取导航下个选项
    /// </summary>
    /// <param name="btn">当前选项</param>
    /// <param name="delta">切换量(1拥有->,-1拥有<-)</param>
    /// <param name="first">当前选项不需要存在,返回的就是添加的第一个精灵</param>
    /// <returns>获取导航下个选项</returns>
    /// <exception cref="Exception"></exception>
    public static Button Next(Button btn, int delta, bool first = false)
    {
        if (Mathf.Abs(delta) != 1)
            throw new Exception("delta only support 1 or -1");
        // btn must sit under a KeyBoardNavigation. The nearest one found in its parents supplies
        // the list.
        List<Button> buttons = btn.GetComponentInParent<KeyBoardNavigation>().buttons;
        if (buttons.Count == 0)
            throw new Exception("KeyBoardNavigation.buttons Is Empty");

        // With first set, the start index is one step outside the list, so the first step lands on
        // index 0 for +1, or on the last index for -1.
        int index = first ? (delta < 0 ? buttons.Count : -1) : buttons.IndexOf(btn);

        // A button that is not in the list, with a step of -1, starts from the end, so the last
        // usable button is returned.
        if (delta < 0 && index < 0)
        {
            index = buttons.Count;
        }

        for (int i = 0, len = buttons.Count; i < len; i++)
        {
            index += delta;
            if (index < 0)
                index += buttons.Count;
            // Example with 4 buttons: from index 3 with +1, (3+1)%4 gives 0. From index 0 with -1,
            // -1 plus 4 gives 3. Every button is tried once before the method returns null.
            index %= buttons.Count;

            var item = buttons[index];
            if (item && item.gameObject && item.gameObject.activeInHierarchy && item.interactable)
            {
                return buttons[index];
            }
        }

        return null;
    }

    private void Awake()
    {
        if (!CommonConfig.StandaloneMode)
            Destroy(this);
    }

    private void OnEnable()
    {
        NavigationSet.Add(this);
    }

    private void OnDisable()
    {
        if (NavigationSet.Contains(this))
            NavigationSet.Remove(this);
    }
}
