using System;
using UnityEngine;

/// <summary>
/// One step of the new-user guide (NewUserGuider). A position type of 1 means anchored UI
/// coordinates, any other value a world position.
/// </summary>
public class NewUserGuiderConfig
{
    /// <summary>
    /// The step's name; also the default tip text key "new-user-guider_tip_&lt;key&gt;".
    /// </summary>
    public string key;

    /// <summary>
    /// Wait a few frames before the step runs, so the page it points at is laid out.
    /// </summary>
    public bool delayExecute = true;

    /// <summary>
    /// The pulsing icon on the spot to click.
    /// </summary>
    public bool hitActive = true;
    public Vector2 hitPos;
    public int hitPosType;

    /// <summary>
    /// The pointer that moves towards the spot, turned by pointerRotZ degrees.
    /// </summary>
    public bool pointerActive = true;
    public Vector2 pointerPos;
    public int pointerPosType;
    public float pointerRotZ;

    /// <summary>
    /// The tip frame: its pivot ("lt", "rt", "lb", "rb", "ct", "lc"), place and text (a literal
    /// text wins over a text key).
    /// </summary>
    public string frameTipPivot;
    public Vector2 frameTipPos;
    public int frameTipPosType;
    public string frameTipText;
    public string frameTipTextKey;

    /// <summary>
    /// Runs each frame until the guider's customPreparePass stays true, e.g. to wait for a page.
    /// </summary>
    public Action<NewUserGuider> onPrepare;

    /// <summary>
    /// Runs when the step is shown.
    /// </summary>
    public Action<NewUserGuider> onStart;
}
