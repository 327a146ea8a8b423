using System.Collections.Generic;

/// <summary>
/// State shared between the home screens and the game scenes.
/// </summary>
public static class GlobalData
{
    /// <summary>
    /// The controller chosen in the home top bar.
    /// </summary>
    public static DeviceMode MyDeviceMode = DeviceMode.BaShou505;

    /// <summary>
    /// How the current game is played.
    /// </summary>
    public static PKMatchType pkMatchType = PKMatchType.None;

    /// <summary>
    /// The game type of an online match (a GameMgr.gameType id).
    /// </summary>
    public static int matchGameType;

    /// <summary>
    /// The game type a single player's season score is uploaded for.
    /// </summary>
    public static int singlePlayerGameType;

    /// <summary>
    /// The online room, its players in room order, and this player's index among them.
    /// </summary>
    public static string roomKey;
    public static List<MatchPlayerInfo> matchPlayerInfos = new List<MatchPlayerInfo>();
    public static int playerIndexInRoom;

    /// <summary>
    /// The role ids of the two players of a local match, each 1 to RoleMgr.roleCount.
    /// </summary>
    public static int[] localPK_playerRoleIDs = new int[] { 1, 2 };
}
