/*
 * Each frame, forwards Left and Right arrow presses as -1 and +1 steps, and Return or keypad Enter
 * as a confirm, to KeyBoardSelector.ins.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyBoardInterface : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            KeyBoardSelector.ins.HandleInput(-1);
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            KeyBoardSelector.ins.HandleInput(1);
        }

        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            KeyBoardSelector.ins.Enter();
        }
    }
}
