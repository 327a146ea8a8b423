/// <summary>
/// How a target wave moves; each member names the Move class that drives it.
/// </summary>
public enum MoveType
{
    Stay,
    LeftToRight,
    RightToLeft,
    RelativeHor,
    RelativeVet,
    Diagonal,
    W,
    W2,
    HOR,
    VET,
    ROT
}
