using UnityEngine;

/// <summary>
/// 9-axis module whose frames carry no usable time stamp: the frame's time comes from its arrival
/// on the local clock. msOld is the arrival time of the last frame in milliseconds; 0 (see
/// AimHandler.SetMsOldDefault) starts the clock again.
/// </summary>
public class Axis9NopackHandler : Axis9Handler
{
    public long msOld;
    long clock;

    public Axis9NopackHandler(AimHandler aimHandler) : base(aimHandler)
    {
    }

    protected override (byte, byte, byte, byte) Time(byte[] bytes, int offset)
    {
        long ms = (long)(UnityEngine.Time.realtimeSinceStartup * 1000);
        clock += msOld == 0 ? 0 : ms - msOld;
        msOld = ms;
        int milli = (int)(clock % 1000);
        return ((byte)(clock / 60000 % 256), (byte)(clock / 1000 % 60), (byte)(milli >> 8), (byte)milli);
    }
}
