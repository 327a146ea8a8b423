/// <summary>
/// The match type and game chosen in the start views, copied into GlobalData when the game begins.
/// </summary>
public static class GlobalDataTemp
{
    public static PKMatchType pkMatchType = PKMatchType.None;
    public static int matchGameType;
}
