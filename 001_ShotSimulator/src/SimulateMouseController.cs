using System.Collections.Generic;

/// <summary>
/// Keeps the device-driven simulated mouse for the screens that need a pointer. Each such screen
/// (or the "NotGame" key, held while outside a game) holds an open locker; when the last one is
/// removed, a game has the aim device to itself and an awake simulated mouse is put to sleep.
/// </summary>
public class SimulateMouseController
{
    public static SimulateMouseController ins;

    readonly HashSet<object> openLockers = new HashSet<object>();

    /// <summary>
    /// Creates the controller once; the app starts outside a game, so "NotGame" is held.
    /// </summary>
    public static void Init()
    {
        if (ins != null) return;
        ins = new SimulateMouseController();
        ins.AddOpenLocker("NotGame");
    }

    public void AddOpenLocker(object locker)
    {
        openLockers.Add(locker);
    }

    public void RemoveOpenLocker(object locker)
    {
        if (!openLockers.Remove(locker) || openLockers.Count > 0) return;
        if (SB_EventSystem.ins && SB_EventSystem.ins.simulateMouseIsAwaked)
        {
            SB_EventSystem.ins.AwakenSimulateMouse();
        }
    }
}
