/// <summary>
/// Where SpineAnimationLoader.GetRandomPos draws a Hyperspace target's start: a side, a quadrant,
/// anywhere, on an orbit round the centre, or a half of the canvas (the Barrier kinds).
/// </summary>
public enum PosType
{
    Left,
    Right,
    LeftTop,
    LeftDown,
    RightTop,
    RightDown,
    Random,
    Rotate,
    LeftBarrier,
    RightBarrier,
    TopBarrier,
    BottomBarrier
}
