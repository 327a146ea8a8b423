/// <summary>
/// Which stored aim-centre offsets apply in two-spot mode: the half-screen set, the full-screen
/// set, or None for both.
/// </summary>
public enum ScreenPointTypeEnum
{
    None,
    HalfScreen,
    FullScreen,
}
