using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PC keyboard navigation (SB_EventSystem adds it in standalone mode): the arrows move the
/// simulated mouse's confirm target along the KeyBoardNavigation button lists, Enter clicks it.
/// </summary>
public class KeyBoardSelector : MonoBehaviour
{
    public static KeyBoardSelector ins;

    void Awake()
    {
        ins = this;
    }

    void OnDestroy()
    {
        if (ins == this) ins = null;
    }

    /// <summary>
    /// delta 1 steps forward, -1 back. A target outside every navigation starts at the first (or,
    /// going back, the last) usable button of an enabled navigation.
    /// </summary>
    public void HandleInput(int delta)
    {
        MouseConfirm confirm = SB_EventSystem.ins.mouseConfirm;
        Button current = confirm.GetSelectable() as Button;
        Button next = null;
        if (current && KeyBoardNavigation.IsNavigationButton(current))
        {
            next = KeyBoardNavigation.Next(current, delta);
        }
        else
        {
            foreach (KeyBoardNavigation nav in KeyBoardNavigation.NavigationSet)
            {
                if (nav.buttons.Count > 0 && (next = KeyBoardNavigation.Next(nav.buttons[0], delta, true)))
                    break;
            }
        }
        if (next) confirm.SetSelectable(next);
    }

    public void Enter()
    {
        SB_EventSystem.ins.mouseConfirm.OnClikc_Confirm(true);
    }
}
