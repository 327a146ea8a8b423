/*
 * Holds an index, a show flag and a panel sprite, all private.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceViewSelectStatus
{
    private int index;
    private bool bShow;
    private Sprite ItemPanel;
}
